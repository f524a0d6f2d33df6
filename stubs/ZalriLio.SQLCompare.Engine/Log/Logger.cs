// Stand-in for the comparison engine's logger (ZalriLio.SQLCompare.Engine.Log): hands a component's
// log lines to log4net under the component's name.

namespace ZalriLio.SQLCompare.Engine.Log
{
    public static class Logger
    {
        public static ComponentLogger GetComponentLogger(string component)
        {
            return new ComponentLogger(log4net.LogManager.GetLogger(component));
        }
    }
}

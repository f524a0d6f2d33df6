namespace ZalriLio.Versioning.Core.StaticData.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("ZalriLio.Versioning.Core.StaticData.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string SqlExecutionEnvironmentReset
        {
            get
            {
                return ResourceManager.GetString("SqlExecutionEnvironmentReset");
            }
        }
    }
}

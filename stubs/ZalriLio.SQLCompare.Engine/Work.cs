// Stand-in for the comparison engine's Work (ZalriLio.SQLCompare.Engine): scripting of one model
// object. The stand-in scripts the definition that registration read.

using ZalriLio.SQLCompare.Engine.Deployment;

namespace ZalriLio.SQLCompare.Engine
{
    public class Work
    {
        public Regions ScriptObject(IDatabaseObject obj, Options options)
        {
            Regions regions = new Regions();
            ScriptableDatabaseObject databaseObject = obj as ScriptableDatabaseObject;
            if (databaseObject != null && databaseObject.Definition != null)
                regions.Add(new Region(obj.FullyQualifiedName, databaseObject.Definition));
            return regions;
        }
    }
}

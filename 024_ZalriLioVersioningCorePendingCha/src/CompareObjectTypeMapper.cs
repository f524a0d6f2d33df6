namespace ZalriLio.Versioning.Core.PendingChanges
{
    /// <summary>
    /// Translates object type names from project exclusion entries into the type names the
    /// comparison reports, so exclusions written in project-file form still match compared objects.
    /// </summary>
    public static class CompareObjectTypeMapper
    {
        internal static string MapObjectTypeToCompareType(string unparsedObjectType)
        {
            switch (unparsedObjectType)
            {
                // These mappings to Compare API types are translations necessary to sync exclusion data between ReadyRoll and Compare projects files:
                // These come from string representations in the project file, so the property names may change in future versions of compare.
                case "DatabaseDdlTrigger":
                    return "DdlTrigger";
                case "UserDefinedDataType":
                    return "UserDefinedType";
                case "UserDefinedFunction":
                    return "Function";
                case "RemoteServiceBinding":
                    return "ServiceBinding";
            }

            // Unmapped names pass through unchanged, so names that already match comparison types
            // need no entry.
            return unparsedObjectType;
        }
    }
}

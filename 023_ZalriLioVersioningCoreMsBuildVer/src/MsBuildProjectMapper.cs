/*
 * Copies settings from an evaluated MSBuild project onto a settings object by reflection, matching
 * each public property of the settings object to an MSBuild property or item type of the same
 * name. Property values are parsed from their evaluated text into nullable booleans, strings,
 * string lists, enum lists or nullable enums; item groups become lists of key-plus-metadata
 * entries. Enum lists accept plural, spaced names such as "Stored Procedures" by singularising and
 * removing spaces before a case-insensitive parse.
 */
namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;

    using Microsoft.Build.Evaluation;
    using Microsoft.Build.Execution;

    using Settings;

    using ZalriLio.Versioning.Core.Infrastructure.Extensions;
    using ZalriLio.Versioning.Engine.Api.Exceptions;
    using ZalriLio.Versioning.Engine.Api.VersioningProject;

    internal sealed class MsBuildProjectMapper
    {
        private readonly ProjectInstance _project;

        private MsBuildProjectMapper(ProjectInstance project)
        {
            _project = project;
        }

        public static MsBuildProjectMapper From(Project project)
        {
            // Builds a ProjectInstance from the project's XML, global properties, tools version
            // and collection, so mapping reads a separate evaluated snapshot.
            return From(new ProjectInstance(project.Xml, project.GlobalProperties, project.ToolsVersion, project.ProjectCollection));
        }

        public static MsBuildProjectMapper From(ProjectInstance project)
        {
            return new MsBuildProjectMapper(project);
        }

        public void MapTo(MsBuildDatabaseProjectSettings msBuildDatabaseProjectSettings)
        {
            // Uses the runtime type's public properties. An MSBuild property wins over items of
            // the same name; a settings property matching neither keeps its current value.
            foreach (var propertyInfo in msBuildDatabaseProjectSettings.GetType().GetProperties())
            {
                var msBuildProperty = _project.GetProperty(propertyInfo.Name);

                if (msBuildProperty != null)
                {
                    MapPropertyTo(msBuildDatabaseProjectSettings, propertyInfo, msBuildProperty.EvaluatedValue);
                }
                else
                {
                    var itemGroupItems = _project.GetItems(propertyInfo.Name);

                    // if there are any items of this type, assume it is meant to be an item group
                    if (itemGroupItems.Any())
                    {
                        MapItemGroupTo(msBuildDatabaseProjectSettings, propertyInfo, itemGroupItems);
                    }
                }
            }
        }

        private static void MapPropertyTo(MsBuildDatabaseProjectSettings msBuildDatabaseProjectSettings, PropertyInfo propertyInfo, string value)
        {
            var parsedValue = Parse(value, propertyInfo);
            propertyInfo.SetValue(msBuildDatabaseProjectSettings, parsedValue);
        }

        private static object Parse(string value, PropertyInfo propertyInfo)
        {
            Type type = propertyInfo.PropertyType;

            // Nullable boolean example: blank gives null, "TRUE" gives true, and any other text
            // such as "yes" gives false rather than an error.
            if (type == typeof(bool?))
            {
                return string.IsNullOrWhiteSpace(value) ? (bool?)null : ParseBoolean(value);
            }

            if (type == typeof(string))
            {
                return value;
            }

            if (type == typeof(List<string>))
            {
                // Splits on ';', drops blank entries and trims the rest: "a; b;;c" becomes
                // ["a","b","c"].
                var stringList = value
                    .Split(new[] { ';' })
                    .Where(s => !string.IsNullOrWhiteSpace(s))
                    .Select(s => s.Trim());

                return stringList.ToList();
            }

            if (IsListOfEnum(type))
            {
                // The list's indexer property "Item" yields the element type; for Nullable<T>,
                // "Value" yields T.
                return ParseEnumList(type.GetProperty("Item")?.PropertyType, value);
            }

            if (IsNullableEnum(type))
            {
                // An unrecognised or undefined name yields null instead of throwing.
                return TryParseEnum(type.GetProperty("Value")?.PropertyType, value, out var enumValue) ? enumValue : null;
            }

            // Any other property type, including the list type filled from item groups, throws
            // here when a same-named MSBuild property exists.
            throw new VersioningEngineException($"Value '{value}' of field '{propertyInfo.Name}' cannot be mapped to type '{propertyInfo.PropertyType}'.");
        }

        private static bool IsListOfEnum(Type type)
        {
            return type.IsGenericType && 
                   type.GetGenericTypeDefinition() == typeof (List<>) &&
                   (type.GetProperty("Item")?.PropertyType.IsEnum ?? false);
        }

        private static bool IsNullableEnum(Type type)
        {
            return type.IsGenericType && 
                   type.GetGenericTypeDefinition() == typeof (Nullable<>) &&
                   (type.GetProperty("Value")?.PropertyType.IsEnum ?? false);
        }

        private static bool TryParseEnum(Type type, string str, out object value)
        {
            value = null;
            try
            {
                // Enum.Parse ignores case and throws on unknown or empty names; IsDefined then
                // rejects values that parse but name no member, such as "42".
                value = Enum.Parse(type, str, true);
                return Enum.IsDefined(type, value);
            }
            catch
            {
                return false;
            }
        }

        private static object ParseEnumList(Type enumType, string value)
        {
            var stringList = value
                    .Split(new[] { ';' })
                    .Where(s => !string.IsNullOrWhiteSpace(s))
                    .Select(s => Depluralise(s.Trim()))
                    .ToList();

            // Creates a List of the runtime enum type so the result can be assigned to the
            // property by reflection.
            var list = (System.Collections.IList)Activator.CreateInstance((typeof (List<>).MakeGenericType(enumType)));

            // Spaces are removed after singularising, so "Stored Procedures" becomes
            // "StoredProcedure"; entries that still fail to parse are dropped silently.
            foreach (var strippedStr in stringList.Select(x => x.Replace(" ", string.Empty)))
            {
                if (TryParseEnum(enumType, strippedStr, out var enumValue))
                {
                    object v = Convert.ChangeType(enumValue, enumType);
                    list.Add(v);
                }
            }

            return list;
        }

        private static bool ParseBoolean(string value)
        {
            return value.ToLowerInvariant() == "true";
        }

        private static void MapItemGroupTo(MsBuildDatabaseProjectSettings msBuildDatabaseProjectSettings, PropertyInfo propertyInfo, IEnumerable<ProjectItemInstance> items)
        {
            var settingsItems = items.Select((item) =>
                {
                    string key = item.EvaluatedInclude;
                    var metadata = item.Metadata.ToDictionary(metadataEntry => metadataEntry.Name, metadataEntry => metadataEntry.EvaluatedValue);

                    return new SettingsItem(key, metadata);
                })
                .ToList();

            // The property must accept a List<SettingsItem>, or SetValue throws.
            propertyInfo.SetValue(msBuildDatabaseProjectSettings, settingsItems);
        }

        private static string Depluralise(string input)
        {
            // special case
            if (Regex.IsMatch(input, "Ind(ices|exes)", RegexOptions.IgnoreCase))
            {
                return "Index";
            }

            // "ies" endings become "y", e.g. "Policies" to "Policy"; otherwise all trailing s or S
            // characters are removed, e.g. "Tables" to "Table".
            if (input.EndsWith("ies", StringComparison.InvariantCultureIgnoreCase))
            {
                return input.Left(input.Length - 3) + "y";
            }

            if (input.EndsWith("s", StringComparison.InvariantCultureIgnoreCase))
            {
                return input.TrimEnd("sS".ToCharArray());
            }

            return input;
        }
    }
}

using System;
using System.Collections;
using System.Resources;
using System.Text;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// This type supports the ZalriLio.DependencyViewer.Engine infrastructure and is not intended to be used directly from your code.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class MessageCategoryHelper
    {
        private static readonly ResourceManager s_Resources = new ResourceManager(typeof(MessageCategoryHelper));

        private const string DELIMITER = "DELIMITER";
        private const string CATEGORY_NONE = "CATEGORY_NONE";
        private const string CATEGORY_OBJECTLOADING = "CATEGORY_OBJECTLOADING";
        private const string CATEGORY_STANDARDDEPENDENCYRESOLUTION = "CATEGORY_STANDARDDEPENDENCYRESOLUTION";
        private const string CATEGORY_PARSEDDEPENDENCYRESOLUTION = "CATEGORY_PARSEDDEPENDENCYRESOLUTION";
        private const string CATEGORY_DIAGRAMREFRESH = "CATEGORY_DIAGRAMREFRESH";
        private const string CATEGORY_RESOLVEEXTERNALREFERENCES = "CATEGORY_RESOLVEEXTERNALREFERENCES";
        private const string CATEGORY_CUSTOM1 = "CATEGORY_CUSTOM1";
        private const string CATEGORY_CUSTOM2 = "CATEGORY_CUSTOM2";
        private const string CATEGORY_CUSTOM3 = "CATEGORY_CUSTOM3";
        private const string CATEGORY_ALL = "CATEGORY_ALL";

        private MessageCategoryHelper() {}

        /// <summary>
        /// Check if the supplied message category is set to none.
        /// </summary>
        /// <param name="category">The category to check.</param>
        /// <returns>True if category is equal to MessageCategory.None, otherwise false.</returns>
        public static bool IsCategoryNone(MessageCategory category) => MessageCategory.None == category;

        /// <summary>
        /// Check if the supplied message category is set to all.
        /// </summary>
        /// <param name="category">The category to check.</param>
        /// <returns>True if category is equal to MessageCategory.All, otherwise false.</returns>
        public static bool IsCategoryAll(MessageCategory category) => MessageCategory.All == category;

        /// <summary>
        /// Check if the message category is set to object loading.
        /// </summary>
        /// <param name="category">The message category to check.</param>
        /// <returns>True if category contains the object loading flag, otherwise false.</returns>
        public static bool IsCategoryObjectLoading(MessageCategory category) => (int)MessageCategory.ObjectLoading == ((int)MessageCategory.ObjectLoading & (int) category);

        /// <summary>
        /// Check if the message category is set to standard dependency resolution.
        /// </summary>
        /// <param name="category">The message category to check.</param>
        /// <returns>True if category contains the standard dependency resolution flag, otherwise false.</returns>
        public static bool IsCategoryStandardDependencyResolution(MessageCategory category) => (int)MessageCategory.StandardDependencyResolution == ((int)MessageCategory.StandardDependencyResolution & (int) category);

        /// <summary>
        /// Check if the message category is set to parsed dependency resolution.
        /// </summary>
        /// <param name="category">The message category to check.</param>
        /// <returns>True if category contains the parsed dependency resolution flag, otherwise false.</returns>
        public static bool IsCategoryParsedDependencyResolution(MessageCategory category) => (int)MessageCategory.ParsedDependencyResolution == ((int)MessageCategory.ParsedDependencyResolution & (int) category);

        /// <summary>
        /// Check if the message category is set to diagram refresh.
        /// </summary>
        /// <param name="category">The message category to check.</param>
        /// <returns>True if category contains the diagram refresh flag, otherwise false.</returns>
        public static bool IsCategoryDiagramRefresh(MessageCategory category) => (int)MessageCategory.DiagramRefresh == ((int)MessageCategory.DiagramRefresh & (int) category);

        /// <summary>
        /// Check if the message category is set to resolve external references.
        /// </summary>
        /// <param name="category">The message category to check.</param>
        /// <returns>True if category contains the resolve external references flag, otherwise false.</returns>
        public static bool IsCategoryResolveExternalReferences(MessageCategory category) => (int)MessageCategory.ResolveExternalReferences == ((int)MessageCategory.ResolveExternalReferences & (int) category);

        /// <summary>
        /// Check if the message category is set to custom 1.
        /// </summary>
        /// <param name="category">The message category to check.</param>
        /// <returns>True if category contains the custom 1 flag, otherwise false.</returns>
        public static bool IsCategoryCustom1(MessageCategory category) => (int)MessageCategory.Custom1 == ((int)MessageCategory.Custom1 & (int) category);

        /// <summary>
        /// Check if the message category is set to custom 2.
        /// </summary>
        /// <param name="category">The message category to check.</param>
        /// <returns>True if category contains the custom 2 flag, otherwise false.</returns>
        public static bool IsCategoryCustom2(MessageCategory category) => (int)MessageCategory.Custom2 == ((int)MessageCategory.Custom2 & (int) category);

        /// <summary>
        /// Check if the message category is set to custom 3.
        /// </summary>
        /// <param name="category">The message category to check.</param>
        /// <returns>True if category contains the custom 3 flag, otherwise false.</returns>
        public static bool IsCategoryCustom3(MessageCategory category) => (int)MessageCategory.Custom3 == ((int)MessageCategory.Custom3 & (int) category);

        /// <summary>
        /// Get string values representing the supplied category.
        /// </summary>
        /// <param name="category">The category to get displayable strings for.</param>
        /// <returns>A string array.</returns>
        public static string GetDisplayableString(MessageCategory category) => GetDisplayableString(category, false);

        /// <summary>
        /// Get string values representing the supplied category.
        /// </summary>
        /// <param name="category">The category to get displayable strings for.</param>
        /// <param name="includeCustom">Determines if a custom category should be included or not.</param>
        /// <returns>A string array.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Exception is thrown if category is set to None.</exception>
        public static string GetDisplayableString(MessageCategory category, bool includeCustom)
        {
            // Items are joined with the localized delimiter and a space, for example "A, B" when
            // the delimiter is a comma.
            var strings = GetDisplayableStrings(category, includeCustom);
            var sb = new StringBuilder();
            foreach (var s in strings) {
                if (sb.Length > 0) {
                    sb.Append(s_Resources.GetString(DELIMITER));
                    sb.Append(' ');
                }
                sb.Append(s);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Get string values representing the supplied category.
        /// </summary>
        /// <param name="category">The category to get displayable strings for.</param>
        /// <returns>A string array.</returns>
        public static string[] GetDisplayableStrings(MessageCategory category) => GetDisplayableStrings(category, false);

        /// <summary>
        /// Get string values representing the supplied category.
        /// </summary>
        /// <param name="category">The category to get displayable strings for.</param>
        /// <param name="includeCustom">Determines if a custom category should be included or not.</param>
        /// <returns>A string array.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Exception is thrown if category is set to None.</exception>
        public static string[] GetDisplayableStrings(MessageCategory category, bool includeCustom)
        {
            var ret = new ArrayList();
            // None and All each give a single entry and skip the flag checks.
            if (IsCategoryNone(category))
            {
                ret.Add(s_Resources.GetString(CATEGORY_NONE));
            }
            else if (IsCategoryAll(category))
            {
                ret.Add(s_Resources.GetString(CATEGORY_ALL));
            }
            else
            {

                // The resolve-external-references flag is not listed here, so it never shows up in
                // the output.
                if (IsCategoryObjectLoading(category))

                { ret.Add(s_Resources.GetString(CATEGORY_OBJECTLOADING)); }
                if (IsCategoryStandardDependencyResolution(category))

                { ret.Add(s_Resources.GetString(CATEGORY_STANDARDDEPENDENCYRESOLUTION)); }
                if (IsCategoryParsedDependencyResolution(category))

                { ret.Add(s_Resources.GetString(CATEGORY_PARSEDDEPENDENCYRESOLUTION)); }
                if (IsCategoryDiagramRefresh(category))

                { ret.Add(s_Resources.GetString(CATEGORY_DIAGRAMREFRESH)); }
                // Custom flags are shown only when asked for.
                if (includeCustom)
                {
                    if (IsCategoryCustom1(category))

                    { ret.Add(s_Resources.GetString(CATEGORY_CUSTOM1)); }
                    if (IsCategoryCustom2(category))

                    { ret.Add(s_Resources.GetString(CATEGORY_CUSTOM2)); }
                    if (IsCategoryCustom3(category))

                    { ret.Add(s_Resources.GetString(CATEGORY_CUSTOM3)); }
                }
                // Entries are sorted by their localized text, so order can change with the
                // language.
                ret.Sort();
            }
            // Returns an empty array when no known flag is set.
            return ret.ToArray(typeof(string)) as string[];
        }
    }
}

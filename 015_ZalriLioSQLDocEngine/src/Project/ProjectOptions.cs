using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.SQLDoc.Engine.API;

namespace ZalriLio.SQLDoc.Engine.Project
{
    /// <summary>
    /// The option values a project sets, by Uri, over the defaults. An inclusion option that is
    /// not set inherits from the nearest more general one that is (see
    /// InclusionOption.WithMoreGeneralOptions), else takes its default.
    /// </summary>
    public class ProjectOptions : IProjectOptions
    {
        private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();
        private readonly ProjectOptionDefaults m_Defaults;

        public ProjectOptions(IProject project, UriHelper uriHelper)
        {
            UriHelper = uriHelper;
            m_Defaults = new ProjectOptionDefaults(project, uriHelper);
        }

        public UriHelper UriHelper { get; }

        /// <summary>
        /// Raised when a value is set or cleared.
        /// </summary>
        internal event EventHandler Changed;

        /// <summary>
        /// The values set, by Uri, in the order they were first set.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, string>> Values
        {
            get { return m_Values; }
        }

        /// <summary>
        /// A null value clears the option, so it inherits or takes its default again.
        /// </summary>
        public void SetOption(Uri option, string value)
        {
            string key = Key(option);
            if (value == null)
            {
                m_Values.Remove(key);
            }
            else
            {
                m_Values[key] = value;
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public string GetStringValue(Uri option)
        {
            if (InclusionOption.FromUri(UriHelper, option) != null)
            {
                return GetInclusionValue(option).ToString();
            }
            string value;
            return m_Values.TryGetValue(Key(option), out value) ? value : m_Defaults.GetStringValue(option);
        }

        public bool GetInclusionValue(Uri option)
        {
            InclusionOption inclusion = Parse(option);
            bool? value = inclusion.WithMoreGeneralOptions().Select(GetValue).FirstOrDefault(v => v != null);
            return value ?? ProjectOptionDefaults.GetDefault(inclusion);
        }

        /// <summary>
        /// The value set at this very Uri, or null.
        /// </summary>
        public bool? GetInclusionValueWithoutInheritance(Uri option)
        {
            return GetValue(Parse(option));
        }

        /// <summary>
        /// The level of the nearest more general option that is set, or null when none is.
        /// </summary>
        public OptionLevel? GetLevelOfMoreGeneralOption(Uri option)
        {
            InclusionOption general = Parse(option).WithMoreGeneralOptions().Skip(1).FirstOrDefault(o => GetValue(o) != null);
            return general == null ? (OptionLevel?)null : general.Level;
        }

        /// <summary>
        /// What the option would inherit if it were not set itself.
        /// </summary>
        public bool GetValueOfMoreGeneralOption(Uri option)
        {
            InclusionOption inclusion = Parse(option);
            bool? value = inclusion.WithMoreGeneralOptions().Skip(1).Select(GetValue).FirstOrDefault(v => v != null);
            return value ?? ProjectOptionDefaults.GetDefault(inclusion);
        }

        /// <summary>
        /// True when a more specific option below this one is set to the other value.
        /// </summary>
        public bool IsOverridden(Uri option)
        {
            string key = Key(option);
            bool value = GetInclusionValue(option);
            foreach (KeyValuePair<string, string> pair in m_Values)
            {
                InclusionOption set = InclusionOption.FromUri(UriHelper, new Uri(pair.Key));
                if (set != null && bool.Parse(pair.Value) != value
                    && set.WithMoreGeneralOptions().Skip(1).Any(o => UriHelper.UriForInclusion(o).AbsoluteUri == key))
                {
                    return true;
                }
            }
            return false;
        }

        private InclusionOption Parse(Uri option)
        {
            InclusionOption inclusion = InclusionOption.FromUri(UriHelper, option);
            if (inclusion == null)
            {
                throw new ArgumentException("Not an inclusion option: " + option, "option");
            }
            return inclusion;
        }

        private bool? GetValue(InclusionOption inclusion)
        {
            string value;
            return m_Values.TryGetValue(UriHelper.UriForInclusion(inclusion).AbsoluteUri, out value) ? bool.Parse(value) : (bool?)null;
        }

        /// <summary>
        /// Inclusion options are keyed by the Uri rebuilt from their parts, so two spellings of
        /// one option share a value.
        /// </summary>
        private string Key(Uri option)
        {
            InclusionOption inclusion = InclusionOption.FromUri(UriHelper, option);
            return inclusion != null ? UriHelper.UriForInclusion(inclusion).AbsoluteUri : option.AbsoluteUri;
        }
    }
}

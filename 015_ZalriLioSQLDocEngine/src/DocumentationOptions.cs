/*
 * Stores user-wide SQL Doc preferences as string values under a per-user registry key and exposes
 * them through static properties. Every property reaches the key through a lazily created private
 * instance, whose constructor opens or creates the Options subkey beneath a path built from the
 * running assembly's major version. Reads go through a string indexer that turns missing or
 * non-string values into an empty string, and the typed properties fall back to their defaults on
 * empty text. Booleans are stored in their ToString form and enums by name, so written values
 * parse back through the same code.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Microsoft.Win32;
using log4net;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine
{
    /// ********************************************************************************************************************
    ///     Keeps a track of settins for use on all SqlDoc Projects.
    /// ********************************************************************************************************************
    public class DocumentationOptions
    {
        private DocumentationOptions()
        {
            // Opens the subkey if it exists and creates it otherwise, with write access, so the
            // setters work on a first run. The result goes into the static field, which is why
            // instances must only come from the Options property.
            s_RegKey = Registry.CurrentUser.CreateSubKey(RegistryKeyPath + "\\Options",
                                                         RegistryKeyPermissionCheck.ReadWriteSubTree);
        }

        /// <summary>
        /// Location of the SQL Doc 4 registry root key.
        /// </summary>
        public static string RegistryKeyPath
        {
            // Example: assembly major version 4 gives Software\ZalriLio\SQL Doc 4, so each major
            // version keeps its own settings.
            get { return @"Software\ZalriLio\" + ProductNameAndMajorVersion; }
        }

        /// <summary>
        /// Location of the registry section for managing the location of logging
        /// </summary>
        public static string LoggingRegistryLocation
        {
            // Sits beside the Options subkey under the same version-specific root, for example
            // Software\ZalriLio\SQL Doc 4\Logging.
            get { return string.Format(@"{0}\Logging", RegistryKeyPath); }
        }

        /// <summary>
        /// Location of the registry section for storing SQL Doc-specific recently used servers
        /// </summary>
        public static string RecentServersRegistryLocation
        {
            get { return string.Format(@"{0}\MostRecentlyUsedServers", RegistryKeyPath); }
        }

        /// <summary>
        /// The version of SQL Doc that is actually running.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope",
            MessageId = "System.Int32.ToString", Justification = "Not required to be disposed.")]
        public static string ProductNameAndMajorVersion
        {
            get
            {
                // Reads the version of the assembly holding this class, not of whichever program
                // hosts it.
                int majorVersion = Assembly.GetExecutingAssembly().GetName().Version.Major;
                return "SQL Doc " + majorVersion.ToString();
            }
        }

        private static DocumentationOptions Options
        {
            // Builds the instance on first use, which opens the registry key. Later calls reuse
            // it, so the key is opened once per process.
            get { return s_DocumentationOptions ?? (s_DocumentationOptions = new DocumentationOptions()); }
        }

        private string this[string name]
        {
            get { return this[name, string.Empty]; }
            // Writes a string-typed value, creating the name if it is absent.
            set { s_RegKey.SetValue(name, value); }
        }

        private string this[string name, string defaultValue]
        {
            // A missing name yields the default. A value stored with another registry type fails
            // the cast and also becomes an empty string, so callers never see null.
            get { return s_RegKey.GetValue(name, defaultValue) as string ?? string.Empty; }
        }

        public static bool CloseProgressDialogOnCompletion
        {
            get { return GetBoolean("CloseProgressDialogOnCompletion", false); }
            set { SetBoolean("CloseProgressDialogOnCompletion", value); }
        }

        public static bool LaunchOnCompletion
        {
            get { return GetBoolean("LaunchOnCompletion", true); }
            set { SetBoolean("LaunchOnCompletion", value); }
        }

        public static bool AppendServerAndTimestampToGeneration
        {
            get { return GetBoolean("AppendServerAndTimestampToGeneration", true); }
            set { SetBoolean("AppendServerAndTimestampToGeneration", value); }
        }

        public static bool ForceDocumentation
        {
            get { return GetBoolean("ForceDocumentation", false); }
            set { SetBoolean("ForceDocumentation", value); }
        }

        internal static string SourceSystemPath
        {
            get { return Options["SourcePath"]; }
            set { Options["SourcePath"] = value; }
        }

        public static OutputStyle DefaultOutputStyle
        {
            get
            {
                // Used when the stored text is empty or cannot be parsed.
                OutputStyle outputStyle = OutputStyle.FramedHTML;
                try
                {
                    string outputStyleString = Options["OutputStyle"];
                    if (string.IsNullOrEmpty(outputStyleString))
                    {
                        return outputStyle;
                    }
                    // Enum.Parse throws on a name that is not in OutputStyle, for example a
                    // hand-edited value. The catch logs it and keeps FramedHTML.
                    outputStyle = (OutputStyle)Enum.Parse(typeof(OutputStyle), outputStyleString);
                }
                catch (Exception e)
                {
                    s_Log.Warn("Failed to get OutputStyle from registry", e);
                }
                return outputStyle;
            }

            set { Options["OutputStyle"] = value.ToString(); }
        }

        public static bool KeepIntermediateFiles
        {
            get { return GetBoolean("KeepIntermediate", false); }
            // Gives the same text as SetBoolean, "True" or "False", so GetBoolean reads it back.
            set { Options["KeepIntermediate"] = value.ToString(); }
        }

        public static bool UseDefaultCopyrightInfo
        {
            get { return GetBoolean("UseDefaultCopyrightInfo", true); }
            set { SetBoolean("UseDefaultCopyrightInfo", value); }
        }

        public static StartupBehaviour StartupBehaviour
        {
            get
            {
                StartupBehaviour startupBehaviour = StartupBehaviour.CreateNewProject;
                try
                {
                    string startupBehaviourString = Options["StartupBehaviour"];
                    if (string.IsNullOrEmpty(startupBehaviourString))
                    {
                        return startupBehaviour;
                    }
                    // An unknown name throws here and is logged, leaving CreateNewProject as the
                    // result.
                    startupBehaviour = (StartupBehaviour)Enum.Parse(typeof(StartupBehaviour), startupBehaviourString);
                }
                catch (Exception e)
                {
                    s_Log.Warn("Failed to get StartupBehaviour from registry", e);
                }
                return startupBehaviour;
            }

            set { Options["StartupBehaviour"] = value.ToString(); }
        }

        public static string PreviousProjectPath
        {
            get { return Options["PreviousProjectPath"]; }
            set
            {
                // An empty string is allowed and clears the setting. Any other value must be
                // absolute: for example C:\Docs\a.sdp is stored, while Docs\a.sdp throws.
                if ((value != string.Empty) && (!System.IO.Path.IsPathRooted(value)))
                {
                    throw new ArgumentException("Path invalid");
                }
                Options["PreviousProjectPath"] = value;
            }
        }

        private static bool GetBoolean(string name, bool defaultValue)
        {
            // Returned as-is when the stored text is empty or missing.
            bool returnValue = defaultValue;

            string value = Options[name];
            if (!string.IsNullOrEmpty(value))
            {
                // TryParse accepts "True" or "False" in any case. On any other text it sets the
                // result to false, so an unreadable value gives false even when the default is
                // true.
                Boolean.TryParse(value, out returnValue);
            }

            return returnValue;
        }

        private static void SetBoolean(string name, bool value)
        {
            Options[name] = value.ToString();
        }

        #region Fields

        /// <summary>
        /// Shared by all properties and assigned only by the private constructor.
        /// </summary>
        private static RegistryKey s_RegKey;

        private static DocumentationOptions s_DocumentationOptions;

        /// <summary>
        /// All properties share this logger and use it only to report values that could not be
        /// parsed from the registry.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger("Engine Internal");

        #endregion
    }
}

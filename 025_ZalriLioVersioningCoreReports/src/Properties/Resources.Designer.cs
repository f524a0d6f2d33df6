namespace ZalriLio.Versioning.Core.Reports.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ZalriLio.Versioning.Core.Reports.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   The stylesheet inlined into the placeholder report page.
        /// </summary>
        internal static string HoneycombCss {
            get {
                return ResourceManager.GetString("HoneycombCss", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The XSL stylesheet turning the comparison XML into the simple HTML report.
        /// </summary>
        internal static string SQLCompareSimpleHTMLReport {
            get {
                return ResourceManager.GetString("SQLCompareSimpleHTMLReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   The project icon of the interactive report: a blank placeholder image (GDI+, Windows only).
        /// </summary>
        internal static global::System.Drawing.Bitmap rrproject {
            get {
                return new global::System.Drawing.Bitmap(16, 16);
            }
        }
        
        /// <summary>
        ///   The rosette of the licensing message: a blank placeholder image (GDI+, Windows only).
        /// </summary>
        internal static global::System.Drawing.Bitmap rosettesmall {
            get {
                return new global::System.Drawing.Bitmap(16, 16);
            }
        }
    }
}

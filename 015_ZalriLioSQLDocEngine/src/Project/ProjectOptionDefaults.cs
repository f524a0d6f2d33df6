/*
 * Supplies default values for project options, answered as strings looked up by option URI.
 * GetStringValue splits the URI path after the helper's base. Paths under "project", other than
 * "selections", map to a ProjectOption whose default comes from a switch. Other paths are tried as
 * inclusion options, which default to true for any section except system objects. Some defaults
 * come from other defaults or from the environment, and SetOption discards the value it is given.
 */
using Aspose.Words;
using log4net;
using System;
using System.Collections.Generic;
using ZalriLio.SQLDoc.Engine.API;
using System.IO;
using System.Linq;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using Path = System.IO.Path;

namespace ZalriLio.SQLDoc.Engine.Project
{
    internal class ProjectOptionDefaults : IProjectOptions
    {
        private static readonly ILog log = LogManager.GetLogger("ProjectOptionDefaults");
        /// <summary>
        /// Read only by the Name default, which uses the server name of this project's default data
        /// source.
        /// </summary>
        private readonly IProject m_Project;

        public ProjectOptionDefaults(IProject project, UriHelper uriHelper)
        {
            m_Project = project;
            UriHelper = uriHelper;
        }

        public ZalriLio.SQLDoc.Engine.API.UriHelper UriHelper { get; private set; }

        public void SetOption(Uri option, string value)
        {
        }

        // Should only be called with option URIs of primitive types, we have no way to specify other types of option defaults
        public string GetStringValue(Uri option)
        {
            // For example, a path after the base of "/project/Author/" gives ["project",
            // "Author"], because RemoveEmptyEntries drops the empty pieces made by the leading and
            // trailing slashes.
            List<string> parts = UriHelper.LocalPathAfterBase(option).Split(new char[]{'/'}, StringSplitOptions.RemoveEmptyEntries).ToList();
            
            if (parts.Count > 1 && parts[0] == "project" && parts[1] != "selections")
            {
                ProjectOption projectOption;

                // Any failure to map the remaining segments to a ProjectOption returns null, so
                // callers see no default instead of an exception.
                try
                {
                    projectOption = UriHelper.GetProjectOption(parts.Skip(1).ToArray());   
                }
                catch
                {
                    return null;
                }
                
                return GetDefault(projectOption);
            }

            // Paths outside "project", and "project/selections" paths, end up here. If FromUri
            // gives null, the URI is not an inclusion option either, and null is returned.
            InclusionOption inclusionOption = InclusionOption.FromUri(UriHelper, option);

            if (inclusionOption != null)
            {       
                // A bool turned into text gives "True" or "False", the same form that bool.Parse
                // reads back.
                return GetDefault(inclusionOption).ToString();
            }
            
            return null;
        }

        public static bool GetDefault(InclusionOption parsedOption)
        {
            // A null section gives false, the system objects section gives false, and every other
            // section gives true.
            return parsedOption.Section != null && !ReferenceEquals(parsedOption.Section, Sections.SystemObjects);
        }

        public static string GetDefaultOutputPath()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // GetFolderPath returns an empty string when the personal folder is not available, so
            // the current working directory is used instead.
            if (path == "")
            {
                path = Environment.CurrentDirectory;
            }

            return Path.Combine(path, "My Database Documentation");
        }

        [DoNotCaptureVariables]
        private static string GetDefaultAuthor()
        {
            try
            {
                // Sets the principal policy so that Thread.CurrentPrincipal comes back as a
                // WindowsPrincipal and the cast below can succeed.
                System.Threading.Thread.GetDomain().SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
                System.Security.Principal.WindowsPrincipal currentPrincipal = System.Threading.Thread.CurrentPrincipal as System.Security.Principal.WindowsPrincipal;
                if (currentPrincipal != null)
                {
                    // Looks up the current identity in the domain to get a display name. If this
                    // throws, for example because no domain can be reached, the error is logged
                    // and Environment.UserName is returned. A null principal also falls through to
                    // the user name.
                    using (var ctx = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Domain))
                    {
                        System.DirectoryServices.AccountManagement.UserPrincipal userPrincipal = System.DirectoryServices.AccountManagement.UserPrincipal.FindByIdentity(ctx, currentPrincipal.Identity.Name);
                        return userPrincipal.DisplayName;
                    }
                }
            }
            catch (System.Exception ex)
            {
                log.Error("Failed to get default author name", ex);
            }
            return Environment.UserName;
        }

        private string GetDefault(ProjectOption projectOption)
        {
            switch (projectOption)
            {
                case ProjectOption.OutputStyle:
                    return "StandardHTML";
                case ProjectOption.OutputPath:
                    return GetDefaultOutputPath();
                case ProjectOption.OutputName:
                    // OutputName reuses the Name default, so it follows the server name or falls
                    // back to "New Project".
                    return GetDefault(ProjectOption.Name);
                case ProjectOption.OutputNameAppendTimestamp:
                    return true.ToString();
                case ProjectOption.WordPaperSize:
                    return PaperSize.Letter.ToString();
                case ProjectOption.Name:
                    if (m_Project.DefaultDataSource == null || string.IsNullOrEmpty(m_Project.DefaultDataSource.ServerName))
                    {
                        return "New Project";
                    }
                    return m_Project.DefaultDataSource.ServerName;
                case ProjectOption.Author:
                    return GetDefaultAuthor();
                case ProjectOption.Description:
                    return "Project Description";
                case ProjectOption.LogoUri:
                    return string.Empty;
                case ProjectOption.IncludeCover:
                    return true.ToString();
                case ProjectOption.IncludeHeader:
                    return true.ToString();
                case ProjectOption.HeaderText:
                    return string.Empty;
                case ProjectOption.HeaderIncludeBreadcrumbs:
                    return true.ToString();
                case ProjectOption.IncludeFooter:
                    return true.ToString();
                case ProjectOption.FooterText:
                    // Builds on the Author default, so it may also do the directory lookup.
                    return "Created by: " + GetDefault(ProjectOption.Author);
                case ProjectOption.FooterDateInclude:
                    return true.ToString();
                case ProjectOption.FooterDateFormat:
                    // Read from the current culture and the current year each time it is called,
                    // so the result is not fixed.
                    return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern;
                case ProjectOption.CopyrightText:
                    return "Copyright " + DateTime.Now.ToString("yyyy") + " - All Rights Reserved";
                case ProjectOption.CopyrightLink:
                    return string.Empty;
                case ProjectOption.PopulateTOC:
                    return true.ToString();
                case ProjectOption.ServerAlias:
                    return string.Empty;
                default:
                    // Options not listed throw here. GetStringValue catches only failures in
                    // GetProjectOption, so this exception reaches its caller.
                    throw new ArgumentOutOfRangeException("projectOption");
            }
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using Antlr4.StringTemplate;
using ZalriLio.Versioning.Engine.Api.Exceptions;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    /// <summary>
    /// Callers get the same cached TemplateGroup object back, so whatever state the group holds is
    /// shared across them.
    /// </summary>
    internal sealed class TemplateLibrary : ITemplateLibrary
    {
        private const string TemplateDirectoryName = "Templates";
        private const char StartDelimiter = '<';
        private const char EndDelimiter = '>';
        private readonly string _templatesRootFolder;
        private readonly ConcurrentDictionary<string, TemplateGroup> _templateGroupLibrary;

        /// <summary>
        /// The assembly location is read once, so the templates folder is fixed for the life of the
        /// instance.
        /// </summary>
        public TemplateLibrary()
        {
            _templatesRootFolder = Path.Combine(GetAssemblyLocation(), TemplateDirectoryName);
            _templateGroupLibrary = new ConcurrentDictionary<string, TemplateGroup>();
        }

        public TemplateGroup GetTemplateGroup(string templateGroupPath)
        {
            TemplateGroup templateGroup;
            // The check and the add are separate steps. When two callers miss at the same time,
            // both build a group, TryAdd keeps only the first, and the second caller still returns
            // the instance it built itself.
            if (_templateGroupLibrary.ContainsKey(templateGroupPath))
            {
                templateGroup = _templateGroupLibrary[templateGroupPath];
            }
            else
            {
                // The cache key is the path exactly as given, not the combined full path. So
                // "PatchScript.stg" and ".\\PatchScript.stg" load and cache separate groups.
                templateGroup = new TemplateGroupFileWrapper(Path.Combine(_templatesRootFolder, templateGroupPath), StartDelimiter, EndDelimiter);
                _templateGroupLibrary.TryAdd(templateGroupPath, templateGroup);
            }
            return templateGroup;
        }

        public Template GetTemplate(TemplateGroup templateGroup, string templatePath)
        {
            var template = templateGroup.GetInstanceOf(templatePath);
            // GetInstanceOf returning null for an unknown name is turned into a
            // VersioningEngineException that names the template.
            if (template == null)
            {
                throw new VersioningEngineException($"Unable to load deployment script template {templatePath}");
            }
            return template;
        }

        private static string GetAssemblyLocation()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        private sealed class TemplateGroupFileWrapper : TemplateGroupFile
        {
            private readonly Uri _url;

            public TemplateGroupFileWrapper(string fileName, char delimiterStartChar, char delimiterStopChar) : base(fileName, delimiterStartChar, delimiterStopChar)
            {
                // Uses the absolute full path as the group's location. If that cannot be parsed as
                // a URI, it falls back to a file URI built from the path with backslashes turned
                // into forward slashes.
                if (!Uri.TryCreate(Path.GetFullPath(fileName), UriKind.Absolute, out _url))
                {
                    _url = new Uri($"file://{fileName.Replace('\\', '/')}");
                }
            }

            /// <summary>
            /// Resolving "." against the file URI gives the folder that holds the group file. For
            /// example, .../Templates/PatchScript.stg gives .../Templates/.
            /// </summary>
            public override Uri RootDirUri => new Uri(_url, ".");
        }
    }
}

/*
 * Builds a T-SQL print statement by rendering the "Print" template of the caller's group. The
 * message is passed as its "message" attribute, with each single quote doubled first.
 */
using System.Diagnostics.CodeAnalysis;
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Instantiated implicitly by Autofac.")]
    internal sealed class PrintStatementGenerator : IPrintStatementGenerator
    {
        private const string MessageAttribute = "message";
        
        private readonly ITemplateLibrary _templateLibrary;

        public PrintStatementGenerator(ITemplateLibrary templateLibrary)
        {
            _templateLibrary = templateLibrary;
        }

        public string GeneratePrintStatement(TemplateGroup templateGroup, string message)
        {
            return _templateLibrary.GetTemplate(templateGroup, "Print")
                .Add(MessageAttribute, EscapeMessage(message))
                .Render();
        }

        /// <remarks>In a T-SQL string literal, ' is escaped as ''.</remarks>
        private static string EscapeMessage(string message)
        {
            // For example, it's done becomes it''s done; a null message would throw here, because
            // Replace is called on it.
            return message.Replace("'", "''");
        }
    }
}

/*
 * Declares how a package script's batches are generated from the package generation info and
 * written to a TextWriter.
 */
using System.IO;
using Antlr4.StringTemplate;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PackageScript
{
    internal interface IPackageScriptBatchWriter
    {
        void GenerateBatchesAndWriteToStream(TextWriter textWriter, TemplateGroup templateGroup, PackageScriptGenerationInfo packageScriptGenerationInfo);
    }
}

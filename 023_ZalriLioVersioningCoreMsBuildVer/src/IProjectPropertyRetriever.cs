/*
 * Contract for reading a project property's evaluated value by name.
 */
namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject
{
	public interface IProjectPropertyRetriever
	{
		string GetPropertyEvaluatedValue(string propertyName);
	}
}

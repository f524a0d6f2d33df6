/*
 * Adapts a string-to-string delegate to the property retriever interface; each lookup passes the
 * property name to the delegate and returns its result unchanged.
 */
using System;

namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject
{
	public class ProjectPropertyRetriever : IProjectPropertyRetriever
	{
	    private readonly Func<string, string> _retrieveProperty;

	    public ProjectPropertyRetriever(Func<string, string> retrieveProperty)
	    {
	        _retrieveProperty = retrieveProperty;
	    }

	    public string GetPropertyEvaluatedValue(string propertyName)
        {
	        return _retrieveProperty(propertyName);
		}
	}
}

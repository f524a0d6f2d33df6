/*
 * Declares the calls a streaming API answers, each returning an APIResponse: the server, a named
 * resource, a database, a top-level collection or folder within it, a single object, descriptions,
 * the project, option changes, an error page and a database collection. A DBONodeHelper is passed
 * to every call that works inside a database. IJSCallbacks is the sink for progress that a caller
 * supplies.
 */
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;
using System;

namespace ZalriLio.SQLDoc.Engine.API
{
    interface IEngineStreamApi
    {
        APIResponse GetServer();
        APIResponse GetResource(string resourceName);

        /// <summary>
        /// Of these calls, only GetDatabase receives IJSCallbacks, so it is the only call here that
        /// can report a percentage, status text or completed registration.
        /// </summary>
        APIResponse GetDatabase(DBONodeHelper dbonHelper, string databaseName, bool expand, IJSCallbacks callbacks);
        APIResponse GetTopLevelCollection(DBONodeHelper dbonHelper, string databaseName, SQLDocObjectType collectionType);
        APIResponse GetFolder(DBONodeHelper dbonHelper, string databaseName, SQLDocFolderType folderType);
        APIResponse GetDatabaseObject(DBONodeHelper dbonHelper, DatabaseObjectNode dbo);

        APIResponse GetDescription(DBONodeHelper dbonHelper, DatabaseObjectNode dbo);
        APIResponse SetDescription(DBONodeHelper dbonHelper, DatabaseObjectNode dbo, string newValue, Uri redirectUri = null);

        /// <summary>
        /// These overloads address a named sub-object of dbo of the given type, rather than dbo
        /// itself; redirectUri stays optional and defaults to null.
        /// </summary>
        APIResponse GetDescription(DBONodeHelper dbonHelper, DatabaseObjectNode dbo, SQLDocObjectType subobjectType, string subObjectName);
        APIResponse SetDescription(DBONodeHelper dbonHelper, DatabaseObjectNode dbo, SQLDocObjectType subobjectType, string subObjectName, string newValue, Uri redirectUri = null);

        APIResponse GetProject();
        APIResponse SetProjectOption(ProjectOption option, string newValue);

        APIResponse SetGeneralOption(Uri option, string value);
        
        APIResponse GetError(Exception exception);
        APIResponse GetDatabaseCollection(DatabaseCollection databaseCollection);
    }

    public interface IJSCallbacks
    {
        void UpdatePercentage(int percentage);
        void UpdateStatusText(string newStatusText);
        void RegistrationCompleted(Uri databaseName);
    }
}

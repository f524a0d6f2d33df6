/*
 * Routes an APIRequest to the engine stream API by walking its URI path one segment at a time.
 * Dispatch parses the query string into a dictionary, turns the path after the base into a stack,
 * and pops known segments (project, resources, databases, then collection, database, description
 * and object) until a handler is chosen; anything unmatched becomes NotFound. Option and
 * description endpoints share HandleOptionWrapper, which sends GET to a getter and POST to a
 * setter given the posted "value" and an optional redirect URL. Error reports arrive as base64
 * BinaryFormatter data and are passed on to exception reporting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;
using SmartAssembly.ReportException;

namespace ZalriLio.SQLDoc.Engine.API
{
   
   class Dispatcher
   {
      private readonly IEngineStreamApi m_Api;
      private readonly IDocumentationEngine m_Engine;
      private readonly IProject m_Project;

      public Dispatcher(IEngineStreamApi api, IDocumentationEngine engine, IProject project)
      {
         m_Api = api;
         m_Engine = engine;
         m_Project = project;
      }

      public APIResponse Dispatch(APIRequest request)
      {
         var uri = request.Uri;
         var query = uri.Query;
         // Uri.Query keeps its leading '?', so it is stripped here or the first key would include
         // it.
         if (query.StartsWith("?")) query = query.Remove(0,1);

         // Pairs split on '&' or ';', and each pair splits only on its first '=', so "a=b=c" gives
         // key "a" and value "b=c". A repeated key makes ToDictionary throw.
         var kvpQuery = query.Split(new[] {'&', ';'}, StringSplitOptions.RemoveEmptyEntries)
                              .Select(queryPart => queryPart.Split(new[] {'='}, 2, StringSplitOptions.RemoveEmptyEntries))
                              .ToDictionary(queryKvp => queryKvp[0], queryKvp => queryKvp.Length >= 2 ? queryKvp[1] : ""); //Bad get requests result in GET parameters without value. Give them an empty one.

         var path = m_Engine.UriHelper.LocalPathAfterBase(uri).Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries);
         // Reversing before filling the stack puts the first segment on top, so Pop and Peek walk
         // the path left to right; "databases/x" pops "databases" first.
         var uriParts = new Stack<string>(path.Reverse());

         // An empty path and a lone "project" both return the whole project; "project" followed by
         // more segments falls through to the option handlers.
         if (uriParts.Count == 0 || (uriParts.Count == 1 && uriParts.Peek() == "project")) {
            return m_Api.GetProject();
         }

         // HandleException indexes POSTData["exception"] directly, so a post without that key
         // throws KeyNotFoundException.
         if (uriParts.Count == 1 && uriParts.Peek() == "submiterror") {
            return HandleException(request.POSTData);
         }

         if (uriParts.PopIfEqual("project")) {
            if (uriParts.PopIfEqual("selections")) {
               return HandleGeneralOption(request, request.Uri);
            }
            // Stack.ToArray yields items in pop order, so the remaining segments after "project"
            // keep their original order.
            return HandleProjectOption(request, uriParts.ToArray());
         }

         if (uriParts.PopIfEqual("resources")) {
            // Rejoins what is left in original order, so "resources/css/site.css" asks for
            // "css/site.css".
            var resourcePath = string.Join("/", uriParts.ToArray());
            return m_Api.GetResource(resourcePath);
         }

         if (uriParts.PopIfEqual("databases")) {
            if (uriParts.Count == 0) {
               return m_Api.GetServer();
            }

            // The stack is passed in and may have segments consumed; if nothing remains
            // afterwards, the collection itself is the answer.
            InclusionOption.FindDatabaseCollection(uriParts, out var collection);
            if (uriParts.Count == 0) {
               return m_Api.GetDatabaseCollection(collection);
            }

            // The database segment is URI-encoded and must be decoded before it is used as a name.
            var databaseName = UriHelper.Decode(uriParts.Pop());

            var selectedNode = m_Engine.DatabaseManager.GetProjectItem(databaseName);

            // Every later lookup in this request goes through this temporary tree built for the
            // selected database.
            var dbonHelper = DocumentationEngine.SetUpTemporaryTree(m_Engine, m_Project, selectedNode, false);

            if (uriParts.Count == 0) {
               // A missing "expand" means false. A bare "?expand" gives an empty value, which
               // Convert.ToBoolean rejects with a FormatException, as it does any text other than
               // true or false.
               var expand = kvpQuery.ContainsKey("expand") && Convert.ToBoolean(kvpQuery["expand"]);

               return m_Api.GetDatabase(dbonHelper, databaseName, expand, request.Callbacks);
            }

            var databaseNode = dbonHelper.FindDatabaseNodeFromRoot(databaseName);

            if (uriParts.PopIfEqual("description")) {
               return HandleDescription(request, dbonHelper, databaseNode);
            }

            // If no object node matches the remaining segments, control falls through to the final
            // NotFound.
            if (InclusionOption.FindDatabaseObjectNode(databaseNode, uriParts, out var selectedObjectNode)) {
               switch (selectedObjectNode.NodeType) {
                  case DatabaseObjectNode.NodeTypes.Folder:
                     return m_Api.GetFolder(dbonHelper, databaseName, ((FolderNode)selectedObjectNode).FolderType);
                  case DatabaseObjectNode.NodeTypes.ObjectType:
                     return m_Api.GetTopLevelCollection(dbonHelper, databaseName, selectedObjectNode.ObjectType);
                  case DatabaseObjectNode.NodeTypes.DatabaseObject:
                     return HandleDatabaseObject(request, uriParts.ToList(), selectedObjectNode, selectedObjectNode.ObjectType, dbonHelper);
                  default:
                     // An unhandled node type throws instead of returning NotFound.
                     throw new ArgumentOutOfRangeException();
               }
            }
         }
         return APIResponse.NotFound($"URI {uri} not supported");
      }

      private static APIResponse HandleOptionWrapper(APIRequest request, Func<APIResponse> innerGet, Func<string, Uri, APIResponse> innerSet)
      {
         // GET ignores POST data entirely; only POST needs the "value" key.
         switch (request.Method) {
            case APIRequest.RequestMethod.GET:
               return innerGet();
            case APIRequest.RequestMethod.POST:
               if (!request.POSTData.ContainsKey("value")) {
                  return APIResponse.Failure("'value' key in request required for changing project option");
               }

               var newValue = request.POSTData["value"];
               Uri redirect = null;
               if (request.POSTData.TryGetValue("redirectURL", out var redirectString)) {
                  // A malformed or relative redirect URL just leaves redirect null rather than
                  // failing the request.
                  Uri.TryCreate(redirectString, UriKind.Absolute, out redirect);
               }
               return innerSet(newValue, redirect);
            default:
               throw new ArgumentOutOfRangeException();
         }
      }

      

      private APIResponse HandleException(Dictionary<string, string> postData)
      {
         // Expects the base64 text that Serialize produces from a BinaryFormatter stream.
         var exception = ExceptionSerialization.Deserialize(postData["exception"]);
         ExceptionReporting.Report(exception);
         return APIResponse.Success("");
      }

      /// <summary>
      /// Accepts three shapes of remaining segments: none returns the object, ["description"] its
      /// description, and [collection, name, "description"] a named subobject's description. Any
      /// other shape is NotFound.
      /// </summary>
      private APIResponse HandleDatabaseObject(APIRequest request, List<string> uriParts, DatabaseObjectNode node, SQLDocObjectType collectionType, DBONodeHelper dbonHelper)
      {
         if (uriParts.Count == 0) {
            return m_Api.GetDatabaseObject(dbonHelper, node);
         }
         
         if (uriParts.Count == 1 && uriParts[0] == "description") {
            return HandleDescription(request, dbonHelper, node);
         }

         if (uriParts.Count == 3 && uriParts[2] == "description") {
            UriHelper.TryGetCollectionType(uriParts[0], out SQLDocObjectType subobjectType, collectionType);
            // The subobject name segment is URI-encoded like the database name.
            var subobjectName = UriHelper.Decode(uriParts[1]);
            return HandleDescription(request, dbonHelper, node, subobjectType, subobjectName);
         }
         return APIResponse.NotFound($"URI {request.Uri} not supported");
      }

      private APIResponse HandleGeneralOption(APIRequest request, Uri uri)
      {
         // GET answers Failure; POST sets the option identified by the full request URI.
         return HandleOptionWrapper(request, () => APIResponse.Failure("GET not supported"), (newValue, redirect) => m_Api.SetGeneralOption(uri, request.POSTData["value"]));
      }

      private APIResponse HandleProjectOption(APIRequest request, string[] uriParts)
      {
         // The option is resolved from the path segments that followed "project".
         return HandleOptionWrapper(request, () => APIResponse.Failure("GET not supported"), (newValue, redirect) => m_Api.SetProjectOption(UriHelper.GetProjectOption(uriParts), request.POSTData["value"]));
      }


      private APIResponse HandleDescription(APIRequest request, DBONodeHelper dbonHelper, DatabaseObjectNode node)
      {
         return HandleOptionWrapper(request, () => m_Api.GetDescription(dbonHelper, node), (newValue, redirect) => m_Api.SetDescription(dbonHelper, node, newValue, redirect));
      }

      private APIResponse HandleDescription(APIRequest request, DBONodeHelper dbonHelper, DatabaseObjectNode node, SQLDocObjectType subobjectType, string subObjectName)
      {
         // Same GET/POST split as the overload above, aimed at a named subobject of the given type
         // inside node.
         return HandleOptionWrapper(request, () => m_Api.GetDescription(dbonHelper, node, subobjectType, subObjectName), (newValue, redirect) => m_Api.SetDescription(dbonHelper, node, subobjectType, subObjectName, newValue, redirect));
      }
   }

   static class ExceptionSerialization
   {
      public static string Serialize(Exception exception)
      {
         var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
         using (var stream = new System.IO.MemoryStream())
         {
            formatter.Serialize(stream, exception);
            // ToBytes rewinds to position 0 first, because Serialize leaves the stream positioned
            // at its end.
            return Convert.ToBase64String(stream.ToBytes());
         }
      }
      public static Exception Deserialize(string exception)
      {
         var data = Convert.FromBase64String(exception);
         var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
         return (Exception)formatter.Deserialize(data.ToStream());
      }

      private static System.IO.Stream ToStream(this string str)
      {
         var memoryStream = new System.IO.MemoryStream();
         var writer = new System.IO.StreamWriter(memoryStream);
         writer.Write(str);
         writer.Flush();
         memoryStream.Position = 0;
         return memoryStream;
      }

      private static System.IO.Stream ToStream(this byte[] bytes)
      {
         return new System.IO.MemoryStream(bytes);
      }

      private static byte[] ToBytes(this System.IO.Stream stream)
      {
         stream.Position = 0;
         // The length is cast to int, so the whole stream is read in a single call.
         return (new System.IO.BinaryReader(stream)).ReadBytes((int)stream.Length);
      }
   }

   /// <summary>
   /// ICancellable with a settable Status handler and a CancelOperation that does nothing, so a
   /// cancel request has no effect.
   /// </summary>
   public class BasicCancellable : ZalriLio.Legacy.ProgressTasks.ICancellable
   {
      #region Implementation of ICancellable

      public ZalriLio.Legacy.ProgressTasks.StatusEventHandler Status { get; set; }

      public void CancelOperation()
      {
      }

      #endregion
   }
}

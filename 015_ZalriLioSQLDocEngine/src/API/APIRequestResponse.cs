/*
 * Carries a request into the engine's API and a reply back out. APIRequest bundles the method,
 * URI, callback object and posted form values, while APIResponse pairs an HTTP status with a
 * content string.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace ZalriLio.SQLDoc.Engine.API
{
   public class APIResponse
   {
      /// <summary>
      /// Private, so responses come only from the factories below, each of which fixes the status
      /// and base64 flag together.
      /// </summary>
      private APIResponse(HttpStatusCode status, string content, bool isBase64Encoded)
      {
         Status = status;
         Content = content;
         IsBase64Encoded = isBase64Encoded;
      }

      public HttpStatusCode Status { get; }
      public string Content { get; }
      public bool IsBase64Encoded { get; }

      public static APIResponse Success(string result) => new APIResponse(HttpStatusCode.OK, result, false);
      /// <summary>
      /// Same 200 status as Success, but flags the content as base64 data rather than plain text.
      /// </summary>
      public static APIResponse Resource(string base64) => new APIResponse(HttpStatusCode.OK, base64, true);
      public static APIResponse NotFound(string errorMessage) => new APIResponse(HttpStatusCode.NotFound, errorMessage, false);
      public static APIResponse Failure(string result) => new APIResponse(HttpStatusCode.InternalServerError, result, false);
      /// <summary>
      /// A 302 whose content is the target URL, not a body.
      /// </summary>
      public static APIResponse RedirectToGet(string newUrl) => new APIResponse(HttpStatusCode.Found, newUrl, false);
   }

   public class APIRequest
   {
      public enum RequestMethod
      {
         GET,
         POST
      }

      public APIRequest(RequestMethod method, Uri uri, IJSCallbacks callbacks, Dictionary<string, string> postData)
      {
         Method = method;
         Uri = uri;
         Callbacks = callbacks;
         POSTData = postData;
      }

      public readonly IJSCallbacks Callbacks;
      public readonly RequestMethod Method;
      public readonly Dictionary<string, string> POSTData;
      public readonly Uri Uri;

   }

}

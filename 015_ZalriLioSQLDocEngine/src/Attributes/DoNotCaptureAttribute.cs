using System;

namespace ZalriLio.SQLDoc.Engine.Attributes
{
   /// <summary>
   /// When applied to a field, that field will not be included in the list of variables that are captured when an error message is received.
   /// </summary>
   [DoNotPrune]
   [DoNotObfuscate]
   [AttributeUsage(AttributeTargets.Field)]
   public sealed class DoNotCaptureAttribute : Attribute
   {
   }
}

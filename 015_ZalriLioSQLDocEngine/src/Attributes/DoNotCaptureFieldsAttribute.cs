using System;

namespace ZalriLio.SQLDoc.Engine.Attributes
{
   /// <summary>
   /// Same marker as DoNotCaptureAttribute, but placed on a class or struct.
   /// </summary>
   [DoNotPrune]
   [DoNotObfuscate]
   [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
   public sealed class DoNotCaptureFieldsAttribute : Attribute
   {
   }
}

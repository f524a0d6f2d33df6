using System;

namespace ZalriLio.SQLDoc.Engine.Attributes
{
   /// <summary>
   /// When applied to a class, prevents the renaming of the class by the SQL Doc build process.
   /// </summary>
   [DoNotPrune]
   [DoNotObfuscate]
   [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
   public sealed class DoNotObfuscateTypeAttribute : Attribute
   {
   }
}

using System;
using System.Reflection;

namespace ZalriLio.SQLDoc.Engine.Attributes
{
   /// <summary>
   /// When applied to a (<see cref="MemberInfo"/>), prevents the marked member from being renamed by the SQL Doc build process.
   /// The name of this attribute is rather confusing, because it can also be applied to an assembly, which causes every member of that assembly to not be renamed.
   /// If you want to stop a class or struct from being renamed, you can do this using <see cref="DoNotObfuscateTypeAttribute"/>.
   /// </summary>
   [DoNotPrune]
   [DoNotObfuscate]
   [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Interface | AttributeTargets.Delegate)]
   public sealed class DoNotObfuscateAttribute : Attribute
   {
   }
   
}

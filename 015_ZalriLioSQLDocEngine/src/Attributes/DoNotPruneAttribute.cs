using System;
using System.Reflection;

namespace ZalriLio.SQLDoc.Engine.Attributes
{
   /// <summary>
   /// When applied to a (<see cref="MemberInfo"/>), prevents the marked member from being removed from the assembly by the obfuscator.
   /// </summary>
   [DoNotPrune]
   [DoNotObfuscate]
   [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate)]
   public sealed class DoNotPruneAttribute : Attribute
   {
   }
   
}

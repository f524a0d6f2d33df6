using System;

namespace ZalriLio.SQLDoc.Engine.Attributes
{
   /// <summary>
   /// When applied to a method, that method, along with all the methods it calls, will not contribute to the list of variables that are captured when an error message is received.
   /// It can also be applied to a class, whilch prevents any methods in that class from receiving captured variables.
   /// 
   /// Use this attribute when a line of code throws a <see cref="StackOverflowException"/>, which cannot be caught in .NET 1.1 or 2.0.
   /// </summary>
   [DoNotPrune]
   [DoNotObfuscate]
   [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method)]
   public sealed class DoNotCaptureVariablesAttribute : Attribute
   {
   }
}

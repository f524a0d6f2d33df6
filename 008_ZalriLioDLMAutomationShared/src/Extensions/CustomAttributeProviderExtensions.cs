/*
 * Typed wrappers over reflection's attribute lookup. GetCustomAttributes<T> is the base that every
 * other method builds on. It filters the untyped object array down to T, and the other methods
 * then test it for presence, take the first item or the single item, or project one value from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZalriLio.DLMAutomation.Shared.Extensions
{
    public static class CustomAttributeProviderExtensions
    {
        public static bool HasCustomAttribute<T>(this ICustomAttributeProvider attributeProvider, bool inherit = true)
        {
            return attributeProvider.GetCustomAttributes<T>(inherit).Any();
        }

        public static IEnumerable<T> GetCustomAttributes<T>(this ICustomAttributeProvider attributeProvider, bool inherit = true)
        {
            // OfType<T> both casts and drops anything that is not a T, so callers get a typed
            // sequence.
            return attributeProvider.GetCustomAttributes(typeof(T), inherit)
                .OfType<T>();
        }

        public static T GetFirst<T>(this ICustomAttributeProvider attributeProvider, bool inherit = true) where T : class
        {
            return attributeProvider.GetCustomAttributes<T>(inherit).FirstOrDefault();
        }

        public static TResult SingleValue<TAttribute, TResult>(this ICustomAttributeProvider attributeProvider, Func<TAttribute, TResult> valueSelector, bool inherit = true)
            where TAttribute : class
        {
            // Single throws InvalidOperationException when there is no matching attribute and also
            // when there is more than one.
            var attr = attributeProvider.GetCustomAttributes<TAttribute>(inherit).Single();
            return valueSelector(attr);
        }

        public static TResult FirstValueOrDefault<TAttribute, TResult>(this ICustomAttributeProvider attributeProvider, Func<TAttribute, TResult> valueSelector, bool inherit = true)
            where TAttribute : class
        {
            var attr = attributeProvider.GetFirst<TAttribute>(inherit);
            // With no matching attribute the selector is not called and default(TResult) is
            // returned, which is null for strings.
            return attr == null ? default(TResult) : valueSelector(attr);
        }
    }
}

using System.Collections.Generic;

namespace ZalriLio.SQLDoc.Engine.Project
{
	internal static class StackExtensions
	{
        /// <summary>
        /// The stack is popped and true is returned if the value is found at the top of stack.
        /// The stack is unmodified and false is returned if the value is not found at the top of
        /// the stack.
        /// </summary>
		internal static bool PopIfEqual<T>(this Stack<T> stack, T value)
		{
			// An empty stack returns false instead of letting Peek throw
			// InvalidOperationException.
			if (stack.Count == 0)
				return false;

			// Uses the value's Equals, so a null element on top throws NullReferenceException.
			if (stack.Peek().Equals(value))
			{
				stack.Pop();
				return true;
			}

			return false;
		}
	}
}

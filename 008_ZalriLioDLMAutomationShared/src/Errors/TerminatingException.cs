/*
 * Wraps an error descriptor and its format arguments in a serializable exception. Its Message is
 * the descriptor's message formatted with those arguments. Instances are built only through the
 * static New overloads, which all call one private constructor. The typed generic overloads carry
 * the descriptor's Error<...> type parameters. The descriptor, an optional target object and the
 * raw arguments stay on the exception. GetObjectData and the serialization constructor write and
 * read them under matching keys, so they survive serialization.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;

namespace ZalriLio.DLMAutomation.Shared.Errors
{
    [Serializable]
    public class TerminatingException : Exception
    {
        /// <summary>
        /// The three fields are set once, by either constructor, and are exactly the data
        /// GetObjectData adds.
        /// </summary>
        private readonly ErrorBase _error;
        private readonly object _targetObject;
        private readonly object[] _messageFormatArgs;

        /// <summary>
        /// For argument-free descriptors. No params are passed, so the message is formatted with an
        /// empty array and must hold no placeholders.
        /// </summary>
        public static TerminatingException New(Error error, Exception innerException, object targetObject)
        {
            return new TerminatingException(error, innerException, targetObject);
        }

        /// <summary>
        /// The untyped form, for callers that name the message arguments or give the error alone.
        /// </summary>
        public static TerminatingException New(ErrorBase error, Exception innerException = null,
            object targetObject = null, params object[] exceptionMessageArguments)
        {
            return new TerminatingException(error, innerException, targetObject, exceptionMessageArguments);
        }

        /// <summary>
        /// The schema check form: the check that failed and the two schemas it found different.
        /// </summary>
        public static TerminatingException New(Error<string, string, string> error, string scriptName,
            string sourceDescription, string targetDescription)
        {
            // Inner exception and target object are always null in this form. {0}, {1} and {2}
            // receive the script name and the two descriptions, in that order.
            return new TerminatingException(error, null, null, scriptName, sourceDescription, targetDescription);
        }

        /// <summary>
        /// Each generic form passes its typed arguments in order as {0}, {1} and so on. A call
        /// whose argument types don't fit the descriptor's type parameters can still bind to the
        /// untyped ErrorBase overload.
        /// </summary>
        public static TerminatingException New<T1>(Error<T1> error, Exception innerException, object targetObject,
            T1 firstFormatArg)
        {
            return new TerminatingException(error, innerException, targetObject, firstFormatArg);
        }

        public static TerminatingException New<T1, T2>(Error<T1, T2> error, Exception innerException,
            object targetObject, T1 firstFormatArg, T2 secondFormatArg)
        {
            return new TerminatingException(error, innerException, targetObject, firstFormatArg, secondFormatArg);
        }

        public static TerminatingException New<T1, T2, T3>(Error<T1, T2, T3> error, Exception innerException,
            object targetObject, T1 firstFormatArg, T2 secondFormatArg, T3 thirdFormatArg)
        {
            return new TerminatingException(error, innerException, targetObject, firstFormatArg, secondFormatArg,
                thirdFormatArg);
        }

        public static TerminatingException New<T1, T2, T3, T4>(Error<T1, T2, T3, T4> error, Exception innerException,
            object targetObject, T1 firstFormatArg, T2 secondFormatArg, T3 thirdFormatArg, T4 fourthFormatArg)
        {
            return new TerminatingException(error, innerException, targetObject, firstFormatArg, secondFormatArg,
                thirdFormatArg, fourthFormatArg);
        }

        public ErrorBase Error
        {
            [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "bool",
                Justification = "member of instance object"),
             SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors",
                 MessageId = "ZalriLio.DLMAutomation.Shared.Errors.ErrorBase.ShouldBeReported",
                 Justification = "This class is Sealed"),
             SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors",
                 MessageId = "System.Security.Permissions.SecurityPermission.get_Flags", Justification = "This class is Sealed")]
            get { return _error; }
        }

        public object TargetObject
        {
            get { return _targetObject; }
        }

        public object[] MessageFormatArgs
        {
            // Returns a copy, so changing the returned array doesn't alter the stored arguments.
            get { return _messageFormatArgs.ToArray(); }
        }

        private TerminatingException(ErrorBase error, Exception innerException, object targetObject,
            params object[] messageFormatArgs)
            : base(FormatErrorMessage(error, messageFormatArgs), innerException)
        {
            _error = error;
            _targetObject = targetObject;
            _messageFormatArgs = messageFormatArgs;
        }

        private static string FormatErrorMessage(ErrorBase error, object[] messageFormatArgs)
        {
            Guard.ArgumentNotNull(error, "error");
            Guard.ArgumentNotNull(messageFormatArgs, "messageFormatArgs");

            // For example, "Applying update script failed: {0}" with "timeout" gives "Applying
            // update script failed: timeout".
            return string.Format(error.ErrorMessage, messageFormatArgs);
        }

#pragma warning disable 108,114
        [SuppressMessage("Microsoft.Usage", "CA2229:ImplementSerializationConstructors",
            Justification = "This class needs to be serialized for error handling")]

        private TerminatingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The base constructor has already restored the message and inner exception. This
            // reads back the three fields under the same keys GetObjectData writes.
            _error = (ErrorBase) info.GetValue("_error", typeof (ErrorBase));
            _targetObject = info.GetValue("_targetObject", typeof (object));
            _messageFormatArgs = (object[]) info.GetValue("_messageFormatArgs", typeof (object[]));
        }

        [SuppressMessage("Microsoft.Security.Serialization", "CA2123:OverrideLinkDemandsShouldBeIdenticalToBase")]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Keys must match those read in the serialization constructor. The descriptor and the
            // target object both have to be serializable; ErrorBase is marked so.
            info.AddValue("_error", Error);
            info.AddValue("_targetObject", _targetObject);
            info.AddValue("_messageFormatArgs", _messageFormatArgs);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Forwards the descriptor's flag: true for UnhandledException, false for PathNotFound.
        /// </summary>
        public bool ShouldBeReported { get { return Error.ShouldBeReported; } }
    }
}

/*
 * Argument checks called at method entry. A null argument always raises ArgumentNullException. The
 * variants differ in how they treat an empty value: an empty string is reported as null, a blank
 * string as ArgumentException, and empty model groups as ArgumentException.
 */
namespace Engine
{
    using System;
    using System.Diagnostics;

    using Engine.Dtd.Schema;

    /// <summary>
    /// Marks these helpers as non-user code, so the debugger steps over them and does not stop
    /// inside them.
    /// </summary>
    [DebuggerNonUserCode]
    internal static class Guard
    {
        public static void ArgumentNotNull(object argument, string name)
        {
            if (argument == null) throw new ArgumentNullException(name);
        }

        /// <summary>
        /// An empty string raises ArgumentNullException, not ArgumentException.
        /// </summary>
        public static void ArgumentNotNullOrEmpty(string argument, string name)
        {
            if (string.IsNullOrEmpty(argument)) throw new ArgumentNullException(name);
        }

        /// <summary>
        /// Unlike ArgumentNotNullOrEmpty, this uses different exception types for null and for
        /// blank: null gives ArgumentNullException, while "" or "  " gives ArgumentException.
        /// </summary>
        public static void ArgumentNotNullOrWhitespace(string argument, string name)
        {
            if (argument == null) throw new ArgumentNullException(name);
            if (String.IsNullOrWhiteSpace(argument)) throw new ArgumentException("The argument cannot be empty or whitespace.", name);
        }

        /// <summary>
        /// Rejects both the shared Empty instance and any group with no members.
        /// </summary>
        public static void ArgumentNotNullOrEmpty(DModelGroups argument, string name)
        {
            if (argument == null) throw new ArgumentNullException(name);
            if (argument == DModelGroups.Empty || argument.Count == 0) throw new ArgumentException("The model groups cannot be empty.", name);
        }
    }
}

/*
 * Extension methods on TraceSource that write the messages for validation and repair steps. Errors
 * and warnings go through TraceEvent with event id 0, and informational steps go through
 * TraceInformation. Each message names the element and the text of its Context(). Callers must
 * pass a non-null source, which is checked only by Debug.Assert in debug builds. The message
 * strings use composite format placeholders, so the argument order has to match the numbered
 * slots.
 */
namespace Engine.Sgml
{
    using System.Diagnostics;

    using Merging;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Lets the debugger step over these tracing helpers.
    /// </summary>
    [DebuggerNonUserCode]
    internal static class TraceSourceExtension
    {
        public static void TraceError(this TraceSource ts, string message, params object[] args)
        {
            Debug.Assert(ts != null);

            // Every event uses id 0, so events can be told apart only by their type and text.
            ts.TraceEvent(TraceEventType.Error, 0, message, args);
        }

        public static void TraceWarning(this TraceSource ts, string message, params object[] args)
        {
            Debug.Assert(ts != null);

            ts.TraceEvent(TraceEventType.Warning, 0, message, args);
        }

        /// <summary>
        /// Writes one error per element in the block, all citing the block's shared ancestor.
        /// </summary>
        public static void TraceInconsistentBlock(this TraceSource ts, InconsistentBlock block)
        {
            Debug.Assert(ts != null);

            // A block with no elements writes nothing. Each element gets its own message, and the
            // ancestor part is the same in every line.
            for (int i = 0; i < block.Count; i++)
                ts.TraceEvent(TraceEventType.Error, 0, "Element '{0}' can not be nested in ({1}) whithin '{2}' ({3}).",
                    GetElementName(block[i]), block[i].Context(), block.Ancestor.Name, block.Ancestor.Context());
        }

        /// <summary>
        /// The format places position as argument {4}, after the two element contexts.
        /// </summary>
        public static void TraceMoveElement(this TraceSource ts, SElement element, SElement moved, int position)
        {
            Debug.Assert(ts != null);

            // Here moved is the element that moves and element is the one it moves into.
            ts.TraceInformation("Move '{0}' ({1}) to position {4} in '{2}' ({3}) element.", 
                moved.Name, moved.Context(), element.Name, element.Context(), position);
        }

        public static void TraceMoveElement(this TraceSource ts, SElement element, int position)
        {
            Debug.Assert(ts != null);

            // OrderIndex is reported as the old position, so this must be called before the move,
            // or the message shows the new index.
            ts.TraceInformation("Move '{0}' ({1}) from {2} to {3} position.", element.Name, element.Context(), element.OrderIndex, position);
        }

        public static void TraceInsertElement(this TraceSource ts, SElement element)
        {
            Debug.Assert(ts != null);

            ts.TraceInformation("Insert '{0}' ({1}).", element.Name, element.Context());
        }

        public static void TraceRemoveElement(this TraceSource ts, SElement element)
        {
            Debug.Assert(ts != null);

            ts.TraceInformation("Remove '{0}' ({1}).", element.Name, element.Context());
        }

        public static void TraceSuccessAllocation(this TraceSource ts, SElement element)
        {
            Debug.Assert(ts != null);

            // Reads element.Parent, so the element must already be attached when this is called.
            ts.TraceInformation("Allocate '{0}' ({1}) element in '{2}' ({3}).", element.Name, element.Context(), element.Parent.Name, element.Parent.Context());
        }

        public static void TraceFailureAllocation(this TraceSource ts, SElement element)
        {
            Debug.Assert(ts != null);

            // A failed allocation is reported as a warning rather than an error.
            ts.TraceEvent(TraceEventType.Warning, 0, "Failure allocate element '{0}' ({1}).", element.Name, element.Context());
        }

        public static void TraceSurroundElement(this TraceSource ts, SElement element)
        {
            Debug.Assert(ts != null);

            // The parent is shown by XPath rather than by name, so the message gives its full
            // path.
            ts.TraceInformation("Surround '{0}' ({1}) element in '{2}' ({3}).", element.Name, element.Context(), element.Parent.XPath, element.Parent.Context());
        }

        public static void TraceConstructedElement(this TraceSource ts, SElement element, SElement ancestor, int position)
        {
            Debug.Assert(ts != null);

            // Position is the index at which the built element is placed within the ancestor.
            ts.TraceInformation("Build '{0}' element in '{1}' ({2}) in position {3}.", element.Name, ancestor.Name, ancestor.Context(), position.ToString());
        }

        public static void TraceConstructedElement(this TraceSource ts, SElement element, SElement parent)
        {
            Debug.Assert(ts != null);

            ts.TraceInformation("Build '{0}' element in '{1}' ({2}).", element.Name, parent.Name, parent.Context());
        }

        public static void TraceIgnoreElement(this TraceSource ts, SElement element, SElement ancestor)
        {
            Debug.Assert(ts != null);

            ts.TraceInformation("Ignore '{0}' ({1}) element in '{2}' ({3}) under validation rule.", element.Name, element.Context(), ancestor.Name, ancestor.Context());
        }

        /// <summary>
        /// Unnamed nodes such as text or comments fall back to their DTD name, then to the node
        /// type, so the message never shows an empty name.
        /// </summary>
        private static string GetElementName(SElement element)
        {
            if (element.Name == SName.Empty)
            {
                // For example, a text node with no DName is printed as "Text".
                if (element.DName == null) return element.NodeType.ToString();
                else return element.DName.ToString();
            }
            else return element.Name.ToString();
        }
    }
}

using Engine.Dtd.Schema;

namespace Engine.Sgml.Matching
{
    /// <summary>
    /// Compares elements with each other and with the items of a content model.
    /// </summary>
    internal static class ElementMatcher
    {
        /// <summary>
        /// Two nodes match when both have a DTD name and it is the same instance; otherwise their
        /// names are compared as SObject.NameComparisonType says.
        /// </summary>
        public static bool Match(SObject first, SObject second)
        {
            if (first.DName != null && second.DName != null)
                return object.ReferenceEquals(first.DName, second.DName);
            return string.Equals(first.Name, second.Name, SObject.NameComparisonType);
        }

        /// <summary>
        /// An element matches a model item that carries its DTD name.
        /// </summary>
        public static bool Match(SElement element, IModelGroupsNode model)
        {
            return object.ReferenceEquals(element.DName, model.Name);
        }
    }
}

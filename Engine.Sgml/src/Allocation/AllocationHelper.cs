using Engine.Dtd.Schema;
using Engine.Sgml.Merging;

namespace Engine.Sgml.Allocation
{
    /// <summary>
    /// The helper.
    /// </summary>
    internal static class AllocationHelper
    {
        #region services

        /// <summary>
        /// Creates the wrapper.
        /// </summary>
        /// <param name="parent">
        /// The parent.
        /// </param>
        /// <param name="declaration">
        /// The declaration.
        /// </param>
        /// <returns>
        /// The wrapper.
        /// </returns>
        public static SElement CreateWrapper(SElement parent, DElementDeclaration declaration)
        {
            // The wrapper is taken from the parent's node collection and cleared, so stale state
            // from a reused slot does not leak into it.
            var wrapper = parent.Nodes.Push();                 
            wrapper.Clear();
            wrapper.Name                = SName.Get(declaration.Name);
            wrapper.DName               = declaration.Name;
            wrapper.Declaration         = declaration;
            wrapper.NodeType            = SgmlNodeType.Element;
            // Parent is set explicitly because the node obtained from the collection is not linked
            // to the parent by this method.
            wrapper.Parent              = parent;     
            return wrapper;
        }

        /// <summary>
        /// Surrounds the specified block with the wrapper.
        /// </summary>
        /// <param name="block">The block.</param>
        /// <param name="wrapper">The wrapper.</param>
        public static void Surround(InconsistentBlock block, SElement wrapper)
        {
            var element = block.FirstElement;
            // The wrapper moves to the first block element's position before the block is added,
            // so it takes that element's place in document order.
            wrapper.Move(element.OrderIndex);
            // Position info is copied from the first element so diagnostics about the wrapper
            // point to where the block began.
            wrapper.LineNumber = element.LineNumber;
            wrapper.LinePosition = element.LinePosition;
            // Elements are added in block order, which keeps their relative order inside the
            // wrapper.
            for (var i = 0; i < block.Count; i++)
            {
                element = block[i];
                wrapper.Add(element);
            }
        }

        /// <summary>
        /// Finds a model group of the ancestor which is able to contain the element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="ancestor">The ancestor element.</param>
        /// <returns>
        /// The model group, or <c>null</c> if none was found.
        /// </returns>
        public static IModelGroupsNode FindAncestor(SElement element, SElement ancestor)
        {
            // A missing declaration or an empty content model yields null, because no group can be
            // searched.
            if (CanFindAncestor(ancestor.Declaration))
                return FindAncestor(element, ancestor.Declaration.ContentModel);
            return null;
        }

        #endregion

        #region helpers

        /// <summary>
        /// Finds a model group of the content model which is able to contain the element.
        /// Required groups are preferred over optional ones.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="contentModel">The content model.</param>
        /// <returns>
        /// The model group, or <c>null</c> if none was found.
        /// </returns>
        static IModelGroupsNode FindAncestor(SElement element, DContentModel contentModel)
        {
            // First pass accepts only groups that must be present, so a required wrapper is
            // preferred over an optional one even if the optional one comes first.
            foreach (IModelGroupsNode group in contentModel.Groups)
            {
                // A group qualifies only if it has a declaration whose element type is not empty
                // and whose content model accepts the element's schema name.
                if (group.HasDeclaration() &&
                    group.Declaration.ElementType != DElementType.Empty &&
                    group.MustPresent() &&
                    group.Declaration.ContentModel.Exists(element.DName))
                    return group;
            }
            // Second pass falls back to optional groups, under the same conditions, only when no
            // required group fits.
            foreach (IModelGroupsNode group in contentModel.Groups)
            {
                if (group.HasDeclaration() &&
                    group.Declaration.ElementType != DElementType.Empty &&
                    !group.MustPresent() &&
                    group.Declaration.ContentModel.Exists(element.DName))
                    return group;
            }
            return null;
        }

        /// <summary>
        /// Determines whether an ancestor can be searched within the declaration.
        /// </summary>
        /// <param name="declaration">The declaration.</param>
        /// <returns>
        /// <c>true</c> if the declaration has a non-empty content model.
        /// </returns>
        static bool CanFindAncestor(DElementDeclaration declaration)
        {
            return declaration != null &&
                declaration.ContentModel.ContentType != DContentModelType.Empty;
        }

        #endregion
    }
}

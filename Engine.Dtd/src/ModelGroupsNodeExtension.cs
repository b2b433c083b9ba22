using System;
using Engine.Dtd.Schema;

namespace Engine
{
    /// <summary>
    /// Provides the navigation and the occurrence tests of the nodes of a content model.
    /// </summary>
    public static class ModelGroupsNodeExtension
    {
        /// <summary>
        /// Returns the next element of the content model in the depth-first order: the first element
        /// of a model group, or the element that follows an element.
        /// </summary>
        /// <param name="node">A node of a content model.</param>
        /// <returns>The next element or null at the end of the model.</returns>
        public static IModelGroupsNode NextGroupItem(this IModelGroupsNode node)
        {
            IModelGroupsNode next = node.FirstItem;
            for(IModelGroupsNode item = node; next == null && item != null; item = item.Parent)
                next = item.NextItem();

            while(next != null && next.IsModelGroups())
                next = next.FirstItem;

            return next;
        }

        /// <summary>
        /// Determines whether the node is a model group.
        /// </summary>
        public static Boolean IsModelGroups(this IModelGroupsNode node)
        {
            return node is DModelGroups;
        }

        /// <summary>
        /// Returns the node that follows the specified one in its model group.
        /// </summary>
        /// <param name="node">A node of a content model.</param>
        /// <returns>The next node of the same group or null if the node is the last one.</returns>
        public static IModelGroupsNode NextItem(this IModelGroupsNode node)
        {
            DModelGroups parent = node.Parent;
            Int32 index = node.OrderIndex + 1;
            if(parent == null || index >= parent.Count)
                return null;
            return parent[index];
        }

        /// <summary>
        /// Determines whether the node is an element declared in the DTD.
        /// </summary>
        public static Boolean HasDeclaration(this IModelGroupsNode node)
        {
            return node.Declaration != null;
        }

        /// <summary>
        /// Determines whether the node must occur at least once. #PCDATA matches no characters too.
        /// A model group demands something only when it cannot match nothing: a group without items
        /// (EMPTY, RCDATA), a choice with an optional alternative, or a sequence or any-order group
        /// of optional items only can.
        /// </summary>
        public static Boolean MustPresent(this IModelGroupsNode node)
        {
            if((node.Occurrence & DElementOccurrence.Optional) != 0 || node.Name == DName.PCData)
                return false;

            DModelGroups group = node as DModelGroups;
            if(group == null)
                return true;
            if(group.Count == 0)
                return false;

            Boolean choice = group.OrderType == DGroupOrderType.OnlyOne;
            for(Int32 i = 0; i < group.Count; i++)
            {
                if(group[i].MustPresent() != choice)
                    return !choice;
            }
            return choice;
        }

        /// <summary>
        /// Determines whether the node may be omitted.
        /// </summary>
        public static Boolean CanSkipped(this IModelGroupsNode node)
        {
            return !node.MustPresent();
        }

        /// <summary>
        /// Determines whether the node may occur more than once.
        /// </summary>
        public static Boolean CanRecur(this IModelGroupsNode node)
        {
            return (node.Occurrence & DElementOccurrence.Repetition) != 0;
        }
    }
}

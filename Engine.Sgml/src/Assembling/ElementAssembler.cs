using System.Diagnostics;
using System.Linq;
using Engine.Dtd.Schema;
using System;

namespace Engine.Sgml.Assembling
{
    internal sealed class ElementAssembler
    {
        /// <summary>
        /// Placeholder text given to required text content that was built because the input lacked
        /// it.
        /// </summary>
        public static readonly string DefaultElementValue   = "Undefined";

        /// <summary>
        /// A group item can be built if it has a declaration and is not the ancestor's own
        /// declaration, unless that repeat is optional. Text and unparsed data items can always be
        /// built. Anything else cannot.
        /// </summary>
        public bool CanBuild(IModelGroupsNode groupItem, DElementDeclaration ancestorDeclaration)
        {
            Guard.ArgumentNotNull(groupItem, "groupItem");
            Guard.ArgumentNotNull(ancestorDeclaration, "ancestorDeclaration");

            if (groupItem.HasDeclaration())
            {
                // Building a required self-reference would recurse without end, so only a
                // different declaration is always allowed.
                if (!object.ReferenceEquals(ancestorDeclaration, groupItem.Declaration))
                    return true;

                if (groupItem.CanSkipped())
                    return false;

                return true;
            }

            if (groupItem.Name == DName.PCData || groupItem.Name == DName.CData)
                return true;

            return false;
        }

        /// <summary>
        /// Determines whether the node element assembling is desired.
        /// </summary>
        public bool BuildRequired(SElement element)
        {
            // Parent must not be null here: the third check reads element.Parent. Self-nested
            // declarations are skipped so that building cannot recurse forever.
            if (element.Declaration == null ||
                element.ContentModelType() == DContentModelType.Any ||
                object.ReferenceEquals(element.Declaration, element.Parent.Declaration))
                return false;

            DModelGroups model = element.Declaration.ContentModel.Groups;
            if (model.MustPresent())
                return true;

            return false;
        }

        public SElement Build(IModelGroupsNode model, SElement ancestor, int position)
        {
            Debug.Assert(model.Name != null);

            // The ancestor gets a child, so it can no longer be reported as empty.
            ancestor.IsEmpty = false;

            // Push may hand back a recycled slot, so Clear drops any leftover state before it is
            // filled.
            SElement element        = ancestor.Nodes.Push();
            element.Clear();
            element.Parent          = ancestor;

            element.Name            = model.Name.ToString();
            element.DName           = model.Name;
            element.Declaration     = model.Declaration;
            // Built elements have no source position. They take one line below the previous
            // sibling or the ancestor, e.g. a previous node at line 7, column 3 gives line 8,
            // column 3.
            SetLineInfo(element, GetPreviousElement(ancestor, element));

            if (model.Name == DName.PCData)
            {
                element.NodeType    = SgmlNodeType.Text;
                element.Value       = DefaultElementValue;
            }
            else if (model.Name == DName.CData)
            {
                element.NodeType    = SgmlNodeType.CData;
                element.Value       = DefaultElementValue;
            }
            else
                element.NodeType    = SgmlNodeType.Element;

            // Push appends at the end, so the element is then moved to the requested position.
            ancestor.Nodes.Move(element.OrderIndex, position);

            return element;
        }

        public void Build(DModelGroups model, SElement ancestor)
        {
            switch (model.OrderType)
            {
                case DGroupOrderType.OnlyOne:
                    BuildOnlyOneModelContent(ancestor, model);
                    break;

                case DGroupOrderType.Sequence:
                    BuildSequenceModelContent(ancestor, model);
                    break;

                case DGroupOrderType.AnyOrder:
                    BuildAnyOrderModelContent(ancestor, model);
                    break;

                default:
                    throw new System.NotSupportedException("Unknown the order type of a model groups.");
            }
        }

        /// <summary>
        /// First tries the first required alternative. If none is required or buildable, it falls
        /// back to the first buildable alternative, so a choice always yields one child.
        /// </summary>
        private void BuildOnlyOneModelContent(SElement ancestor, DModelGroups model)
        {
            Debug.Assert(model.OrderType == DGroupOrderType.OnlyOne);

            for (int i = 0; i < model.Count; i++)
            {
                IModelGroupsNode m = model[i];
                if (!m.MustPresent())
                    continue;

                if (m.IsModelGroups())
                {
                    Build(m.FirstItem.Parent, ancestor);
                    return;
                }

                if (CanBuild(m, ancestor.Declaration))
                {
                    BuildRecursive(m, ancestor);
                    return;
                }
            }

            // Fallback used when no required alternative could be built; the first one that works
            // wins.
            for (int i = 0; i < model.Count; i++)
            {
                IModelGroupsNode m = model[i];
                if (m.IsModelGroups())
                {
                    Build(m.FirstItem.Parent, ancestor);
                    break;
                }

                if (CanBuild(m, ancestor.Declaration))
                {
                    BuildRecursive(m, ancestor);
                    break;
                }
            }

            Debug.Assert((ancestor.Nodes.Count > 0));
        }

        /// <summary>
        /// Every required member is built in declaration order, since any order is valid.
        /// </summary>
        private void BuildAnyOrderModelContent(SElement ancestor, DModelGroups model)
        {
            Debug.Assert(model.OrderType == DGroupOrderType.AnyOrder);

            for (int i = 0; i < model.Count; i++)
            {
                IModelGroupsNode m = model[i];
                if (!m.MustPresent())
                    continue;

                if (m.IsModelGroups())
                    Build(m.FirstItem.Parent, ancestor);

                else if (CanBuild(m, ancestor.Declaration))
                {
                    BuildRecursive(m, ancestor);
                }
            }

            Debug.Assert((ancestor.Nodes.Count > 0));
        }

        /// <summary>
        /// Every required member is built in declaration order, which keeps the sequence valid;
        /// optional members are skipped.
        /// </summary>
        private void BuildSequenceModelContent(SElement ancestor, DModelGroups model)
        {
            Debug.Assert(model.OrderType == DGroupOrderType.Sequence);

            for (int i = 0; i < model.Count; i++)
            {
                IModelGroupsNode m = model[i];
                if (!m.MustPresent())
                    continue;

                if (m.IsModelGroups())
                    Build(m.FirstItem.Parent, ancestor);
                
                else if (CanBuild(m, ancestor.Declaration))
                    BuildRecursive(m, ancestor);
            }

            Debug.Assert((ancestor.Nodes.Count > 0));
        }


        /// <summary>
        /// Appends the element at the end, then fills in its own required content. Recursion ends
        /// through the BuildRequired checks.
        /// </summary>
        private void BuildRecursive(IModelGroupsNode model, SElement ancestor)
        {
            SElement element = Build(model, ancestor, ancestor.Nodes.Count);
            if (BuildRequired(element))
                Build(element.Declaration.ContentModel.Groups, element);
        }



        /// <summary>
        /// Gets the previous element of an element, or the ancestor if the element has no previous sibling.
        /// </summary>
        private static SElement GetPreviousElement(SElement ancestor, SElement element)
        {
            SElement previous = element.PreviousNode;

            if (previous == null)
                previous = ancestor;

            return previous;
        }

        private static void SetLineInfo(SElement element, SElement previous)
        {
            element.LineNumber      = previous.LineNumber + 1;
            element.LinePosition    = previous.LinePosition;
        }
    }
}

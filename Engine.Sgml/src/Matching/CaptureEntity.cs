using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Engine.Dtd.Schema;

namespace Engine.Sgml.Matching
{
    /// <summary>
    /// Holds one of three things: an element captured by a model item, an element with no model (an
    /// illegal element), or a nested match. Index records the start position in the ancestor when
    /// the capture was made.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    [DebuggerDisplay("Element = {Element} Model = {Model}")]
    internal struct CaptureEntity
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IModelGroupsNode model;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SElement element;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Match match;
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int index;


        internal CaptureEntity(IModelGroupsNode model, SElement element)
        {
            Guard.ArgumentNotNull(model, "model");
            Guard.ArgumentNotNull(element, "element");

            this.model      = model;
            this.element    = element;
            this.match      = null;
            this.index      = element.OrderIndex;
        }

        internal CaptureEntity(SElement element)
        {
            Guard.ArgumentNotNull(element, "element");

            this.model      = null;
            this.element    = element;
            this.match      = null;
            this.index      = element.OrderIndex;
        }

        internal CaptureEntity(IModelGroupsNode model)
        {
            Guard.ArgumentNotNull(model, "model");

            this.model      = model;
            this.element    = null;
            this.match      = null;
            this.index      = 0;
        }

        internal CaptureEntity(Match match)
        {
            Guard.ArgumentNotNull(match, "match");

            this.model      = match.Model;
            this.element    = null;
            this.match      = match;
            this.index      = match.StartIndex;
        }


        public IModelGroupsNode Model
        {
            get { return model; }
        }

        public SElement Element
        {
            get { return element; }
        }

        public Match Match
        {
            get { return match; }
        }

        public int Index
        {
            get { return index; }
        }

        public bool IsElement
        {
            get { return !object.ReferenceEquals(element, null); }
        }

        public bool IsIllegalElement
        {
            // An element with no model item did not fit the content model.
            get { return object.ReferenceEquals(model, null) && IsElement; }
        }

        public bool IsModelMatch
        {
            get { return match != null; }
        }
        
        public bool IsInclusion
        {
            // Inclusions are marked with the shared inclusion model instance and are told apart by
            // reference.
            get { return object.ReferenceEquals(InclusionNode.Instance, model) && IsElement; }
        }


        /// <summary>
        /// Moves the captured nodes under ancestor, starting at index and keeping their order.
        /// Nested matches are moved recursively and are then attached to parent.
        /// </summary>
        internal void Move(Match parent, SElement ancestor, int index)
        {
            if (IsModelMatch)
            {
                for (int i = 0; i < match.Captures.Count; i++)
                {
                    Capture capture = match.Captures[i];
                    if (capture.Success)
                    {
                        CaptureEntity entity = capture.Entity;

                        entity.Move(match, ancestor, index);
                        // An element takes one slot, while a nested match goes on from the index
                        // after its last node.
                        if (entity.IsElement)
                            index++;
                        else
                            index = entity.Match.NextIndex;
                    }
                }

                match.Parent = parent;
            }
            else if (IsElement)
            {
                // An element already under ancestor is repositioned; one under another parent is
                // inserted before the node now at index, which must exist.
                if (object.ReferenceEquals(element.Parent, ancestor))
                {
                    element.Move(index);
                }
                else
                {
                    ancestor.Nodes[index].AddBeforeSelf(element);
                }
            }
            else
                throw new InvalidOperationException("Cann't move the capture entity.");
        }
    }
}

/*
 * Holds the captures recorded during model matching. Each Add overload rejects null arguments,
 * then wraps an element, a model group node, both, or a nested match with its success flag in a
 * new Capture. FindBy and Contains scan the list in insertion order and compare each capture's
 * Entity.Model with the given node by reference.
 */
namespace Engine.Sgml.Matching
{
    using System.Collections.ObjectModel;

    using Engine.Dtd.Schema;

    internal sealed class CaptureCollection : Collection<Capture>
    {
        internal void Add(SElement element)
        {
            Guard.ArgumentNotNull(element, "element");

            base.Add(new Capture(element));
        }

        internal void Add(IModelGroupsNode model, SElement element)
        {
            Guard.ArgumentNotNull(model, "model");
            Guard.ArgumentNotNull(element, "element");

            base.Add(new Capture(model, element));
        }

        internal void Add(IModelGroupsNode model)
        {
            Guard.ArgumentNotNull(model, "model");

            base.Add(new Capture(model));
        }

        internal void Add(Match match, bool success)
        {
            Guard.ArgumentNotNull(match, "match");

            base.Add(new Capture(match, success));
        }

        /// <summary>
        /// Returns the first capture whose model is the given node, or null when none matches
        /// rather than throwing; the search is linear, so its cost grows with Count.
        /// </summary>
        internal Capture? FindBy(IModelGroupsNode model)
        {
            for (int i = 0; i < Count; i++)
                if (this[i].Entity.Model == model) return this[i];

            return null;
        }

        /// <summary>
        /// Uses the same reference test as FindBy, so Contains(model) is true exactly when
        /// FindBy(model) is not null.
        /// </summary>
        internal bool Contains(IModelGroupsNode model)
        {
            for (int i = 0; i < Count; i++)
                if (this[i].Entity.Model == model) return true;

            return false;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Engine.Dtd.Schema;

namespace Engine.Sgml.Matching
{
    /// <summary>
    /// Matches the child nodes of an element against its content model. The groups are matched by
    /// their order type: a choice by OnlyOneModelMatcher, any order by AnyOrderModelMatcher and a
    /// sequence here.
    /// </summary>
    internal sealed class ModelMatcher
    {
        private OnlyOneModelMatcher onlyOneMatcher;
        private AnyOrderModelMatcher anyOrderMatcher;

        public ModelMatcher()
        {
            onlyOneMatcher = new OnlyOneModelMatcher(this);
            anyOrderMatcher = new AnyOrderModelMatcher(this);
        }

        /// <summary>
        /// Returns one capture per match of the content model over the children, in child order,
        /// and an illegal-element capture for each child that no match takes. The first capture
        /// that is a model match is always there, even if it matched nothing.
        /// </summary>
        public IList<Capture> Match(SElement element)
        {
            Guard.ArgumentNotNull(element, "element");

            var captures = new List<Capture>();
            DContentModel contentModel = element.Declaration.ContentModel;
            SElement current = element.FirstNode;

            while (current != null)
            {
                var match = new Match(contentModel.Groups, element, null);
                SElement start = current;

                Match(match, ref current, contentModel);

                if (match.HasMatches)
                    captures.Add(new Capture(match, true));
                else
                    current = start;

                // Nothing was taken, so the child does not fit the model here.
                if (object.ReferenceEquals(current, start))
                {
                    captures.Add(new Capture(current));
                    current = current.NextNode;
                }
            }

            if (!captures.Any(c => c.Entity.IsModelMatch))
                captures.Insert(0, new Capture(new Match(contentModel.Groups, element, null), false));

            return captures;
        }

        /// <summary>
        /// Matches the model of the match from the element on, and leaves the element on the first
        /// node not taken.
        /// </summary>
        public void Match(Match match, ref SElement element, DContentModel contentModel)
        {
            Guard.ArgumentNotNull(match, "match");
            Guard.ArgumentNotNull(contentModel, "contentModel");

            // A model with no items (EMPTY, CDATA, RCDATA) takes nothing.
            if (match.Model.Count == 0)
                return;

            switch (match.Model.OrderType)
            {
                case DGroupOrderType.OnlyOne:
                    onlyOneMatcher.Match(ref match, ref element, contentModel);
                    break;

                case DGroupOrderType.Sequence:
                    MatchSequence(match, ref element, contentModel);
                    break;

                case DGroupOrderType.AnyOrder:
                    anyOrderMatcher.Match(ref match, ref element, contentModel);
                    break;

                default:
                    throw new InvalidOperationException("Unknown the order type of the DModelGroups object.");
            }
        }

        /// <summary>
        /// Matches a recurring group again and again after its first match, adding each further
        /// match to the parent match, until the group takes no more elements.
        /// </summary>
        public void MatchRepetitive(Match match, DModelGroups model, ref SElement element, DContentModel contentModel)
        {
            if (!model.CanRecur())
                return;

            while (element != null)
            {
                SElement start = element;
                var repetition = new Match(model, match.Ancestor, match);

                Match(repetition, ref element, contentModel);

                // A repetition of inclusions only is no repetition of the group.
                if (!repetition.Captures.Any(c => c.Success && !c.Entity.IsInclusion) || object.ReferenceEquals(start, element))
                {
                    element = start;
                    break;
                }

                match.Captures.Add(repetition, true);
            }
        }

        /// <summary>
        /// Takes the inclusions, comments and processing instructions that stand at the element,
        /// and the whitespace where the content model holds no text.
        /// </summary>
        public static void MatchInclusions(Match match, ref SElement element, DContentModel contentModel)
        {
            while (element != null && IsInclusion(element, contentModel))
            {
                match.Captures.Add(InclusionNode.Instance, element);
                element = element.NextNode;
            }
        }

        private static bool IsInclusion(SElement element, DContentModel contentModel)
        {
            switch (element.NodeType)
            {
                case SgmlNodeType.Comment:
                case SgmlNodeType.ProcessingInstruction:
                    return true;

                case SgmlNodeType.WhiteSpace:
                case SgmlNodeType.SignificantWhiteSpace:
                    if (!contentModel.Mixed && !contentModel.TextOnly)
                        return true;
                    break;
            }

            return element.DName != null &&
                (object.ReferenceEquals(element.DName, InclusionNode.Instance.Name) || element.Parent.Includes(element.DName));
        }

        /// <summary>
        /// Goes through the items of a sequence in their order. An item the element does not fit
        /// gets a failed capture and the next item is tried, so that a merge can later move an
        /// element given elsewhere to the place of that item.
        /// </summary>
        private void MatchSequence(Match match, ref SElement element, DContentModel contentModel)
        {
            DModelGroups model = match.Model;

            for (int i = 0; i < model.Count; i++)
            {
                IModelGroupsNode item = model[i];

                MatchInclusions(match, ref element, contentModel);
                if (element == null)
                {
                    match.Captures.Add(item);
                    continue;
                }

                if (item.IsModelGroups())
                {
                    SElement start = element;
                    var innerMatch = new Match(item.FirstItem.Parent, match.Ancestor, match);

                    Match(innerMatch, ref element, contentModel);

                    if (innerMatch.HasMatches && !object.ReferenceEquals(start, element))
                    {
                        match.Captures.Add(innerMatch, true);
                        MatchRepetitive(match, innerMatch.Model, ref element, contentModel);
                    }
                    else
                    {
                        element = start;
                        match.Captures.Add(item);
                    }
                }
                else if (ElementMatcher.Match(element, item))
                {
                    match.Captures.Add(item, element);
                    element = element.NextNode;

                    // A repeatable item takes the following matching siblings, with inclusions
                    // allowed in between.
                    if (item.CanRecur())
                    {
                        while (element != null)
                        {
                            if (ElementMatcher.Match(element, item))
                                match.Captures.Add(item, element);
                            else if (IsInclusion(element, contentModel))
                                match.Captures.Add(InclusionNode.Instance, element);
                            else
                                break;
                            element = element.NextNode;
                        }
                    }
                }
                else
                    match.Captures.Add(item);
            }

            MatchInclusions(match, ref element, contentModel);
            MatchFinalizer.Finalize(match);
        }
    }
}

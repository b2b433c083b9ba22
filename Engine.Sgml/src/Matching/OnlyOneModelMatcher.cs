using System;
using System.Linq;
using Engine.Dtd.Schema;

namespace Engine.Sgml.Matching
{
    internal sealed class OnlyOneModelMatcher
    {
        private ModelMatcher matcher;

        public OnlyOneModelMatcher(ModelMatcher matcher)
        {
            this.matcher = matcher;
        }

        /// <summary>
        /// Matches at most one alternative of a choice model, starting at element, and leaves
        /// element on the first node not taken. Inclusions are allowed before and after the chosen
        /// item.
        /// </summary>
        public void Match(ref Match match, ref SElement element, DContentModel contentModel)
        {
            ModelMatcher.MatchInclusions(match, ref element, contentModel);

            // Only inclusions were left, so the match is finalized with no alternative chosen.
            if (element == null)
            {
                MatchFinalizer.Finalize(match);
                return;
            }

            for (int i = 0; i < match.Model.Count; i++)
            {
                IModelGroupsNode model = match.Model[i];

                if (model.IsModelGroups())
                {
                    // A nested group is matched as its own child match; if it succeeds, it is
                    // taken together with any repeats allowed by the model.
                    Match child = new Match(model.FirstItem.Parent, element.Parent, match);
                    matcher.Match(child, ref element, contentModel);

                    if (child.HasMatches)
                    {
                        match.Captures.Add(child, true);
                        matcher.MatchRepetitive(match, child.Model, ref element, contentModel);
                        break;
                    }
                }
                else if (ElementMatcher.Match(element, model))
                {
                    match.Captures.Add(model, element);

                    element = element.NextNode;

                    // A repeatable item takes following matching siblings, with inclusion elements
                    // allowed in between. It stops at the first other node.
                    if (model.CanRecur())
                    while (element != null)
                    {
                        if (ElementMatcher.Match(element, model))
                            match.Captures.Add(model, element);

                        else if (element.Parent.Includes(element.DName))
                            match.Captures.Add(InclusionNode.Instance, element);

                        else
                            break;

                        element = element.NextNode;
                    }

                    // Only the first matching alternative is used, even if a later one would cover
                    // more.
                    break;
                }   
            }

            ModelMatcher.MatchInclusions(match, ref element, contentModel);
            MatchFinalizer.Finalize(match);
        }
    }
}

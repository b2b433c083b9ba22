/*
 * Matches a content model whose items may appear in any order. Each pass first skips inclusions,
 * then tries the submodels starting from the first. The first submodel that accepts the current
 * element captures it, or a nested group, or a run of repeats, and the pass restarts from the
 * first submodel. Matching stops when no submodel accepts, when the elements run out, or when a
 * non-repeatable item would be captured twice. The match is finalized in each of these cases.
 */
using Engine.Dtd.Schema;
using System;
using System.Linq;

namespace Engine.Sgml.Matching
{
  sealed internal class AnyOrderModelMatcher
  {
    private ModelMatcher matcher;

    public AnyOrderModelMatcher(ModelMatcher matcher)
    {
      Guard.ArgumentNotNull(matcher, "matcher");
      this.matcher = matcher;
    }

    public void Match(ref Match match, ref SElement element, Dtd.Schema.DContentModel contentModel)
    {
      do
      {
        ModelMatcher.MatchInclusions(match, ref element, contentModel);
        if (element == null)
          break;

        Dtd.Schema.IModelGroupsNode subModel = match.Model.FirstItem;

        do
        {
          if (subModel.IsModelGroups())
          {
            var innerMatch = new Match(subModel.FirstItem.Parent, match.Ancestor, match);

            matcher.Match(innerMatch, ref element, contentModel);

            if (innerMatch.HasMatches)
            {
              // A group that was already captured and cannot recur may not take a second run.
              // element is rewound to where the inner match began, so those elements are left
              // unmatched.
              if (match.Captures.Contains(subModel)
                && !subModel.CanRecur())
              {
                element = innerMatch.StartElement;
                MatchFinalizer.Finalize(match);
                return;
              }
              else
              {
                match.Captures.Add(innerMatch, true);
                matcher.MatchRepetitive(match, innerMatch.Model, ref element, contentModel);
                break;
              }
            }
          }
          else
          {
            if (ElementMatcher.Match(element, subModel))
            {
              // A repeatable element takes the whole run of following matches, with included
              // elements allowed between them. The run ends at the first element that is neither.
              if (subModel.CanRecur())
              {
                match.Captures.Add(subModel, element);
                element = element.NextNode;
                while (element != null)
                {
                  if (ElementMatcher.Match(element, subModel))
                    match.Captures.Add(subModel, element);
                  else if (element.Parent.Includes(element.DName))
                    match.Captures.Add(InclusionNode.Instance, element);
                  else
                    break;
                  element = element.NextNode;
                }

                break;
              }
              else
              {
                // Meeting a non-repeatable element a second time ends the match without advancing
                // element.
                if (match.Captures.Contains(subModel))
                {
                  MatchFinalizer.Finalize(match);
                  return;
                }
                else
                {
                  match.Captures.Add(subModel, element);
                  element = element.NextNode;
                  break;
                }
              }
            }
          }

          subModel = subModel.NextItem();
        } while (subModel != null);

        // subModel is null only when every submodel rejected the element. The breaks above leave
        // it set, so the outer loop runs another pass.
        if (subModel == null) break;
      }
      while (element != null);
      MatchFinalizer.Finalize(match);
    }
  }
}

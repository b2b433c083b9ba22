/*
 * Debug-only consistency checks on a finished match tree. Verify asserts that a match's start and
 * end elements and indices agree with what it captured, and that a child match lies within its
 * parent's bounds. It also asserts that choice groups hold no more captures than their occurrence
 * allows, and that successful captures run in strictly increasing position order. It then recurses
 * into each nested match. Failures only raise Debug.Assert, and Verify always returns true.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace Engine.Sgml.Matching
{
  static internal class MatchTestUtility
  {
    static string ErrorMessage = "The match object has inconsistent bounds.";
    public static bool Verify(Match match)
    {
      #region The assertion for bound indices

      SElement start = match.StartElement;
      SElement end = match.EndElement;
      int startIndex = match.StartIndex;
      int endIndex = match.EndIndex;

      if (start == null)
      {
        // start == null
        Debug.Assert(end == null, ErrorMessage);
        Debug.Assert(startIndex == 0, ErrorMessage);
        Debug.Assert(endIndex == 0, ErrorMessage);
      }
      else if (match.Captures.Count == 0 || match.Captures.All(c => !c.Success))
      {
        // match.Captures.Count == 0 || match.Captures.All(c => !c.Success)
        Debug.Assert(end != null, ErrorMessage);
        Debug.Assert(startIndex == start.OrderIndex + 1, ErrorMessage);
        Debug.Assert(endIndex == end.OrderIndex + 1, ErrorMessage);
        Debug.Assert(startIndex == endIndex, ErrorMessage);
      }
      else if (match.Captures.Count(c => c.Success) == 1 && match.Captures.First(c => c.Success).Entity.IsElement
        && !match.Captures.Any(c => c.Entity.IsInclusion))
      {
        // match captures a single element
        //    && !match.Captures.Any(c => c.Entity.IsInclusion)
        Debug.Assert(end != null, ErrorMessage);
        Debug.Assert(startIndex == endIndex, ErrorMessage);
        Debug.Assert(start == end, ErrorMessage);
      }
      else
      {
        // match has one or more captures or captures a model match
        Debug.Assert(end != null);
        Debug.Assert(startIndex == start.OrderIndex, ErrorMessage);
        Debug.Assert(endIndex == end.OrderIndex, ErrorMessage);
        Debug.Assert(startIndex <= endIndex, ErrorMessage);
      }

      if (match.Parent != null && match.HasMatches)
      {
        // The nest bound indices of the parent included
        Debug.Assert(match.Parent.StartIndex <= match.StartIndex, ErrorMessage);
        Debug.Assert(match.Parent.EndIndex >= match.EndIndex, ErrorMessage);
      }

      #endregion

      // Only choice groups are expected to keep captures from one submodel unless occurrence
      // allows repetition.
      if (match.Model.OrderType == Engine.Dtd.Schema.DGroupOrderType.OnlyOne)
        VerifyMatchWithOnlyOneModel(match);

      Verify(match.Captures);
      return true;
    }

    #region Assertion for match member returned by Match.Matched property

    private static void VerifyMatchWithOnlyOneModel(Match match)
    {
      // Inclusion and illegal-element captures are left out here; only the group's own submodel
      // captures are counted.
      var models = match.Captures
        .Where(c => c.Success && !c.Entity.IsInclusion && !c.Entity.IsIllegalElement);

      if (models.Count() > 1)
      {
        var model = models.First().Entity.Model;
        // Same submodel repeated: some occurrence, of that submodel or of the group, must allow
        // repetition or skipping. Different submodels: the group itself must recur or be
        // skippable.
        if (models.All(c => c.Entity.Model == model))
          Debug.Assert(
              !(!model.CanRecur()
              && !model.CanSkipped()
              && !match.Model.CanRecur())
              || match.Model.CanSkipped(),
              "The match object with only one model groups has too many capture objects.");
        else
          Debug.Assert(
            match.Model.CanRecur()
            || match.Model.CanSkipped(),
            "The match object with only one model groups has too many capture objects.");
      }
    }

    /// <summary>
    /// Asserts that each successful capture ends before the next successful one starts, looking
    /// past failed captures between them. Example: a capture ending at 2, then a failure, then one
    /// starting at 3 passes, while one starting at 2 fails.
    /// </summary>
    private static void Verify(CaptureCollection captures)
    {
      for (int inner = 0, outer = 1; outer < captures.Count; inner++, outer++)
      {
        if (captures[inner].Success)
        {
          if (captures[outer].Success)
            Debug.Assert(captures[inner].EndIndex < captures[outer].StartIndex,
             ErrorMessage);
          else
          {
            // It is not necessarily false in case [0] <= [1=fail] <= [2] 
            while (++outer < captures.Count)
            {
              if (captures[outer].Success)
              {
                Debug.Assert(captures[inner].EndIndex < captures[outer].StartIndex,
                      ErrorMessage);
                // Continue from the successful capture just found: the loop increment makes it
                // inner, with outer one step after it.
                inner = outer - 1;
                break;
              }
            }
          }
        }
      }

      // Find the matches and verify them recursively
      for (int i = 0; i < captures.Count; i++)
      {
        if (captures[i].Entity.IsModelMatch)
          Verify(captures[i].Entity.Match);
      }
    }
    #endregion
  }
}

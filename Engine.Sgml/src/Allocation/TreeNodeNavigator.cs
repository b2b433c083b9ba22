/*
 * Moves an inconsistent block of elements to a place in the tree where the validation rules accept
 * it. Reset takes the block, decides which side of it to try first, and primes a TreeNodeIterator
 * with the neighbouring nodes. Each MoveToNext takes the next candidate from the iterator and
 * checks it with CanAllocate. On success it places the block against that candidate and exposes
 * the resulting container through Current. Reset must be called before MoveToNext, because block
 * stays null until then.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace Engine.Sgml.Allocation
{
  internal class TreeNodeNavigator
  {
    private Validation.Rules.ValidationRuleCollection rules;
    private TreeNodeIterator treeNodeIterator;
    /// <summary>
    /// Set only by Reset; MoveToNext records the chosen position in it.
    /// </summary>
    private Merging.InconsistentBlock block;
    /// <summary>
    /// True when the block lies mostly in the first half of its ancestor's children. Reset uses it
    /// to pick the near side, and an ancestor candidate uses it to choose AppendBefore or
    /// AppendAfter.
    /// </summary>
    private bool allocateBefore;

    private SElement current;

    public TreeNodeNavigator(Validation.Rules.ValidationRuleCollection validationRules)
    {
      Guard.ArgumentNotNull(validationRules, "validationRules");
      treeNodeIterator = new TreeNodeIterator();
      rules = validationRules;
    }

    public bool MoveToNext()
    {
      while (treeNodeIterator.MoveNext())
      {
        TreeNodeItem current = treeNodeIterator.Current;
        SElement element = current.Element;

        switch (current.Location)
        {
          case TreeNodeLocation.None:
            Debug.Assert(false, "The tree node iterator is moved to the 'None' item.");
            throw new InvalidOperationException();

          // An ancestor candidate is judged by its parent, so the container reported through
          // Current is the element's parent, not the element.
          case TreeNodeLocation.Ancestor:
            if (element.Parent != null
              && element.Parent.HasDeclaration
              && CanAllocate(block, element.Parent))
            {
              if (allocateBefore)
                block.AppendBefore(element);
              else
                block.AppendAfter(element);
              this.current = element.Parent;
              return true;
            }
            break;

          // Previous candidates use InsertAtEnd and Next candidates use InsertAtStart. In both
          // cases Current becomes the candidate itself.
          case TreeNodeLocation.Previous:
            if (CanAllocate(block, element))
            {
              block.InsertAtEnd(element);
              this.current = element;
              return true;
            }
            break;

          case TreeNodeLocation.Next:
            if (CanAllocate(block, element))
            {
              block.InsertAtStart(element);
              this.current = element;
              return true;
            }
            break;

          default:
            throw new InvalidOperationException("Unknown the type of the tree node item.");
        }
      }//while

      // Reached when every candidate is rejected; Current is set to null so a stale container is
      // not reported.
      this.current = null;
      return false;
    }

    public SElement Current
    {
      get { return current; }
    }

    public void Reset(Merging.InconsistentBlock inconsistentBlock)
    {
      Debug.Assert(inconsistentBlock != null);
      Guard.ArgumentNotNull(inconsistentBlock, "inconsistentBlock");
      Debug.Assert(inconsistentBlock.Count > 0);

      current = null;
      allocateBefore = false;
      block = inconsistentBlock;

      float middle;
      // A block spanning all of the ancestor's children has no nearer side, so allocateBefore
      // stays false. Example: 10 children give middle 4.5. Block 1..6 covers the middle, but
      // middle - StartIndex = 3.5 exceeds EndIndex - middle = 1.5, so allocateBefore becomes true.
      // Block 5..7 starts past the middle and leaves it false.
      if (block.Count != block.Ancestor.Nodes.Count)
      {
        middle = (block.Ancestor.Nodes.Count - 1) / 2f;
        if (block.StartIndex < middle)
        {
          if (block.EndIndex > middle)
          {
            //  Although the index range covers the middle point, 
            // it depends on which part is large.
            if (middle - block.StartIndex > block.EndIndex - middle)
              allocateBefore = true;
          }
          else
          {
            allocateBefore = true;
          }
        }
      }

      TreeNodeItem nearSide = default(TreeNodeItem);
      TreeNodeItem farSide = default(TreeNodeItem);

      // The side the block lies nearer to becomes nearSide, which the iterator tries first; the
      // other side becomes farSide.
      if (allocateBefore)
        nearSide = new TreeNodeItem{ Element = block.FirstElement.PreviousNonInclusionNode(), Location = TreeNodeLocation.Previous };
      else
        farSide = new TreeNodeItem{ Element = block.FirstElement.PreviousNonInclusionNode(), Location = TreeNodeLocation.Previous };

      if (allocateBefore)
        farSide = new TreeNodeItem { Element = block.LastElement.NextNonInclusionNode(), Location = TreeNodeLocation.Next };
      else
        nearSide = new TreeNodeItem { Element = block.LastElement.NextNonInclusionNode(), Location = TreeNodeLocation.Next };

      treeNodeIterator.Reset(block.Ancestor, ref nearSide, ref farSide);
    }

    /// <summary>
    /// True when the ancestor has a declaration and at least one element of the block is both
    /// defined in the schema and allowed by the ancestor's rule. The first acceptable element ends
    /// the scan.
    /// </summary>
    protected bool CanAllocate(Merging.InconsistentBlock block, SElement ancestor)
    {
      Debug.Assert(block != null);
      Debug.Assert(ancestor != null);

      if (ancestor.HasDeclaration)
      {
        for (int i = 0; i < block.Count; i++)
        {
          if (CanAllocate(block[i], ancestor))
            return true;
        }
      }
      return false;
    }

    private bool CanAllocate(SElement element, SElement ancestor)
    {
      return element.DefinedInScheme
        && rules[ancestor].CanContain(element, ancestor);
    }
  }
}

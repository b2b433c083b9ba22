/*
 * Reconciles the several matches that content-model matching produced for one element's children
 * into a single match, then hands that match to the inconsistent-block extractor. Merge collects
 * the consistent model matches into a shared list, attaching stray illegal-element captures to the
 * match before them. It folds later matches into earlier ones, trims trailing illegal captures and
 * extracts blocks. Folding moves each successful capture of a second match into a first one, next
 * to a capture with the same model item found by a backward search that also descends into nested
 * matches. An allocator chosen by the group's order type does the placing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Engine.Dtd.Schema;
using Engine.Sgml.Matching;

namespace Engine.Sgml.Merging
{
	/// <summary>
	/// Keeps its allocators and the match list as instance fields that each call rebuilds, so one
	/// instance serves one Merge call at a time.
	/// </summary>
	internal sealed class MatchMerger
	{
		public IList<InconsistentBlock> Merge(IList<Capture> captures)
		{
			// The captures must be non-empty and hold at least one model match; the asserts check
			// this only in debug builds.
			Guard.ArgumentNotNull(captures, "captures");
			System.Diagnostics.Debug.Assert(captures.Count > 0);
			System.Diagnostics.Debug.Assert(captures.Any(c => c.Entity.IsModelMatch));

			// Inconsistent matches are left out, and illegal elements seen before any match is
			// collected are dropped.
			matches = GetMatchCollection(captures);

			// If there are no matches.
			// - Probably well-formed document.
			if (matches.Count == 0)
			{
				// No consistent match was found, so the first model match, even an inconsistent
				// one, goes to the extractor unchanged.
				Match firstMatch = GetFirstMatch(captures);
				return blockExtractor.Extract(captures, firstMatch);
			}

			System.Diagnostics.Debug.Assert(matches.All(m => matches[0].Model == m.Model));
			// For a recurring group each match is one repetition, and only partial repetitions are
			// folded into neighbours; index 0 is handled last.
			if (matches[0].Model.CanRecur())
			{
				int start = 1;

				// The scan starts at 2 because matches[1] is the first merge target; start marks
				// the latest match that can still absorb captures.
				for (int j = 2; j < matches.Count; j++)
				{
					// Skip the elemental matches of illegal elements.
					while (j < matches.Count && matches[j].Type != AccordanceTypes.Partial)
						j++;

					if (j < matches.Count)
					{
						Merge(matches[start], matches[j]);

						// If j-th match is partial.
						if (matches[j].Type == AccordanceTypes.Partial)
						{
							// A still-partial match is offered to earlier matches in turn,
							// stopping at index 1, until it stops being partial.
							for (int i = start - 1; i > 0; i--)
							{
								Merge(matches[i], matches[j]);
								if (matches[j].Type != AccordanceTypes.Partial) break;
							}
						}

						start = j;
					}
					// A full match cannot absorb more, so the next match becomes the target.
					if (matches[start].Type == AccordanceTypes.Full) start++;
				}
				// The first match absorbs matches[1] only when matches[1] is still incomplete
				// after the loop.
				if (matches.Count > 1 && matches[1].Type == AccordanceTypes.Partial)
					Merge(matches[0], matches[1]);
			}
			else
			{
				// A non-recurring group may occur once, so every later match is folded into the
				// first.
				for (int j = 1; j < matches.Count; j++)
					Merge(matches[0], matches[j]);
			}

			System.Diagnostics.Debug.Assert(matches.Count > 0);
			System.Diagnostics.Debug.Assert(matches.All(m => MatchTestUtility.Verify(m)));
			// The first match is read before the shared list is cleared, because the extractor
			// works on that match.
			RemoveIllegalCaptures(matches);
			Match first = matches[0];
			matches.Clear();
			return blockExtractor.Extract(captures, first);
		}

		/// <summary>
		/// Moves captures from second into first; each removal from second decrements i so the loop
		/// revisits the index that now holds the next capture.
		/// </summary>
		private void Merge(Match first, Match second)
		{
			System.Diagnostics.Debug.Assert(first != null && second != null);
			System.Diagnostics.Debug.Assert(first.Model == second.Model);

			ICaptureAllocator captureAllocator = GetAllocator(first.Model);
			// Holds the position of the last placement, with -1 meaning none yet, so an inclusion
			// lands just after the capture placed before it.
			int firstCaptureIndex = -1;
			for (int i = 0; i < second.Captures.Count; i++)
			{
				Capture secondCapture = second.Captures[i];
				if (secondCapture.Success)
				{
					if (secondCapture.Entity.IsInclusion)
					{
						captureAllocator.Insert(first, ref secondCapture, ref firstCaptureIndex);
						second.Captures.RemoveAt(i--);
						continue;
					}

					// Search for the index of capture in the first match with the same model group item as the capture in the second of.
					Match container;
					// Searches backward from the end of first; the index returned belongs to
					// container, which may be a match nested in first.
					int index = FindCaptureIndex(first, first.Captures.Count - 1, secondCapture.Entity.Model, out container);
					if (index < 0)
					{
						// When first has no counterpart, the allocator may append the capture; the
						// sequence allocator always refuses, so such a capture stays in second.
						if (captureAllocator.Add(first, ref secondCapture))
							second.Captures.RemoveAt(i--);
					}
					else
					{
						firstCaptureIndex = index;

						if (object.ReferenceEquals(first, container))
							AllocateCapture(first, second, captureAllocator, ref firstCaptureIndex, ref i, ref secondCapture);
						else
						{
							// If i is unchanged after allocation, the capture was neither removed
							// nor consumed, so the search retries at earlier positions while the
							// capture is still successful.
							int lastAllocateIndex = i;
							AllocateCapture(container, second, captureAllocator, ref firstCaptureIndex, ref i, ref secondCapture);
							while (lastAllocateIndex == i && second.Captures[i].Success)
							{
								--firstCaptureIndex;
								index = FindCaptureIndex(first, firstCaptureIndex, secondCapture.Entity.Model, out container);
								if (index < 0)
								{
									if (captureAllocator.Add(first, ref secondCapture))
										second.Captures.RemoveAt(i--);
									break;
								}
								firstCaptureIndex = index;
								lastAllocateIndex = i;
								AllocateCapture(container, second, captureAllocator, ref firstCaptureIndex, ref i, ref secondCapture);
							}
						}
					}
				}
				else if (secondCapture.Entity.IsIllegalElement && !HasSuccessCaptureBefore(second, i))
				{
					// An unsuccessful illegal element with no successful capture before it goes to
					// the allocator's default position, which -1 requests.
					int index = -1;
					captureAllocator.Insert(first, ref secondCapture, ref index);
					second.Captures.RemoveAt(i--);
				}

				System.Diagnostics.Debug.Assert(MatchTestUtility.Verify(first));
				System.Diagnostics.Debug.Assert(MatchTestUtility.Verify(second));
			}
		}

		/// <summary>
		/// Searches for the index of capture in the match with the specified model groups node.
		/// </summary>
		/// <param name="match">The match in which the search is performed.</param>
		/// <param name="startCaptureIndex">The index of capture from which the backward search starts.</param>
		/// <param name="model">The model groups node to search for.</param>
		/// <param name="container">The match that contains the item for the resulting index.</param>
		/// <returns>The index of capture in the match with the specified model groups node.</returns>
		private int FindCaptureIndex(Match match, int startCaptureIndex, IModelGroupsNode model, out Match container)
		{
			container = null;
			for (int i = startCaptureIndex; i >= 0; i--)
			{
				Capture capture = match.Captures[i];
				IModelGroupsNode itemModel = capture.Entity.Model;

				if (itemModel != null)
				{
					if (EqualModelGroupItems(model, itemModel))
					{
						container = match;
						return i;
					}

					if (capture.Entity.IsModelMatch)
					{
						Match innerMatch = capture.Entity.Match;
						// The recursive call resets container, so a failed inner search does not
						// leave a stale container.
						int index = FindCaptureIndex(innerMatch, innerMatch.Captures.Count - 1, model, out container);
						if (index >= 0) return index;
					}
				}
			}
			return -1;
		}

        private static bool EqualModelGroupItems(IModelGroupsNode first, IModelGroupsNode second)
        {
            // Group and inclusion nodes compare by reference, and element nodes compare by name,
            // so two element nodes with the same name count as the same item.
            if (second.IsModelGroups() || ReferenceEquals(second, InclusionNode.Instance))
                return ReferenceEquals(second, first);
            return second.Name == first.Name;
        }

		private void AllocateCapture(Match first, Match second, ICaptureAllocator allocator, ref int firstCaptureIndex, ref int secondCaptureIndex, ref Capture secondCapture)
		{
			// A successful counterpart is merged into or repeated, and an unsuccessful one is
			// replaced by the incoming capture.
			Capture firstCapture = first.Captures[firstCaptureIndex];
			if (firstCapture.Success)
			{
				if (firstCapture.Entity.IsModelMatch)
				{
					CaptureEntity entity = secondCapture.Entity;
					System.Diagnostics.Debug.Assert(entity.IsModelMatch, "The second capture does not contain model match object.");

					if (entity.Model.CanRecur())
					{
						// A nested group is merged only when at least one side is partial; two
						// full repetitions are kept side by side.
						if ((entity.Match.Type == AccordanceTypes.Partial) || (firstCapture.Entity.Match.Type == AccordanceTypes.Partial))
						{
							Merge(firstCapture.Entity.Match, entity.Match);
							// Leftovers that earlier sibling repetitions in first cannot absorb
							// are inserted as a new repetition after the counterpart.
							if (entity.Match.Captures.Any(c => c.Success) && !Merge(entity.Match, first.Captures, firstCaptureIndex))
							{
								allocator.Insert(first, ref secondCapture, ref firstCaptureIndex);
								second.Captures.RemoveAt(secondCaptureIndex--);
							}
							else
							{
								// What remains in second is kept as an unsuccessful capture of the
								// same inner match.
								if (entity.Match.Captures.Count > 0)
									second.Captures[secondCaptureIndex] = new Capture(entity.Match, false);
								else
									second.Captures.RemoveAt(secondCaptureIndex--);
							}
						}
						else
						{
							allocator.Insert(first, ref secondCapture, ref firstCaptureIndex);
							second.Captures.RemoveAt(secondCaptureIndex--);
						}
					}
					else
					{
						// A non-recurring nested group can only be merged, and second drops the
						// capture once nothing successful is left in it.
						Merge(firstCapture.Entity.Match, entity.Match);
						if (entity.Match.Captures.Count == 0 || !entity.Match.Captures.Any(c => c.Success))
							second.Captures.RemoveAt(secondCaptureIndex--);
					}
				}
				else if (firstCapture.Entity.Model.CanRecur())
				{
					// The counterpart element may repeat, so the capture is inserted after it and
					// an empty capture of the same model is left in second.
					allocator.Insert(first, ref secondCapture, ref firstCaptureIndex);
					second.Captures[secondCaptureIndex] = new Capture(secondCapture.Entity.Model);

					// Following captures of the same model, inclusions and illegal elements are
					// pulled along in order and stop at the first other capture.
					for (int i = secondCaptureIndex + 1; i < second.Captures.Count; i++)
					{
						secondCapture = second.Captures[i];
						if ((firstCapture.Entity.Model == secondCapture.Entity.Model) ||
							secondCapture.Entity.IsInclusion ||
							secondCapture.Entity.IsIllegalElement)
						{
							allocator.Insert(first, ref secondCapture, ref firstCaptureIndex);
							second.Captures.RemoveAt(i--);
						}
						else break;
					}
				}
			}
			else
			{
				// An unsuccessful counterpart slot is filled directly, and second keeps an empty
				// placeholder of the same model.
				allocator.Replace(first, ref secondCapture, firstCaptureIndex);
				second.Captures[secondCaptureIndex] = new Capture(secondCapture.Entity.Model);
			}
		}

		/// <summary>
		/// Tries to fold match into earlier captures of the same model and returns true once match
		/// holds no successful capture.
		/// </summary>
		private bool Merge(Match match, CaptureCollection captures, int startIndex)
		{
			System.Diagnostics.Debug.Assert(startIndex < captures.Count && startIndex >= 0);

			for (int i = startIndex - 1; i >= 0; i--)
			{
				CaptureEntity entity = captures[i].Entity;
				if (entity.Model == match.Model)
				{
					Merge(entity.Match, match);
					if (match.Captures.Count == 0 || !match.Captures.Any(c => c.Success)) return true;
				}
				else
				{
					// Inclusions and illegal elements are skipped, and any other capture ends the
					// search without absorbing.
					if (entity.IsIllegalElement || entity.IsInclusion) continue;
					else return false;
				}
			}
			return false;
		}

		private ICaptureAllocator GetAllocator(DModelGroups model)
		{
			ICaptureAllocator allocator = null;
			switch (model.OrderType)
			{
				case DGroupOrderType.OnlyOne: allocator = onlyOneCaptureAllocator; break;
				case DGroupOrderType.Sequence: allocator = sequenceCaptureAllocator; break;
				case DGroupOrderType.AnyOrder: allocator = anyOrderCaptureAllocator; break;
				default: throw new InvalidOperationException("Unknown the order type of the DModelGroups object.");
			}
			return allocator;
		}

		private bool HasSuccessCaptureBefore(Match match, int index)
		{
			for (int i = 0; i < index; i++)
				if (match.Captures[i].Success) return true;
			return false;
		}

		private IList<Match> GetMatchCollection(IList<Capture> captures)
		{
			matches.Clear();
			for (int i = 0; i < captures.Count; i++)
			{
				CaptureEntity entity = captures[i].Entity;
				if (entity.IsModelMatch)
				{
					if (entity.Match.Type != AccordanceTypes.Inconsistent)
						matches.Add(entity.Match);
				}
				else if (entity.IsIllegalElement)
				{
					// An illegal element joins the captures of the last collected match.
					if (matches.Count != 0)
						matches[matches.Count - 1].Captures.Add(captures[i]);
				}
				else throw new InvalidOperationException();
			}
			return matches;
		}

		private static Match GetFirstMatch(IList<Capture> captures)
		{
			for (int i = 0; i < captures.Count; i++)
			{
				CaptureEntity entity = captures[i].Entity;
				if (entity.IsModelMatch) return entity.Match;
			}

			throw new InvalidOperationException();
		}

		private static void RemoveIllegalCaptures(IList<Match> matches)
		{
			System.Diagnostics.Debug.Assert(matches.Count > 0);
			for (int i = 0; i < matches.Count; i++)
			{
				if (matches[i].Captures.Count > 0)
				{
					RemoveIllegalCaptures(matches[i]);
				}
			}
		}

		private static void RemoveIllegalCaptures(Match match)
		{
			System.Diagnostics.Debug.Assert(match != null);
			System.Diagnostics.Debug.Assert(match.Captures.Count > 0);
			int index = match.Captures.Count - 1;
			// Search for the last success capture.
			while (true)
			{
				int i = index;
				while (i >= 0 && match.Captures[i].Entity.IsInclusion)
					i--;

				if (i >= 0 && match.Captures[i].Entity.IsIllegalElement)
				{
					for (index = i - 1; index >= 0; index--)
						if (!match.Captures[index].Entity.IsIllegalElement) break;
				}
				else break;
			}

			index++;
			if (index < match.Captures.Count)
			{
				if (match.Captures[index].Entity.IsIllegalElement)
				{
					while (match.Captures.Count > index)
						match.Captures.RemoveAt(index);
				}
			}
		}
		
		/// <summary>
		/// One allocator per order type, reused for every merge.
		/// </summary>
		private AnyOrderCaptureAllocator anyOrderCaptureAllocator = new AnyOrderCaptureAllocator();
		private OnlyOneCaptureAllocator onlyOneCaptureAllocator = new OnlyOneCaptureAllocator();
		private SequenceCaptureAllocator sequenceCaptureAllocator = new SequenceCaptureAllocator();
		/// <summary>
		/// Rebuilt by GetMatchCollection on each Merge call.
		/// </summary>
		private IList<Match> matches = new List<Match>();
		private InconsistentBlockExtractor blockExtractor = new InconsistentBlockExtractor();
	}
}

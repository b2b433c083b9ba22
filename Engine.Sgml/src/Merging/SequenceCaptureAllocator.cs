/*
 * Places captures into a match whose group requires sequence order, keeping positions in the
 * document consistent. Insert puts a capture right after a chosen capture, or after the last
 * successful or illegal capture when given -1, moves the capture's entity to follow that capture's
 * end, and returns the new position through index. Replace overwrites a slot and maps the entity
 * to just after the nearest earlier successful or illegal capture. Add never appends.
 */
using System.Diagnostics;
using System.Linq;

using Engine.Dtd.Schema;
using Engine.Sgml.Matching;


namespace Engine.Sgml.Merging
{
    internal sealed class SequenceCaptureAllocator : ICaptureAllocator
    {
        public void Insert(Match match, ref Capture capture, ref int index)
        {
            if (index < 0)
            {
                // Scans back for the last capture that is successful or an illegal element;
                // unsuccessful placeholders behind it are passed over.
                index = match.Captures.Count;
                while (--index >= 0)
                {
                    Capture tempCapture = match.Captures[index];
                    if (!tempCapture.Success && !tempCapture.Entity.IsIllegalElement)
                        continue;
                    break;
                }

                if (index < 0)
                {
                    // With no such capture, the entity moves to the start of the match.
                    capture.Entity.Move(match, match.Ancestor, match.StartIndex);
                }
                else
                {
                    capture.Entity.Move(match, match.Ancestor, match.Captures[index].EndIndex + 1);
                }
            }
            else
            {
                if (index >= match.Captures.Count)
                    throw new System.ArgumentOutOfRangeException("index");

                // Inclusions and illegal elements that follow the target stay attached to it, so
                // the insertion goes after them.
                while ((index + 1) < match.Captures.Count)
                {
                    Capture tempCapture = match.Captures[index + 1];
                    if (tempCapture.Entity.IsInclusion || tempCapture.Entity.IsIllegalElement)
                        index++;
                    else
                        break;
                }

                Debug.Assert(match.Captures[index].Entity.IsIllegalElement || match.Captures[index].Success);
                capture.Entity.Move(match, match.Ancestor, match.Captures[index].EndIndex + 1);
            }

            // index is advanced to the inserted position, so repeated inserts keep the captures in
            // order.
            match.Captures.Insert(++index, capture);
            Debug.Assert(MatchTestUtility.Verify(match));
        }

        public void Replace(Match match, ref Capture capture, int index)
        {
            if (index < 0 || index >= match.Captures.Count)
                throw new System.ArgumentOutOfRangeException("index");

            int mapIndex = index;
            while (--mapIndex >= 0)
            {
                Capture tempCapture = match.Captures[mapIndex];
                if (tempCapture.Success || tempCapture.Entity.IsIllegalElement)
                {
                    // mapIndex is reused to hold the document position just after that capture's
                    // end.
                    mapIndex = tempCapture.EndIndex + 1;
                    break;
                }
            }
            // The loop ran out without finding an anchor, so the entity goes to the start of the
            // match.
            if (mapIndex < 0) mapIndex = match.StartIndex;
            capture.Entity.Move(match, match.Ancestor, mapIndex);
            match.Captures[index] = capture;
            Debug.Assert(MatchTestUtility.Verify(match));
        }

        public bool Add(Match match, ref Capture capture)
        {
            // Without a counterpart slot a sequence cannot take the capture, so false tells the
            // caller to keep it.
            return false;
        }
    }
}

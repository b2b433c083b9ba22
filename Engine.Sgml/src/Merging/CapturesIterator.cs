/*
 * Reset must be called before MoveNext; it clears the stack and seeds it with the top match at
 * index 0. The stack stands in for recursion, holding one entry per open match. Each MoveNext
 * resumes the innermost unfinished match and either descends into a nested match or yields a plain
 * capture. Current is the default value after Reset and after iteration ends.
 */
using System.Collections.Generic;
using Engine.Sgml.Matching;

namespace Engine.Sgml.Merging
{
    /// <summary>
    /// Walks the captures of a match depth first: a nested match is not returned itself, its
    /// captures are returned in its place.
    /// </summary>
    internal sealed class CapturesIterator
    {
        /// <summary>
        /// Each entry pairs a match with the index of its next capture to visit; the top entry is
        /// the innermost match.
        /// </summary>
        private Stack<KeyValuePair<Match, int>> stack = new Stack<KeyValuePair<Match, int>>();
        private Capture current;

        public void Reset(Match match)
        {
            Guard.ArgumentNotNull(match, "match");

            stack.Clear();
            stack.Push(new KeyValuePair<Match, int>(match, 0));
            current = default(Capture);
        }

        public bool MoveNext()
        {
            while (stack.Count > 0)
            {
                KeyValuePair<Match, int> top = stack.Pop();
                Match match = top.Key;
                int index = top.Value;

                // An exhausted match is dropped, so the loop resumes its parent at the parent's
                // saved index.
                if (index >= match.Captures.Count)
                    continue;

                // The advanced index is pushed back before any descent, so after a nested match's
                // captures the parent continues with its next capture. For example, captures [x,
                // M(y, z), w] yield x, y, z, w.
                stack.Push(new KeyValuePair<Match, int>(match, index + 1));

                Capture capture = match.Captures[index];
                if (capture.Entity.IsModelMatch)
                {
                    // The nested match sits above its parent on the stack, so all of its captures
                    // come before the parent's remaining ones.
                    stack.Push(new KeyValuePair<Match, int>(capture.Entity.Match, 0));
                    continue;
                }

                current = capture;
                return true;
            }

            current = default(Capture);
            return false;
        }

        public Capture Current
        {
            get { return current; }
        }
    }
}

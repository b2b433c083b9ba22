using Engine.Sgml.Matching;

namespace Engine.Sgml.Merging
{
    /// <summary>
    /// Places the captures of a choice group. Positions are found as in a sequence, but a capture
    /// with no counterpart is never added, since a choice holds one alternative only.
    /// </summary>
    internal class OnlyOneCaptureAllocator : ICaptureAllocator
    {
        protected SequenceCaptureAllocator placement = new SequenceCaptureAllocator();

        public void Insert(Match match, ref Capture capture, ref int index)
        {
            placement.Insert(match, ref capture, ref index);
        }

        public void Replace(Match match, ref Capture capture, int index)
        {
            placement.Replace(match, ref capture, index);
        }

        public virtual bool Add(Match match, ref Capture capture)
        {
            // A second alternative does not fit a choice, so the caller leaves it where it was.
            return false;
        }
    }
}

using Engine.Sgml.Matching;

namespace Engine.Sgml.Merging
{
    /// <summary>
    /// Places the captures of a group whose items may come in any order. Positions are found as in
    /// a sequence, and a capture with no counterpart is added after the last capture.
    /// </summary>
    internal sealed class AnyOrderCaptureAllocator : ICaptureAllocator
    {
        private SequenceCaptureAllocator placement = new SequenceCaptureAllocator();

        public void Insert(Match match, ref Capture capture, ref int index)
        {
            placement.Insert(match, ref capture, ref index);
        }

        public void Replace(Match match, ref Capture capture, int index)
        {
            placement.Replace(match, ref capture, index);
        }

        public bool Add(Match match, ref Capture capture)
        {
            // Any place fits, so the capture goes in after the last successful or illegal capture.
            int index = -1;
            placement.Insert(match, ref capture, ref index);
            return true;
        }
    }
}

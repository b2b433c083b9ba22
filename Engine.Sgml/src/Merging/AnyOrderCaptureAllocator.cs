using Engine.Sgml.Matching;

namespace Engine.Sgml.Merging
{
    /// <summary>
    /// Places the captures of a group whose items may come in any order. Positions are found as in
    /// a sequence, and a capture with no counterpart is added after the last capture.
    /// </summary>
    internal sealed class AnyOrderCaptureAllocator : OnlyOneCaptureAllocator
    {
        public override bool Add(Match match, ref Capture capture)
        {
            // Any place fits, so the capture goes in after the last successful or illegal capture.
            int index = -1;
            placement.Insert(match, ref capture, ref index);
            return true;
        }
    }
}

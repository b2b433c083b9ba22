using Engine.Dtd.Schema;

namespace Engine.Sgml.Matching
{
    /// <summary>
    /// Completes a match once its matcher has finished with it.
    /// </summary>
    internal static class MatchFinalizer
    {
        /// <summary>
        /// A group of any order gets a failed capture for each item it did not capture, so that a
        /// later merge finds the place of that item.
        /// </summary>
        public static void Finalize(Match match)
        {
            Guard.ArgumentNotNull(match, "match");

            if (match.Model.OrderType == DGroupOrderType.AnyOrder)
            {
                for (int i = 0; i < match.Model.Count; i++)
                {
                    if (!match.Captures.Contains(match.Model[i]))
                        match.Captures.Add(match.Model[i]);
                }
            }
        }
    }
}

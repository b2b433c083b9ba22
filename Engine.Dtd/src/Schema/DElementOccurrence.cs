using System;

namespace Engine.Dtd.Schema
{
    /// <summary>
    /// Specifies how many times an element or a model group may occur.
    /// </summary>
    [Flags]
    public enum DElementOccurrence
    {
        /// <summary>
        /// The item must occur exactly once.
        /// </summary>
        OnlyOnce = 0,
        /// <summary>
        /// The item may be omitted.
        /// </summary>
        Optional = 1,
        /// <summary>
        /// The item may occur more than once.
        /// </summary>
        Repetition = 2,
        /// <summary>
        /// The item may be omitted or occur once ('?').
        /// </summary>
        ZeroOrOne = Optional,
        /// <summary>
        /// The item must occur at least once ('+').
        /// </summary>
        OneOrMore = Repetition,
        /// <summary>
        /// The item may be omitted or occur any number of times ('*').
        /// </summary>
        ZeroOrMore = Optional | Repetition
    }
}

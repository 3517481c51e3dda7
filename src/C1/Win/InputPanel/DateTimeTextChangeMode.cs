/*
 * Names three change kinds; Unknown, first, is the zero default.
 */
#pragma warning disable 1591

namespace C1.Win.InputPanel
{
    enum DateTimeTextChangeMode
    {
        Unknown,
        ValueUpdated,
        TextUpdated
    }
}

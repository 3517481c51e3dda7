using C1.Win;
using GrapeCity.Common;
using System.ComponentModel;

#pragma warning disable 1591

/// <summary>
/// Contains names used by InputPanel components.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
[Browsable(false)]
static class InputPanelInfo
{
    /// <summary>
    /// The name of the product.
    /// </summary>
    public const string ProductName = "C1.Win.InputPanel";

    /// <summary>
    /// The localized name of the (preferred) product.
    /// </summary>
    public const string ProductTitle = "InputPanel for .NET";
}

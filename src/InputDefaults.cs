/*
 * Holds shared pixel sizes, spacings, millisecond delays, numeric limits and localized message
 * texts, so input elements read named values instead of repeating literals. In the code shown,
 * InputTrackBarElement reads LongDelay and ShortInterval as the starting Delay and Interval of
 * both its repeat buttons.
 */
using System;
using System.Windows.Forms;
using C1.Win.InputPanel.Localization;

/// <summary>
/// Constant values shared by input elements. LongDelay and ShortInterval, in milliseconds, set the
/// default first-repeat delay and the repeat rate of the track bar and time spin buttons.
/// </summary>
internal static class InputDefaults
{
    /// <summary>
    /// Several of these constants share a number under different names, so change the one a caller
    /// actually reads rather than another with an equal value.
    /// </summary>
    internal const int SmallSpacing = 8;
    internal const int MediumSpacing = 16;
    internal const int NarrowWidth = 40;
    internal const int StandardLength = 100;
    internal const int CompactHeight = 30;
    internal const int MaximumLimit = 9998;
    internal const int ThinBorder = 2;
    internal const int ThickBorder = 2;
    internal const int SmallPadding = 8;
    internal const int NoOffset = 0;
    internal const int DpiDefault = 72;
    internal const int IconSize = 24;
    internal const int ListItemHeight = 25;
    internal const int ItemWidth = 100;
    internal const int HalfWidth = 50;
    internal const int LongDelay = 500;
    internal const int ShortInterval = 150;
    internal const int WideLength = 100;
    internal const int TextHeight = 29;
    internal const int PanelLength = 100;
    internal const int SmallMargin = 15;
    internal const int ArrowSize = 21;
    internal const int ControlLength = 100;
    internal const int MinimumOffset = 0;
    internal const int TickLength = 10;
    internal const int ZeroOrigin = 0;
    internal const int ScrollbarWidth = 106;
    internal const int UnitStep = 1;
    internal const int SevenPixels = 7;
    internal const int LongTimeout = 300;
    internal const int ButtonSize = 80;
    internal const int HalfSecondDelay = 500;
    internal const int QuarterSecondDelay = 150;
    internal const int ShortDelay = 250;
    internal const int DefaultLength = 100;
    internal const int HalfSecondTimeout = 500;
    internal const int LongTimeoutLimit = 5000;
    internal const int PopupWidth = 120;
    internal const int TenPixels = 10;
    internal const int NoMargin = 0;
    internal const int HalfSecondHold = 500;
    internal const int QuarterSecondHold = 150;
    internal const int OneStep = 1;
    internal const int FiveStep = 5;
    internal const int NoIndent = 0;
    internal const int SmallIconSize = 22;
    internal const int FourteenPixels = 14;
    internal const int TwentyPixels = 20;
    internal const long LargeLimit = 2000000L;
    internal const long XLargeLimit = 3200000L;
    internal const long MediumLimit = 1500000L;
    /// <summary>
    /// A Padding built from a single int puts 2 on all four sides; as a static readonly field it is
    /// created once, when the class is first used.
    /// </summary>
    internal static readonly Padding DefaultPadding = new Padding(2);
    /// <summary>
    /// These texts are copied from Strings once, at type initialization, so later changes to what
    /// Strings returns are not seen through these fields.
    /// </summary>
    internal static readonly string ValueOutOfScopeMessage = Strings.ValueOutOfScope;
    internal static readonly string IncorrectPositionMessage = Strings.IncorrectPositionNumber;
    internal static readonly string ValueOutOfBoundsMessage = Strings.ValueOutOfBounds;
    internal static readonly string DefaultItemText = Strings.DefaultItem;
    /// <summary>
    /// decimal.MinValue and decimal.MaxValue, about minus and plus 7.9e28, cannot be held exactly
    /// in double or float, so these fields hold the nearest representable values rather than exact
    /// copies.
    /// </summary>
    internal static readonly double MinDecimalAsDouble = Convert.ToDouble(decimal.MinValue);
    internal static readonly double MaxDecimalAsDouble = Convert.ToDouble(decimal.MaxValue);
    internal static readonly float MinDecimalAsSingle = Convert.ToSingle(decimal.MinValue);
    internal static readonly float MaxDecimalAsSingle = Convert.ToSingle(decimal.MaxValue);
    /// <summary>
    /// Typed as decimal so they combine with decimal values without conversion.
    /// </summary>
    internal const decimal DecimalOne = 1m;
    internal const decimal DecimalHundred = 100m;
    internal const decimal DecimalZero = 0m;
}

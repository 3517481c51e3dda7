/*
 * Declares internal enums for alignment, borders, gradients, images and chart, gantt, grid, map
 * and ribbon settings, plus a one-method interface for theme change notification. Most take
 * implicit values counting from 0 in declaration order; Chart_ColorGeneration and PaletteType set
 * explicit values instead. Several enums repeat another's names in the same order and so agree
 * value for value, while others share names at different positions, so an integer cast between two
 * types maps names only where the order matches. Enums declared with byte store each value in one
 * byte.
 */
#pragma warning disable 1591

namespace C1.Win.Themes.Shared
{
    internal enum AlignHorzEnum
    {
        General,
        Near,
        Center,
        Far,
        Justify
    }

    internal enum AlignVertEnum
    {
        Top,
        Center,
        Bottom
    }

    /// <summary>
    /// Byte-backed, with the same five names and order as ContentAlignment and
    /// InputContentAlignment, 0 to 4; NotSet at 0 is the default.
    /// </summary>
    internal enum Alignment : byte
    {
        NotSet,
        Near,
        Far,
        Center,
        Spread
    }

    internal enum BackgroundGradient
    {
        None,
        Automatic,
        Silver,
        Blue,
        Gold,
        Olive,
        Vista
    }

    internal enum BackgroundPictureDrawModeEnum
    {
        Center,
        Stretch,
        Tile,
        Fill
    }

    internal enum BorderType
    {
        None,
        Flat,
        Raised,
        Inset,
        Groove,
        Fillet,
        RaisedBevel,
        InsetBevel
    }

    /// <summary>
    /// Same order as Gantt_ProgressLineStyle, None 0 to DashDotDot 5; C1MapDashStyle lacks None, so
    /// Solid is 1 here but 0 there.
    /// </summary>
    internal enum C1GaugeBorderStyle
    {
        None,
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot
    }

    internal enum C1MapDashStyle
    {
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot
    }

    /// <summary>
    /// The eleven names and order match Chart_GradientStyleEnum, None 0 through FromCenter 10.
    /// </summary>
    internal enum C1MapGradientStyle
    {
        None,
        Horizontal,
        HorizontalCenter,
        Vertical,
        VerticalCenter,
        Diagonal,
        DiagonalCenter,
        DiagonalBack,
        DiagonalBackCenter,
        Radial,
        FromCenter
    }

    internal enum Chart_AlignImageEnum
    {
        Hide,
        Left,
        Right,
        Top,
        Bottom,
        Center,
        Scale,
        Stretch,
        Tile
    }

    internal enum Chart_BorderStyleEnum
    {
        NotSet,
        None,
        Empty,
        Solid,
        Raised,
        Inset,
        RaisedBevel,
        InsetBevel,
        Groove,
        Fillet,
        Double,
        Dashed,
        Opaque
    }

    /// <summary>
    /// Values are explicit: the two custom modes are negative, Standard is 0 and so the default,
    /// and named palettes run 1 to 21; a member added without a value takes the previous plus 1,
    /// e.g. 22 after Verve.
    /// </summary>
    internal enum Chart_ColorGeneration
    {
        CopyCurrentToCustom = -2,
        Custom = -1,
        Standard = 0,
        Office = 1,
        GrayScale = 2,
        Apex = 3,
        Aspect = 4,
        Civic = 5,
        Concourse = 6,
        Equity = 7,
        Flow = 8,
        Foundry = 9,
        Median = 10,
        Metro = 11,
        Module = 12,
        Opulent = 13,
        Oriel = 14,
        Origin = 15,
        Paper = 16,
        Solstice = 17,
        Technic = 18,
        Trek = 19,
        Urban = 20,
        Verve = 21
    }

    internal enum Chart_GradientStyleEnum
    {
        None,
        Horizontal,
        HorizontalCenter,
        Vertical,
        VerticalCenter,
        Diagonal,
        DiagonalCenter,
        DiagonalBack,
        DiagonalBackCenter,
        Radial,
        FromCenter
    }

    /// <summary>
    /// The value times 90 gives the named angle: Rotate180 is 2.
    /// </summary>
    internal enum Chart_RotationEnum
    {
        Rotate0,
        Rotate90,
        Rotate180,
        Rotate270
    }

    /// <summary>
    /// System is 0 here but 1 in ThemeVisualStyle, and the Office2007 shades are ordered
    /// differently, so Office2007Black is 1 here and 3 there.
    /// </summary>
    internal enum CheckBoxStyleEnum
    {
        System,
        Office2007Black,
        Office2007Blue,
        Office2007Silver,
        Office2010Black,
        Office2010Blue,
        Office2010Silver,
        Office2013,
        Windows10
    }

    internal enum Dock_SizeMode
    {
        Normal,
        Fit,
        FillToEnd
    }

    internal enum FlexChartPalette
    {
        Standard,
        Cocoa,
        Coral,
        Dark,
        Highcontrast,
        Light,
        Midnight,
        Modern,
        Organic,
        Slate,
        Zen,
        Cyborg,
        Superhero,
        Flatly,
        Darkly,
        Cerulean,
        Custom
    }

    /// <summary>
    /// Byte-backed like the other Flex_ enums, Alignment, RadialMenuTooltipPosition and
    /// TextDirection; values still count from 0.
    /// </summary>
    internal enum Flex_BorderAlign : byte
    {
        Inside,
        Center,
        Outside
    }

    internal enum Flex_BorderDirEnum : byte
    {
        Both,
        Horizontal,
        Vertical,
        BothDifferent
    }

    internal enum Flex_BorderStyleEnum : byte
    {
        None,
        Flat,
        Double,
        Raised,
        Inset,
        Groove,
        Fillet,
        Dotted
    }

    /// <summary>
    /// None is last at 4, so the default value 0 is TextOnly, not None.
    /// </summary>
    internal enum Flex_DisplayEnum : byte
    {
        TextOnly,
        ImageOnly,
        Overlay,
        Stack,
        None
    }

    internal enum Flex_FocusRectEnum : byte
    {
        None,
        Light,
        Heavy,
        Solid,
        Raised,
        Inset,
        Background
    }

    internal enum Flex_IconsStyle : byte
    {
        Default,
        Office365
    }

    internal enum Flex_MarqueeBorderMode : byte
    {
        None,
        CellRange
    }

    internal enum Flex_TextDirectionEnum : byte
    {
        Normal,
        Up,
        Down
    }

    internal enum Flex_TextEffectEnum : byte
    {
        Flat,
        Raised,
        Inset
    }

    /// <summary>
    /// There is no [Flags] and values run 0 to 13, so Lines (1) | Symbols (2) gives 3, which is
    /// ButtonBar rather than a combination.
    /// </summary>
    internal enum Flex_TreeStyleFlags : byte
    {
        None,
        Lines,
        Symbols,
        ButtonBar,
        Leaf,
        Columns,
        Complete,
        Simple,
        CompleteLeaf,
        SimpleLeaf,
        SimpleColumns,
        SimpleLeafColumns,
        SymbolsAndColumns,
        SymbolsAndBar
    }

    internal enum ForegroundPicturePosition
    {
        Near,
        Far,
        LeftOfText,
        RightOfText,
        TopOfText,
        BottomOfText,
        PictureOnly,
        TextOnly
    }

    internal enum Gantt_BarShape
    {
        None,
        ThickBar,
        TopBar,
        MiddleBar,
        BottomBar,
        TopLine,
        MiddleLine,
        BottomLine,
        Frame,
        HalfFrame
    }

    /// <summary>
    /// Numbers in names are not values: Percent25 is 3, Percent50 is 4 and Percent70 is 5.
    /// </summary>
    internal enum Gantt_HatchPattern
    {
        Empty,
        SolidBrush,
        Gradient,
        Percent25,
        Percent50,
        Percent70,
        ForwardDiagonal,
        BackwardDiagonal,
        DiagonalCross,
        Vertical,
        Horizontal,
        NarrowVertical,
        NarrowHorizontal,
        Confetti,
        ZigZag
    }

    internal enum Gantt_ProgressLineStyle
    {
        None,
        Solid,
        Dash,
        Dot,
        DashDot,
        DashDotDot
    }

    internal enum Gantt_TaskProperty
    {
        None,
        Name,
        Mode,
        Calendar,
        Duration,
        DurationUnits,
        Start,
        Finish,
        PercentComplete,
        Deadline,
        ConstraintType,
        ConstraintDate,
        Predecessors,
        ResourceNames,
        Notes
    }

    internal enum GradientMode
    {
        None,
        Horizontal,
        Vertical,
        DiagonalDown,
        DiagonalUp,
        Radial
    }

    internal enum GroupTabStyle
    {
        FullWidth,
        Office2007,
        Office2016
    }

    /// <summary>
    /// The theme arrives typed as object, so the interface fixes no theme type; each implementer
    /// decides what it accepts.
    /// </summary>
    internal interface IC1ThemeControl
    {
        void ThemeChanged(object theme);
    }

    /// <summary>
    /// The first seven members match InputImageScaling, Clip 0 to TileStretchVertical 6; Hide is
    /// extra at 7.
    /// </summary>
    internal enum ImageScaling
    {
        Clip,
        Stretch,
        Scale,
        Tile,
        TileStretch,
        TileStretchHorizontal,
        TileStretchVertical,
        Hide
    }

    internal enum ImageSetEnum
    {
        Classic,
        Flat,
        XP,
        XP2,
        XP3,
        Adobe,
        OsX,
        Original
    }

    internal enum LineStyle
    {
        None,
        Single,
        Double,
        Raised,
        Inset
    }

    /// <summary>
    /// Values are explicit and skip 0, 1 and 4, so default(PaletteType) is 0 and matches no name.
    /// </summary>
    internal enum PaletteType
    {
        Office2007 = 2,
        Office2010 = 3,
        Office2016 = 5,
        Office2016Dark = 6
    }

    internal enum RadialMenuTooltipPosition : byte
    {
        None,
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>
    /// Colorful and Black come first, so DarkGray is 2 and White 3 here, against 0 and 2 in
    /// Ribbon_ThemeLightness.
    /// </summary>
    internal enum Ribbon365_ThemeLightness
    {
        Colorful,
        Black,
        DarkGray,
        White
    }

    internal enum Ribbon_ThemeColor
    {
        Azure,
        Blue,
        Green,
        Orange,
        Orchid,
        Red,
        Teal,
        Violet
    }

    internal enum Ribbon_ThemeLightness
    {
        DarkGray,
        LightGray,
        White
    }

    internal enum SelectionView
    {
        Default,
        LeftBorderLine
    }

    /// <summary>
    /// Byte-backed with the same three names and order as Flex_TextDirectionEnum.
    /// </summary>
    internal enum TextDirection : byte
    {
        Normal,
        Up,
        Down
    }

    internal enum ThemeVisualStyle
    {
        Custom,
        System,
        Office2007Blue,
        Office2007Black,
        Office2007Silver,
        Office2010Blue,
        Office2010Black,
        Office2010Silver,
        Windows7,
        WinXPBlue,
        WinXPSilver,
        WinXPOlive,
        Royale,
        Yahoo,
        Aero,
        Office2003Blue,
        Office2003Olive,
        Office2003Silver,
        OfficeXP,
        Classic,
        WindowsXP
    }

    internal enum ThumbType
    {
        Rectangle,
        Rounded
    }

    /// <summary>
    /// ColumnsHeaderOnly comes first, so the default 0 is ColumnsHeaderOnly while None is 1.
    /// </summary>
    internal enum TreeViewBorderStyleEnum
    {
        ColumnsHeaderOnly,
        None,
        ColumnsLineOnly,
        Full
    }

    /// <summary>
    /// Office2016 is 1 here but 2 in GroupTabStyle, which has FullWidth at 0.
    /// </summary>
    internal enum WeekTabStyle
    {
        Office2007,
        Office2016
    }
}

/*
 * Enumerates the named brush, color, constant, flag, font and glyph slots of a visual style, the
 * public theme choices, and internal slot lists for calendar, core, drop-down, element and menu
 * parts. Every member takes an implicit value counting up from 0 in declaration order, so
 * inserting or reordering a member renumbers all those after it and changes any integer already
 * stored or cast. The six Style enums each begin with None at 0, which is what an unset field of
 * those types holds. No enum here carries [Flags], so members are not bit masks.
 */
using System;

#pragma warning disable 1591

namespace C1.Win.InputPanel
{
    #region > Style Enum
    /// <summary>
    /// Specifies the brushes used by the visual style.
    /// </summary>
    public enum StyleBrush
    {
        /// <summary>
        /// None is 0 and ScrollBarTrack is 28, so the 29 brushes fill 0 to 28 with no gaps; an
        /// array indexed by this enum would need 29 slots.
        /// </summary>
        None,
        Panel,
        GroupHeader,
        Button,
        ButtonDisabled,
        ButtonHot,
        ButtonPressed,
        ButtonToggled,
        CheckBox,
        CheckBoxDisabled,
        CheckBoxChecked,
        ProgressBar,
        ProgressBarDisabled,
        MenuHeader,
        MenuHot,
        MenuPressed,
        MenuCheckBox,
        CalendarHeader,
        CalendarHotDay,
        CalendarPressedDay,
        CalendarToggledDay,
        ScrollBarThumb,
        ScrollBarThumbHot,
        ScrollBarThumbPressed,
        ScrollBarButton,
        ScrollBarButtonHot,
        ScrollBarButtonPressed,
        ScrollBarButtonDisabled,
        ScrollBarTrack
    }

    /// <summary>
    /// Specifies the colors used by the visual style.
    /// </summary>
    public enum StyleColor
    {
        /// <summary>
        /// The 80 colors run from None at 0 to ScrollBarArrowDisabled at 79; for example ButtonText
        /// is 8 and ButtonDisabledText is 9.
        /// </summary>
        None,
        DisabledText,
        Text,
        HeaderText,
        HeaderDisabledText,
        HeaderGlyphDisabled,
        HeaderGlyph,
        ItemSeparator,
        ButtonText,
        ButtonDisabledText,
        ButtonHotText,
        ButtonPressedText,
        ButtonToggledText,
        ButtonBorder,
        ButtonDisabledBorder,
        ButtonHotBorder,
        ButtonPressedBorder,
        ButtonBoxBorder,
        ButtonBoxHotBorder,
        BoxDisabledBackground,
        BoxBackground,
        BoxBorder,
        BoxDisabledBorder,
        BoxHotBorder,
        BoxDisabledText,
        BoxText,
        CheckMarkDisabled,
        CheckMarkHot,
        CheckMarkPressed,
        CheckMark,
        ProgressBarBorder,
        ProgressBarDisabledBorder,
        DropDownArrowDisabled,
        DropDownArrowHot,
        DropDownArrowPressed,
        DropDownArrow,
        TextBoxBorder,
        TrackBarGlyphHot,
        TrackBarGlyphDisabled,
        TrackBarGlyphPressed,
        TrackBarGlyph,
        TrackBarSlider,
        TrackBarSliderDisabled,
        TooltipBackground,
        TooltipBorder,
        TooltipText,
        CalendarArrowGlyph,
        CalendarArrowGlyphHot,
        CalendarArrowGlyphPressed,
        CalendarHeaderText,
        CalendarText,
        CalendarTextInactive,
        CalendarHotToggledBorder,
        DayTodayBorder,
        MenuResizeGripper,
        SubmenuArrow,
        DisabledSubmenuArrow,
        HotSubmenuArrow,
        PressedSubmenuArrow,
        StackScrollArrow,
        StackScrollHotArrow,
        DropDownBackground,
        DropDownBorder,
        MenuSeparator,
        MenuHeaderText,
        MenuText,
        MenuDisabledText,
        MenuHotText,
        MenuPressedText,
        MenuCheckBoxBorder,
        MenuCheckMark,
        ScrollBarThumbBorder,
        ScrollBarThumbHotBorder,
        ScrollBarThumbPressedBorder,
        ScrollBarButtonBorder,
        ScrollBarButtonHotBorder,
        ScrollBarButtonPressedBorder,
        ScrollBarButtonDisabledBorder,
        ScrollBarArrow,
        ScrollBarArrowDisabled
    }

    /// <summary>
    /// Specifies the constant values used by the visual style.
    /// </summary>
    public enum StyleConst
    {
        /// <summary>
        /// The 14 constants take 0 to 13, ending with TooltipGradient at 13, a member unrelated by
        /// type to the ToolTipGradient enum below.
        /// </summary>
        None,
        CheckBoxSize,
        RadioBoxSize,
        RadioMarkSize,
        NavigatorSeparatorWidth,
        ProgressBarPadding,
        TrackBarThumbWidth,
        TrackBarThumbHeight,
        TrackBarTickWidth,
        TrackBarTickHeight,
        GripPanelHeight,
        StackScrollButtonHeight,
        MenuSeparatorLeftPadding,
        TooltipGradient
    }

    /// <summary>
    /// Specifies the flags used by the visual style.
    /// </summary>
    public enum StyleFlag
    {
        /// <summary>
        /// Members count 0 to 9, so OR-ing does not combine them: TooltipBorder (1) | TooltipShadow
        /// (2) yields 3, which is TooltipRoundedCorners.
        /// </summary>
        None,
        TooltipBorder,
        TooltipShadow,
        TooltipRoundedCorners,
        TooltipUseFading,
        TextFontPadding,
        HeaderTextFontPadding,
        MenuHeaderFontPadding,
        ElementRoundedCorners,
        TextBoxUnderLine
    }

    /// <summary>
    /// Specifies the fonts used by the visual style.
    /// </summary>
    public enum StyleFont
    {
        /// <summary>
        /// HeaderText is 2 here but 3 in StyleColor, so equal names do not share values across
        /// enums.
        /// </summary>
        None,
        Text,
        HeaderText,
        MenuHeader,
        Tooltip
    }

    /// <summary>
    /// Specifies the glyphs used by the visual style.
    /// </summary>
    public enum StyleGlyph
    {
        /// <summary>
        /// After None the glyphs are in alphabetical order, 0 to 20 with SubmenuArrow last; a glyph
        /// inserted in order shifts every later value.
        /// </summary>
        None,
        ArrowDown,
        ArrowLeft,
        ArrowRight,
        ArrowUp,
        CalendarDropDown,
        CheckMark,
        CollapseGroup,
        ExpandGroup,
        IndeterminateMark,
        MenuCheckMark,
        MinusButton,
        NextMonthArrow,
        NextYearArrow,
        PlusButton,
        PopupResizeGripper,
        PrevMonthArrow,
        PrevYearArrow,
        SmallArrowDown,
        SmallArrowUp,
        SubmenuArrow
    }
    #endregion

    #region > Theme Enum
    /// <summary>
    /// Specifies the accent color of the theme.
    /// </summary>
    public enum ThemeColor
    {
        /// <summary>
        /// With no None member Azure is 0, so an unset ThemeColor reads as Azure; names and order
        /// match Ribbon_ThemeColor, so an integer cast maps each to its namesake.
        /// </summary>
        Azure,
        Blue,
        Green,
        Orange,
        Orchid,
        Red,
        Teal,
        Violet
    }

    /// <summary>
    /// Specifies the lightness of the theme.
    /// </summary>
    public enum ThemeLightness
    {
        /// <summary>
        /// DarkGray is 0 and the default; values match Ribbon_ThemeLightness name for name, but not
        /// Ribbon365_ThemeLightness, where DarkGray is 2.
        /// </summary>
        DarkGray,
        LightGray,
        White
    }

    /// <summary>
    /// Specifies the gradient of the ToolTip background.
    /// </summary>
    public enum ToolTipGradient
    {
        /// <summary>
        /// Same seven names in the same order as BackgroundGradient, so 0 to 6 correspond name for
        /// name.
        /// </summary>
        None,
        Automatic,
        Silver,
        Blue,
        Gold,
        Olive,
        Vista
    }
    #endregion

    #region > Internal Style Enum
    /// <summary>
    /// Each internal enum restarts at 0, so PaneGrid here and SpreadContents in XCoreStyles are
    /// both 0; a raw number means nothing without its type.
    /// </summary>
    internal enum XCalendarStyles
    {
        PaneGrid,
        Header,
        HeaderText,
        PrevButton,
        NextButton,
        PrevNextArrow,
        DayHeader,
        Day,
        DayToday,
        DayTrail,
        DayCell,
        DayCellFocused,
        BottomCell,
        TodayDemo,
        TodayDemoText
    }

    /// <summary>
    /// ImageElement is 4 here but 48 in XElementStyles, and HeaderText is 9 here but 2 in
    /// StyleFont.
    /// </summary>
    internal enum XCoreStyles
    {
        SpreadContents,
        MiddleAlignedContents,
        TopAlignedContents,
        ImageCell,
        ImageElement,
        ImageElementFlip,
        OuterText,
        NormalText,
        MenuText,
        HeaderText,
        MenuHeaderText,
        TextCell,
        BoxElement,
        BoxText,
        DropDownArrow
    }

    /// <summary>
    /// The horizontal block at 5 to 9 repeats the vertical block at 0 to 4, so each H member is its
    /// V counterpart plus 5, e.g. HScrollBarThumb 8 and VScrollBarThumb 3.
    /// </summary>
    internal enum XDropDownStyles
    {
        VScrollArrow,
        VScrollBar,
        VScrollBarButton,
        VScrollBarThumb,
        VScrollBarPage,
        HScrollArrow,
        HScrollBar,
        HScrollBarButton,
        HScrollBarThumb,
        HScrollBarPage,
        ComboGripPanel,
        ComboGripTopPanel,
        ComboGripHandle,
        Panel
    }

    /// <summary>
    /// Fifty members from InputPanel at 0 to NavigatorButton at 49; GroupHeaderOuter is 18 here but
    /// 15 in XMenuStyles, so shared names do not survive a cast.
    /// </summary>
    internal enum XElementStyles
    {
        InputPanel,
        InnerPanel,
        CheckRadio,
        CheckRadioLeft,
        CheckRadioRight,
        CheckRadioTop,
        CheckImage,
        RadioButtonImage,
        RadioInnerImage,
        ButtonInner,
        MenuDockPanel,
        MenuImageCell,
        MenuTextCell,
        MenuDropDownCell,
        SplitOuter,
        SplitButton,
        SplitDropDown,
        InputSeparator,
        GroupHeaderOuter,
        GroupHeaderInner,
        CollapsingCell,
        CollapsingGlyph,
        HeaderTextCell,
        OptionElement,
        OptionText,
        TrackBarHorizontal,
        TrackBarVertical,
        TrackBarDockHorizontal,
        TrackBarDockVertical,
        TrackBarButton,
        TrackBarSliderHorizontal,
        TrackBarSliderVertical,
        TrackBarThumb,
        ProgressBarOuter,
        ProgressBarInner,
        ProgressBarProgress,
        TextBoxElement,
        UpDownElement,
        UpDownTextBox,
        SpinPanel,
        SpinUpButton,
        SpinDownButton,
        SpinUpArrow,
        SpinDownArrow,
        ComboTextBox,
        ComboDropDown,
        DatePickerDropDown,
        InputImage,
        ImageElement,
        NavigatorButton
    }

    /// <summary>
    /// Eighteen members, 0 to 17; HeaderTextCell is 17 here and 22 in XElementStyles.
    /// </summary>
    internal enum XMenuStyles
    {
        MenuItem,
        MenuImageCell,
        MenuToggleImageCell,
        MenuLabelCell,
        MenuSplit,
        MenuSplitButton,
        MenuSplitDropDown,
        SubmenuArrowCell,
        SubmenuArrowElement,
        ScrollableStack,
        StackScrollButton,
        StackScrollArrowVPrev,
        StackScrollArrowVNext,
        ItemSeparator,
        GroupHeader,
        GroupHeaderOuter,
        GroupHeaderInner,
        HeaderTextCell
    }
    #endregion
}

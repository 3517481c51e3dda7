/*
 * Builds and holds the named Style objects that lay out and paint the parts of an input panel. It
 * keeps them in five arrays: core, element, drop-down, calendar and menu. Each array is sized from
 * the member count of its enum and indexed by a member's integer value, and the matching indexer
 * writes that member's name onto a style as it stores it. BuildStyles reads the panel's current
 * InputStyle (fonts, flags, colors, brushes, constants) and its font zoom, then fills the slots
 * one after another with fresh Style instances. Every Style receives this builder in its
 * constructor. Before BuildStyles runs, every getter returns null and CurrentStyle is null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.InputPanel
{
    
    /// <summary>
    /// Every Style created in BuildStyles is constructed with this builder, so it can reach the
    /// panel and the zoom helpers below through it.
    /// </summary>
    internal class InputPanelStyleBuilder
    {
        /// <summary>
        /// Supplies the font, the InputStyle and every zoom calculation. It is set once in the
        /// constructor and never reassigned in this class.
        /// </summary>
        private C1.Win.InputPanel.C1InputPanel panel;

        /// <summary>
        /// The InputStyle that the most recent BuildStyles call read. It stays null until that
        /// method first runs.
        /// </summary>
        private C1.Win.InputPanel.InputStyle currentStyle;

        /// <summary>
        /// Shared building blocks, such as the alignment containers and the text, image and box
        /// styles. The slot for each style is its XCoreStyles value.
        /// </summary>
        private Style[] coreStyles;

        /// <summary>
        /// Styles for the parts of each control: check and radio boxes, buttons, split buttons,
        /// track and progress bars, text and up-down boxes, combo boxes, date pickers and navigator
        /// buttons.
        /// </summary>
        private Style[] elementStyles;

        /// <summary>
        /// Scroll bars, combo grip panels and the drop-down panel.
        /// </summary>
        private Style[] dropDownStyles;

        /// <summary>
        /// Calendar grid, header, navigation buttons, day cells and the today line.
        /// </summary>
        private Style[] calendarStyles;

        /// <summary>
        /// Menu items, split items, submenu arrows, scrolling stacks, separators and group headers.
        /// </summary>
        private Style[] menuStyles;

        /// <summary>
        /// These name tables are computed once for the type and shared by every builder.
        /// Enum.GetNames orders names by value, so in an enum numbered 0..n-1 the name at index i
        /// belongs to value i. Each table's length also fixes the size of its style array.
        /// </summary>
        private static string[] coreStyleNames = Enum.GetNames(typeof(XCoreStyles));

        private static string[] elementStyleNames = Enum.GetNames(typeof(XElementStyles));

        private static string[] dropDownStyleNames = Enum.GetNames(typeof(XDropDownStyles));

        private static string[] calendarStyleNames = Enum.GetNames(typeof(XCalendarStyles));

        private static string[] menuStyleNames = Enum.GetNames(typeof(XMenuStyles));

        /// <summary>
        /// Allocates the five arrays with every slot null. Nothing is built here, so BuildStyles
        /// must run before any getter returns a style.
        /// </summary>
        internal InputPanelStyleBuilder(C1.Win.InputPanel.C1InputPanel panel)
        {
            this.panel = panel;
            coreStyles = new Style[coreStyleNames.Length];
            elementStyles = new Style[elementStyleNames.Length];
            dropDownStyles = new Style[dropDownStyleNames.Length];
            calendarStyles = new Style[calendarStyleNames.Length];
            menuStyles = new Style[menuStyleNames.Length];
        }

        /// <summary>
        /// Casts the enum member to int and uses it directly as the array index. This is only
        /// correct when the enum's values run 0..n-1. A value outside that range raises
        /// IndexOutOfRangeException. For example, a member with value 3 reads slot 3.
        /// </summary>
        internal Style this[C1.Win.InputPanel.XCoreStyles styleElement]
        {
            get
            {
                return coreStyles[(int)styleElement];
            }
            // Sets Name before storing the style, so a stored style always carries the name of the
            // slot it was assigned to. A null value throws at the Name assignment and leaves the
            // slot unchanged. If one Style is stored in two slots, it keeps the name of the last
            // one.
            set
            {
                int index = (int)styleElement;
                value.Name = coreStyleNames[index];
                coreStyles[index] = value;
            }
        }

        /// <summary>
        /// Works the same way as the core indexer, using the element array and its name table.
        /// </summary>
        internal Style this[C1.Win.InputPanel.XElementStyles styleElement]
        {
            get
            {
                return elementStyles[(int)styleElement];
            }
            set
            {
                int index = (int)styleElement;
                value.Name = elementStyleNames[index];
                elementStyles[index] = value;
            }
        }

        /// <summary>
        /// Works the same way, using the drop-down array and its name table.
        /// </summary>
        internal Style this[C1.Win.InputPanel.XDropDownStyles styleElement]
        {
            get
            {
                return dropDownStyles[(int)styleElement];
            }
            set
            {
                int index = (int)styleElement;
                value.Name = dropDownStyleNames[index];
                dropDownStyles[index] = value;
            }
        }

        /// <summary>
        /// Works the same way, using the calendar array and its name table.
        /// </summary>
        internal Style this[C1.Win.InputPanel.XCalendarStyles styleElement]
        {
            get
            {
                return calendarStyles[(int)styleElement];
            }
            set
            {
                int index = (int)styleElement;
                value.Name = calendarStyleNames[index];
                calendarStyles[index] = value;
            }
        }

        /// <summary>
        /// Works the same way, using the menu array and its name table.
        /// </summary>
        internal Style this[C1.Win.InputPanel.XMenuStyles styleElement]
        {
            get
            {
                return menuStyles[(int)styleElement];
            }
            set
            {
                int index = (int)styleElement;
                value.Name = menuStyleNames[index];
                menuStyles[index] = value;
            }
        }

        internal C1.Win.InputPanel.C1InputPanel Panel
        {
            get
            {
                return panel;
            }
        }

        internal C1.Win.InputPanel.InputStyle CurrentStyle
        {
            get
            {
                return currentStyle;
            }
        }

        /// <summary>
        /// Returns the same FontZoomFactor that BuildStyles passes to every GetFont call. Callers
        /// can use it to scale in step with the fonts.
        /// </summary>
        internal float Scale
        {
            get
            {
                return panel.FontZoomFactor;
            }
        }

        /// <summary>
        /// Forwards the value straight to panel.Zoom. The builder adds no rounding or clamping of
        /// its own.
        /// </summary>
        internal int ZoomValue(int value)
        {
            return panel.Zoom(value);
        }

        /// <summary>
        /// Forwards width then height. For example, ScaledSize(4, 2) for InnerPanel passes 4 as the
        /// width and 2 as the height.
        /// </summary>
        internal Size ScaledSize(int width, int height)
        {
            return panel.ZoomSize(width, height);
        }

        internal Size ScaleSize(Size size)
        {
            return panel.ZoomSize(size);
        }

        /// <summary>
        /// Passes one value to the one-argument ZoomThickness overload. BuildStyles uses it where
        /// all four sides get the same padding, such as UniformThickness(2).
        /// </summary>
        internal Thickness UniformThickness(int value)
        {
            return panel.ZoomThickness(value);
        }

        /// <summary>
        /// Forwards the pair in horizontal, vertical order. For example, SymmetricThickness(2, 4)
        /// for MenuDockPanel passes 2 as the horizontal value and 4 as the vertical value.
        /// </summary>
        internal Thickness SymmetricThickness(int horizontal, int vertical)
        {
            return panel.ZoomThickness(horizontal, vertical);
        }

        /// <summary>
        /// The arguments run left, top, right, bottom. In FullThickness(0, 0, 0, 1), used by
        /// several text styles, only the bottom side gets a value of 1.
        /// </summary>
        internal Thickness FullThickness(int left, int top, int right, int bottom)
        {
            return panel.ZoomThickness(left, top, right, bottom);
        }

        /// <summary>
        /// Unpacks a WinForms Padding in left, top, right, bottom order. For example, Padding(3, 4,
        /// 5, 6) becomes ZoomThickness(3, 4, 5, 6), so it is zoomed like the literal values.
        /// </summary>
        internal Thickness ThicknessFromPadding(Padding padding)
        {
            return panel.ZoomThickness(padding.Left, padding.Top, padding.Right, padding.Bottom);
        }

        /// <summary>
        /// Reads the style source first, records it, and works out the shared text font. It then
        /// creates one Style per slot. Some styles are passed to Freeze with DynamicStyle.Empty,
        /// some with a DynamicStyle that carries colors, brushes or borders, and some are not
        /// passed to Freeze in this method. Freeze is always called after the indexer assignment,
        /// so Name is already set when it runs. Calling the method again replaces these slots with
        /// new instances.
        /// </summary>
        internal void BuildStyles()
        {
            InputStyle inputStyle = panel.InputStyle;
            StyleColorSet colorSet = inputStyle.ColorSet;
            currentStyle = inputStyle;
            Font baseFont = panel.Font;
            // Computed once, and the same Font object is shared by OuterText and its clones,
            // BoxText, OptionText, TextBoxElement, UpDownTextBox, ComboTextBox and the calendar
            // text styles (HeaderText, DayHeader, Day, DayToday, DayTrail, TodayDemoText).
            Font textFont = inputStyle.FontSet[StyleFont.Text].GetFont(baseFont, panel.FontZoomFactor);
            // Paired with textFont on OuterText, OptionText and the calendar text styles. BoxText,
            // TextBoxElement, UpDownTextBox and ComboTextBox take textFont but do not set
            // FontPadding here.
            bool textFontPadding = inputStyle.FlagSet[StyleFlag.TextFontPadding];
            // Reused for each slot that needs one. Each DynamicStyle is created from the style it
            // is then passed to Freeze with, and its properties are set before that call.
            DynamicStyle dynamicStyle;
            // Reused throughout the method. Each slot gets a new instance, except NormalText and
            // MenuText, which come from Clone.
            Style style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Center;
            // SpreadContents, MiddleAlignedContents and TopAlignedContents all align horizontally
            // to Center. They differ only in vertical alignment: Center, Middle and Near.
            this[XCoreStyles.SpreadContents] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Middle;
            this[XCoreStyles.MiddleAlignedContents] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Near;
            this[XCoreStyles.TopAlignedContents] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Middle;
            this[XCoreStyles.ImageCell] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            this[XCoreStyles.ImageElement] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            // ImageElementFlip matches ImageElement except for ImageAllowFlip.
            style.ImageAllowFlip = true;
            this[XCoreStyles.ImageElementFlip] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.Font = textFont;
            style.FontPadding = textFontPadding;
            style.HorizontalAlignment = Alignment.Near;
            // With HotkeyPrefix.Show, an '&' marks the next character, which is drawn underlined.
            // NormalText and MenuText are cloned after this is set.
            style.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
            style.WordWrap = false;
            this[XCoreStyles.OuterText] = style;
            // The clone is taken after OuterText's settings are made and before the Padding below.
            // As a result NormalText gets the bottom padding of 1 and OuterText does not.
            style = style.Clone();
            style.Padding = FullThickness(0, 0, 0, 1);
            this[XCoreStyles.NormalText] = style;
            // MenuText is cloned from NormalText after its padding is set, so it starts from the
            // padded version. None of these three text styles is passed to Freeze in this method.
            style = style.Clone();
            this[XCoreStyles.MenuText] = style;
            style = new Style(this);
            // Uses its own HeaderText font entry and its own font padding flag instead of
            // textFont. With HotkeyPrefix.Hide, the '&' is consumed but no underline is drawn.
            style.Font = inputStyle.FontSet[StyleFont.HeaderText].GetFont(baseFont, panel.FontZoomFactor);
            style.FontPadding = inputStyle.FlagSet[StyleFlag.HeaderTextFontPadding];
            style.HorizontalAlignment = Alignment.Near;
            style.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
            style.Padding = FullThickness(0, 0, 0, 1);
            style.WordWrap = false;
            this[XCoreStyles.HeaderText] = style;
            style = new Style(this);
            // Has the same shape as HeaderText, but reads the MenuHeader font entry and the
            // MenuHeaderFontPadding flag.
            style.Font = inputStyle.FontSet[StyleFont.MenuHeader].GetFont(baseFont, panel.FontZoomFactor);
            style.FontPadding = inputStyle.FlagSet[StyleFlag.MenuHeaderFontPadding];
            style.HorizontalAlignment = Alignment.Near;
            style.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
            style.Padding = FullThickness(0, 0, 0, 1);
            style.WordWrap = false;
            this[XCoreStyles.MenuHeaderText] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Near;
            style.VerticalAlignment = Alignment.Middle;
            this[XCoreStyles.TextCell] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.Padding = UniformThickness(1);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Center;
            // When the rounded corners flag is on, BoxElement and TextBoxElement get full
            // rounding, while CheckImage, ButtonInner, MenuDockPanel and SplitOuter get
            // Corners.Bottom. When the flag is off, all six use Corners.None.
            style.Corners = inputStyle.FlagSet[StyleFlag.ElementRoundedCorners] ? Corners.Rounded : Corners.None;
            this[XCoreStyles.BoxElement] = style;
            style = new Style(this);
            style.Font = textFont;
            style.VerticalAlignment = Alignment.Middle;
            style.HorizontalAlignment = Alignment.Near;
            style.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
            style.WordWrap = false;
            this[XCoreStyles.BoxText] = style;
            style = new Style(this);
            style.BackImageAlignment = ImageAlignment.Center;
            style.BackImageScaling = ImageScaling.AutoSize;
            this[XCoreStyles.DropDownArrow] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Center;
            // The default padding goes through ThicknessFromPadding, so it scales with the panel
            // zoom just like the literal paddings.
            style.Padding = ThicknessFromPadding(InputDefaults.DefaultPadding);
            this[XElementStyles.InputPanel] = style;
            style = new Style(this);
            style.ChildSpacing = ScaledSize(4, 2);
            this[XElementStyles.InnerPanel] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Center;
            style.Padding = UniformThickness(2);
            this[XElementStyles.CheckRadio] = style;
            style.Freeze(DynamicStyle.Empty);
            // The three CheckRadio variants put their padding on the side named in their slot.
            // Left aligns Near with 4 on the left, Right aligns Far with 4 on the right, and Top
            // aligns Near vertically with 2 on top.
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Near;
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = FullThickness(4, 0, 0, 0);
            this[XElementStyles.CheckRadioLeft] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Far;
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = FullThickness(0, 0, 4, 0);
            this[XElementStyles.CheckRadioRight] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Near;
            style.Padding = FullThickness(0, 2, 0, 0);
            this[XElementStyles.CheckRadioTop] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.BackImageAlignment = ImageAlignment.Center;
            style.BackImageScaling = ImageScaling.AutoSize;
            style.Corners = inputStyle.FlagSet[StyleFlag.ElementRoundedCorners] ? Corners.Bottom : Corners.None;
            this[XElementStyles.CheckImage] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Middle;
            // RadioButtonImage and RadioInnerImage are the only styles here with Ellipse set.
            style.Ellipse = true;
            this[XElementStyles.RadioButtonImage] = style;
            style = new Style(this);
            style.Ellipse = true;
            this[XElementStyles.RadioInnerImage] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Middle;
            // The padding is one unit wider on the right (5) than on the left (4). ChildSpacing is
            // 4 by 4, zoomed.
            style.Padding = FullThickness(4, 4, 5, 4);
            style.ChildSpacing = ScaledSize(4, 4);
            style.Corners = inputStyle.FlagSet[StyleFlag.ElementRoundedCorners] ? Corners.Bottom : Corners.None;
            this[XElementStyles.ButtonInner] = style;
            style = new Style(this);
            style.VerticalAlignment = Alignment.Center;
            style.Padding = SymmetricThickness(2, 4);
            style.Corners = inputStyle.FlagSet[StyleFlag.ElementRoundedCorners] ? Corners.Bottom : Corners.None;
            this[XElementStyles.MenuDockPanel] = style;
            style = new Style(this);
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = SymmetricThickness(2, 0);
            this[XElementStyles.MenuImageCell] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.VerticalAlignment = Alignment.Middle;
            style.HorizontalAlignment = Alignment.Center;
            style.Padding = SymmetricThickness(2, 0);
            this[XElementStyles.MenuTextCell] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = FullThickness(4, 0, 2, 0);
            this[XElementStyles.MenuDropDownCell] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Center;
            style.Padding = UniformThickness(1);
            style.Corners = inputStyle.FlagSet[StyleFlag.ElementRoundedCorners] ? Corners.Bottom : Corners.None;
            this[XElementStyles.SplitOuter] = style;
            // SplitButton uses padding 1, 3, 2, 3. SplitDropDown below uses 4, 3, 3, 3, the same
            // padding as ComboDropDown.
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Near;
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = FullThickness(1, 3, 2, 3);
            this[XElementStyles.SplitButton] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Near;
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = FullThickness(4, 3, 3, 3);
            this[XElementStyles.SplitDropDown] = style;
            style = new Style(this);
            this[XElementStyles.InputSeparator] = style;
            // InputSeparator's only setting is the BackBrushProvider, which comes from the
            // ItemSeparator color in the colorSet captured at the top of the method.
            dynamicStyle = new DynamicStyle(style);
            dynamicStyle.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.ItemSeparator);
            style.Freeze(dynamicStyle);
            style = new Style(this);
            style.Padding = SymmetricThickness(7, 2);
            style.HorizontalAlignment = Alignment.Near;
            style.VerticalAlignment = Alignment.Middle;
            this[XElementStyles.GroupHeaderOuter] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Near;
            style.VerticalAlignment = Alignment.Middle;
            style.ChildSpacing = ScaledSize(6, 0);
            this[XElementStyles.GroupHeaderInner] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.VerticalAlignment = Alignment.Middle;
            this[XElementStyles.CollapsingCell] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.BackImageAlignment = ImageAlignment.Center;
            style.BackImageScaling = ImageScaling.AutoSize;
            // BackImagePadding and Padding are both SymmetricThickness(0, 1) for the collapsing
            // glyph.
            style.BackImagePadding = SymmetricThickness(0, 1);
            style.Padding = SymmetricThickness(0, 1);
            this[XElementStyles.CollapsingGlyph] = style;
            style = new Style(this);
            style.VerticalAlignment = Alignment.Middle;
            style.HorizontalAlignment = Alignment.Near;
            this[XElementStyles.HeaderTextCell] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Center;
            style.Padding = FullThickness(5, 3, 6, 4);
            this[XElementStyles.OptionElement] = style;
            style = new Style(this);
            style.Font = textFont;
            style.FontPadding = textFontPadding;
            style.HorizontalAlignment = Alignment.Near;
            style.WordWrap = false;
            // With HotkeyPrefix.None, an '&' is drawn as a literal character, unlike the Show and
            // Hide text styles above.
            style.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            this[XElementStyles.OptionText] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = FullThickness(2, 3, 2, 2);
            // The horizontal and vertical track bar styles mirror each other. Their alignments
            // swap axes, and the padding 2, 3, 2, 2 becomes 3, 2, 2, 2.
            this[XElementStyles.TrackBarHorizontal] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Center;
            style.Padding = FullThickness(3, 2, 2, 2);
            this[XElementStyles.TrackBarVertical] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.VerticalAlignment = Alignment.Center;
            this[XElementStyles.TrackBarDockHorizontal] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            this[XElementStyles.TrackBarDockVertical] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.BackImageAlignment = ImageAlignment.Center;
            style.BackImageScaling = ImageScaling.AutoSize;
            // TrackBarButton sets BackImagePadding and Padding both to a uniform 4.
            style.BackImagePadding = UniformThickness(4);
            style.Padding = UniformThickness(4);
            this[XElementStyles.TrackBarButton] = style;
            style = new Style(this);
            style.VerticalAlignment = Alignment.Middle;
            style.HorizontalAlignment = Alignment.Near;
            this[XElementStyles.TrackBarSliderHorizontal] = style;
            style = new Style(this);
            style.VerticalAlignment = Alignment.Near;
            style.HorizontalAlignment = Alignment.Middle;
            this[XElementStyles.TrackBarSliderVertical] = style;
            style = new Style(this);
            this[XElementStyles.TrackBarThumb] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Middle;
            // The ProgressBarPadding constant is passed to the Thickness constructor directly
            // rather than through a zoom helper. Unlike the other paddings in this method, it
            // therefore does not go through the panel's zoom.
            style.Padding = new Thickness(inputStyle.ConstSet[StyleConst.ProgressBarPadding]);
            this[XElementStyles.ProgressBarOuter] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.Padding = UniformThickness(2);
            this[XElementStyles.ProgressBarInner] = style;
            style = new Style(this);
            style.BackImageScaling = ImageScaling.Fit;
            this[XElementStyles.ProgressBarProgress] = style;
            style = new Style(this);
            style.Font = textFont;
            // TextBoxElement uses padding 4, 4, 3, 5 and aligns Near vertically, while the up-down
            // and combo text boxes below align Middle.
            style.Padding = FullThickness(4, 4, 3, 5);
            style.VerticalAlignment = Alignment.Near;
            style.Corners = inputStyle.FlagSet[StyleFlag.ElementRoundedCorners] ? Corners.Rounded : Corners.None;
            this[XElementStyles.TextBoxElement] = style;
            style = new Style(this);
            style.Padding = UniformThickness(1);
            this[XElementStyles.UpDownElement] = style;
            style = new Style(this);
            style.Font = textFont;
            style.Padding = FullThickness(3, 3, 2, 4);
            style.VerticalAlignment = Alignment.Middle;
            style.HorizontalAlignment = Alignment.Near;
            style.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
            style.WordWrap = false;
            // UpDownTextBox and ComboTextBox get identical settings here but are separate Style
            // instances. They share only the textFont object.
            this[XElementStyles.UpDownTextBox] = style;
            style = new Style(this);
            style.Padding = FullThickness(1, 0, 0, 0);
            this[XElementStyles.SpinPanel] = style;
            style = new Style(this);
            style.Padding = SymmetricThickness(4, 0);
            style.VerticalAlignment = Alignment.Middle;
            // SpinUpButton and SpinDownButton are configured identically, and so are SpinUpArrow
            // and SpinDownArrow.
            this[XElementStyles.SpinUpButton] = style;
            style = new Style(this);
            style.Padding = SymmetricThickness(4, 0);
            style.VerticalAlignment = Alignment.Middle;
            this[XElementStyles.SpinDownButton] = style;
            style = new Style(this);
            style.BackImageAlignment = ImageAlignment.Center;
            style.BackImageScaling = ImageScaling.AutoSize;
            style.BackImagePadding = SymmetricThickness(1, 0);
            style.Padding = SymmetricThickness(1, 0);
            this[XElementStyles.SpinUpArrow] = style;
            style = new Style(this);
            style.BackImageAlignment = ImageAlignment.Center;
            style.BackImageScaling = ImageScaling.AutoSize;
            style.BackImagePadding = SymmetricThickness(1, 0);
            style.Padding = SymmetricThickness(1, 0);
            this[XElementStyles.SpinDownArrow] = style;
            style = new Style(this);
            style.Font = textFont;
            style.Padding = FullThickness(3, 3, 2, 4);
            style.VerticalAlignment = Alignment.Middle;
            style.HorizontalAlignment = Alignment.Near;
            style.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
            style.WordWrap = false;
            this[XElementStyles.ComboTextBox] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Near;
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = FullThickness(4, 3, 3, 3);
            this[XElementStyles.ComboDropDown] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Near;
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = FullThickness(3, 1, 2, 1);
            // DatePickerDropDown uses a tighter vertical padding (1) than ComboDropDown (3).
            this[XElementStyles.DatePickerDropDown] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Center;
            style.Padding = UniformThickness(2);
            this[XElementStyles.InputImage] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            this[XElementStyles.ImageElement] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.Padding = UniformThickness(4);
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Middle;
            this[XElementStyles.NavigatorButton] = style;
            style = new Style(this);
            // The vertical and horizontal scroll bars are configured the same way. The bar is
            // passed to Freeze, the arrow centers an auto-sized image, the button aligns Middle
            // both ways, and the thumb and page keep default settings.
            this[XDropDownStyles.VScrollBar] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.BackImageAlignment = ImageAlignment.Center;
            style.BackImageScaling = ImageScaling.AutoSize;
            this[XDropDownStyles.VScrollArrow] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Middle;
            this[XDropDownStyles.VScrollBarButton] = style;
            style = new Style(this);
            this[XDropDownStyles.VScrollBarThumb] = style;
            style = new Style(this);
            this[XDropDownStyles.VScrollBarPage] = style;
            style = new Style(this);
            this[XDropDownStyles.HScrollBar] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.BackImageAlignment = ImageAlignment.Center;
            style.BackImageScaling = ImageScaling.AutoSize;
            this[XDropDownStyles.HScrollArrow] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Middle;
            this[XDropDownStyles.HScrollBarButton] = style;
            style = new Style(this);
            this[XDropDownStyles.HScrollBarThumb] = style;
            style = new Style(this);
            this[XDropDownStyles.HScrollBarPage] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Near;
            style.Padding = FullThickness(0, 2, 0, 0);
            // Cursors.SizeNS is the standard north-south resize cursor. The two grip panels differ
            // only in top padding: 2 here and 1 on ComboGripTopPanel.
            style.Cursor = Cursors.SizeNS;
            this[XDropDownStyles.ComboGripPanel] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Near;
            style.Padding = FullThickness(0, 1, 0, 0);
            style.Cursor = Cursors.SizeNS;
            this[XDropDownStyles.ComboGripTopPanel] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.BackImageScaling = ImageScaling.AutoSize;
            this[XDropDownStyles.ComboGripHandle] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            this[XDropDownStyles.Panel] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.Padding = UniformThickness(2);
            this[XCalendarStyles.PaneGrid] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            // Header gets a bottom margin of 3. Its background comes from the BrushSet's
            // CalendarHeader entry rather than from the ColorSet.
            style.Margins = FullThickness(0, 0, 0, 3);
            style.Padding = UniformThickness(2);
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Center;
            this[XCalendarStyles.Header] = style;
            dynamicStyle = new DynamicStyle(style);
            dynamicStyle.BackBrushProvider = inputStyle.BrushSet.GetBrushProvider(StyleBrush.CalendarHeader);
            style.Freeze(dynamicStyle);
            style = new Style(this);
            style.Font = textFont;
            style.FontPadding = textFontPadding;
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Middle;
            this[XCalendarStyles.HeaderText] = style;
            dynamicStyle = new DynamicStyle(style);
            // The foreground color is set on the DynamicStyle, not on the style itself, which
            // keeps only font and alignment.
            dynamicStyle.ForeColor = inputStyle.ColorSet[StyleColor.CalendarHeaderText];
            style.Freeze(dynamicStyle);
            style = new Style(this);
            // PrevButton and NextButton mirror each other. The extra unit of padding sits on the
            // right for Prev (5, 5, 6, 5) and on the left for Next (6, 5, 5, 5).
            style.Padding = FullThickness(5, 5, 6, 5);
            style.VerticalAlignment = Alignment.Middle;
            this[XCalendarStyles.PrevButton] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.Padding = FullThickness(6, 5, 5, 5);
            style.VerticalAlignment = Alignment.Middle;
            this[XCalendarStyles.NextButton] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.BackImageAlignment = ImageAlignment.Center;
            style.BackImageScaling = ImageScaling.AutoSize;
            this[XCalendarStyles.PrevNextArrow] = style;
            style = new Style(this);
            style.Font = textFont;
            style.FontPadding = textFontPadding;
            style.Padding = FullThickness(4, 1, 4, 2);
            style.HorizontalAlignment = Alignment.Far;
            style.VerticalAlignment = Alignment.Middle;
            this[XCalendarStyles.DayHeader] = style;
            dynamicStyle = new DynamicStyle(style);
            // DayHeader gets a bottom border of 1, drawn with the MenuSeparator brush. BottomCell
            // below uses the same brush for its top border.
            dynamicStyle.Border = FullThickness(0, 0, 0, 1);
            dynamicStyle.BorderBrush = inputStyle.ColorSet.GetBrush(StyleColor.MenuSeparator);
            dynamicStyle.ForeColor = inputStyle.ColorSet[StyleColor.CalendarText];
            style.Freeze(dynamicStyle);
            style = new Style(this);
            style.Font = textFont;
            style.FontPadding = textFontPadding;
            style.Padding = FullThickness(0, 2, 4, 2);
            style.HorizontalAlignment = Alignment.Far;
            style.VerticalAlignment = Alignment.Middle;
            style.WordWrap = false;
            // Day, DayToday and DayTrail get identical settings in this method, each as its own
            // instance, and none is passed to Freeze here.
            this[XCalendarStyles.Day] = style;
            style = new Style(this);
            style.Font = textFont;
            style.FontPadding = textFontPadding;
            style.Padding = FullThickness(0, 2, 4, 2);
            style.HorizontalAlignment = Alignment.Far;
            style.VerticalAlignment = Alignment.Middle;
            style.WordWrap = false;
            this[XCalendarStyles.DayToday] = style;
            style = new Style(this);
            style.Font = textFont;
            style.FontPadding = textFontPadding;
            style.Padding = FullThickness(0, 2, 4, 2);
            style.HorizontalAlignment = Alignment.Far;
            style.VerticalAlignment = Alignment.Middle;
            style.WordWrap = false;
            this[XCalendarStyles.DayTrail] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Center;
            this[XCalendarStyles.DayCell] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Center;
            // DayCellFocused matches DayCell in this method.
            this[XCalendarStyles.DayCellFocused] = style;
            style = new Style(this);
            style.Padding = FullThickness(0, 4, 0, 0);
            style.HorizontalAlignment = Alignment.Middle;
            this[XCalendarStyles.BottomCell] = style;
            dynamicStyle = new DynamicStyle(style);
            // A top border of 1 combined with a top padding of 4 puts space between the border
            // line and the cell's contents.
            dynamicStyle.Border = FullThickness(0, 1, 0, 0);
            dynamicStyle.BorderBrush = inputStyle.ColorSet.GetBrush(StyleColor.MenuSeparator);
            style.Freeze(dynamicStyle);
            style = new Style(this);
            style.VerticalAlignment = Alignment.Middle;
            style.ChildSpacing = ScaledSize(6, 0);
            this[XCalendarStyles.TodayDemo] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.Font = textFont;
            style.FontPadding = textFontPadding;
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Middle;
            this[XCalendarStyles.TodayDemoText] = style;
            dynamicStyle = new DynamicStyle(style);
            dynamicStyle.ForeColor = inputStyle.ColorSet[StyleColor.CalendarText];
            style.Freeze(dynamicStyle);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = UniformThickness(2);
            this[XMenuStyles.MenuItem] = style;
            style = new Style(this);
            style.Padding = UniformThickness(2);
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Middle;
            this[XMenuStyles.MenuImageCell] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.BackImageAlignment = ImageAlignment.Center;
            style.BackImageScaling = ImageScaling.AutoSize;
            style.BackImagePadding = UniformThickness(4);
            style.Padding = UniformThickness(2);
            // MenuToggleImageCell centers an auto-sized image with a BackImagePadding of 4 inside
            // a Padding of 2.
            this[XMenuStyles.MenuToggleImageCell] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Near;
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = SymmetricThickness(5, 0);
            this[XMenuStyles.MenuLabelCell] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Center;
            this[XMenuStyles.MenuSplit] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Near;
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = FullThickness(2, 2, 1, 2);
            // MenuSplitButton is passed to Freeze, but MenuSplitDropDown, set up next with padding
            // 7, 3, 7, 2, is not.
            this[XMenuStyles.MenuSplitButton] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = FullThickness(7, 3, 7, 2);
            this[XMenuStyles.MenuSplitDropDown] = style;
            style = new Style(this);
            style.VerticalAlignment = Alignment.Middle;
            style.Padding = FullThickness(7, 1, 5, 0);
            this[XMenuStyles.SubmenuArrowCell] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.BackImageAlignment = ImageAlignment.Center;
            // ImageScaling.None here differs from the AutoSize used by the other arrow styles in
            // this method.
            style.BackImageScaling = ImageScaling.None;
            this[XMenuStyles.SubmenuArrowElement] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Near;
            this[XMenuStyles.ScrollableStack] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Middle;
            style.VerticalAlignment = Alignment.Middle;
            this[XMenuStyles.StackScrollButton] = style;
            style = new Style(this);
            // Only the previous arrow gets a top margin of 1. StackScrollArrowVNext has no margin.
            style.Margins = FullThickness(0, 1, 0, 0);
            style.BackImageScaling = ImageScaling.AutoSize;
            this[XMenuStyles.StackScrollArrowVPrev] = style;
            style = new Style(this);
            style.BackImageScaling = ImageScaling.AutoSize;
            this[XMenuStyles.StackScrollArrowVNext] = style;
            style = new Style(this);
            // The left margin comes from the MenuSeparatorLeftPadding constant but goes through
            // FullThickness, so it is zoomed, unlike the ProgressBarPadding constant. The top and
            // bottom margins are each 1.
            style.Margins = FullThickness(inputStyle.ConstSet[StyleConst.MenuSeparatorLeftPadding], 1, 0, 1);
            this[XMenuStyles.ItemSeparator] = style;
            dynamicStyle = new DynamicStyle(style);
            dynamicStyle.BackBrushProvider = colorSet.GetBrushProvider(StyleColor.MenuSeparator);
            style.Freeze(dynamicStyle);
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Near;
            this[XMenuStyles.GroupHeader] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            // The menu group header uses padding 4, 2, against 7, 2 for the element group header.
            style.Padding = SymmetricThickness(4, 2);
            style.HorizontalAlignment = Alignment.Near;
            style.VerticalAlignment = Alignment.Middle;
            this[XMenuStyles.GroupHeaderOuter] = style;
            style = new Style(this);
            style.HorizontalAlignment = Alignment.Center;
            style.VerticalAlignment = Alignment.Center;
            // ChildSpacing is 1 wide here, against 6 for the element group header's inner style.
            style.ChildSpacing = ScaledSize(1, 0);
            this[XMenuStyles.GroupHeaderInner] = style;
            style.Freeze(DynamicStyle.Empty);
            style = new Style(this);
            style.VerticalAlignment = Alignment.Middle;
            style.HorizontalAlignment = Alignment.Near;
            // The menu HeaderTextCell gets a horizontal padding of 6, while the element
            // HeaderTextCell gets no padding.
            style.Padding = SymmetricThickness(6, 0);
            this[XMenuStyles.HeaderTextCell] = style;
            style.Freeze(DynamicStyle.Empty);
        }
    }
}

using System;
using System.ComponentModel;

#pragma warning disable 1591

namespace C1.Win.InputPanel
{
    #region > C1InputPanelCore Enum
    #region   > InputElementType Enum
    /// <summary>
    /// Specifies the element type that can have an input element or open editor.
    /// </summary>
    public enum InputElementType
    {
        /// <summary>
        /// Specifies that the component has an input element as a part of its content. (e.g., textbox content)
        /// </summary>
        ContentElement,
        
        /// <summary>
        /// Specifies that the control has an input element in a ToolTip window. (e.g., editor for grid cell)
        /// </summary>
        ToolTippedElement,
        
        /// <summary>
        /// Specifies that the input element occupies the whole space. (e.g., textbox with char mask)
        /// </summary>
        WholeComponent
    }
    #endregion

    #region   > BreakType Enum
    /// <summary>
    /// Specifies the rule for breaking flow of input components.
    /// </summary>
    public enum BreakType
    {
        /// <summary>
        /// The element has no effect on the flow rule and is placed immediately opposite from the previous element.
        /// </summary>
        None,
        /// <summary>
        /// The element begins from a new row.
        /// </summary>
        Row,
        /// <summary>
        /// The element is bound to the column and continues in the next row in a new column.
        /// </summary>
        Column,
        /// <summary>
        /// The element is placed in a group, so it is not limited according to the flow rule of the InputPanel.
        /// </summary>
        Group
    }
    #endregion

    #region   > Visibility Enum
    /// <summary>
    /// Specifies whether the item is visible.
    /// </summary>
    public enum Visibility
    {
        /// <summary>
        /// Item is visible.
        /// </summary>
        Visible,
        /// <summary>
        /// Item occupies space in the layout, but is not visible.
        /// </summary>
        Hidden,
        /// <summary>
        /// Item does not occupy space in the layout, and is not visible.
        /// </summary>
        Collapsed
    }
    #endregion

    #region   > ContentAlignment Enum
    /// <summary>
    /// Specifies the content alignment.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum ContentAlignment
    {
        /// <summary>
        /// The alignment newly calculated.
        /// </summary>
        NotSet = 0,
        /// <summary>
        /// Content is vertically aligned at the top, and horizontally aligned on the left.
        /// </summary>
        Near = 1,
        /// <summary>
        /// Content is vertically aligned at the bottom, and horizontally aligned on the right.
        /// </summary>
        Far = 2,
        /// <summary>
        /// Content is aligned at the center both horizontally and vertically.
        /// </summary>
        Center = 3,
        /// <summary>
        /// [Not implemented] Content is spread at both vertical and horizontal.
        /// </summary>
        Spread = 4
    }
    #endregion
    #endregion

    #region > C1InputPanel Enum
    #region   > InputAutoCompleteMode Enum
    /// <summary>
    /// Specifies the automatic completion behavior of a text box.
    /// </summary>
    public enum InputAutoCompleteMode
    {
        /// <summary>
        /// AutoComplete is off.
        /// </summary>
        None,
        /// <summary>
        /// Displays the AutoComplete suggestion list.
        /// </summary>
        Suggest,
        /// <summary>
        /// Appends the remainder of the most likely candidate string to the existing characters, highlighting the appended characters.
        /// </summary>
        Append
    }
    #endregion

    #region   > InitialSelection Enum
    /// <summary>
    /// Specifies the initial selection range when the editor is opened.
    /// </summary>
    public enum InitialSelection
    {
        /// <summary>
        /// Specifies that all text will be selected.
        /// </summary>
        SelectAll,
        /// <summary>
        /// Specifies that caret will be placed in the start of the text with no selection.
        /// </summary>
        CaretAtStart,
        /// <summary>
        /// Specifies that caret will be placed in the end of the text with no selection.
        /// </summary>
        CaretAtEnd,
        /// <summary>
        /// Specifies that the value of the SelectionStart property will be placed in the current caret position.
        /// </summary>
        SelectionStart
    }
    #endregion

    #region   > InputContentAlignment Enum
    /// <summary>
    /// Specifies the content alignment.
    /// </summary>
    public enum InputContentAlignment
    {
        /// <summary>
        /// The alignment newly calculated.
        /// </summary>
        NotSet,
        /// <summary>
        /// Content is vertically aligned at the top, and horizontally aligned on the left.
        /// </summary>
        Near,
        /// <summary>
        /// Content is vertically aligned at the bottom, and horizontally aligned on the right.
        /// </summary>
        Far,
        /// <summary>
        /// Content is aligned at the center both horizontally and vertically.
        /// </summary>
        Center,
        /// <summary>
        /// [Not implemented] Content is spread at both vertical and horizontal.
        /// </summary>
        Spread
    }
    #endregion

    #region   > InputComboBoxStyle Enum
    /// <summary>
    /// Specifies the type of ComboBox.
    /// </summary>
    public enum InputComboBoxStyle
    {
        /// <summary>
        /// Specifies that the combo box can be edited.
        /// </summary>
        DropDown,
        /// <summary>
        /// Specifies that the combo box cannot be edited.
        /// </summary>
        DropDownList
    }
    #endregion

    #region   > InputDateFormat Enum
    /// <summary>
    /// Specifies the format of DateTimePicker date values.
    /// </summary>
    public enum InputDateFormat
    {
        /// <summary>
        /// Specifies a date format based on the ShortDatePattern property value of the current culture.
        /// </summary>
        ShortDate,
        /// <summary>
        /// Specifies a date format based on the LongDatePattern property value of the current culture.
        /// </summary>
        LongDate,
        /// <summary>
        /// Specifies a date format based on the "MMMM dd" custom date format of the current culture.
        /// </summary>
        MonthDay,
        /// <summary>
        /// Specifies a date format based on the "MMMM, yyyy" custom date format of the current culture.
        /// </summary>
        YearMonth,
        /// <summary>
        /// Specifies a date format based on the Format or EditFormat property value.
        /// </summary>
        Custom
    }
    #endregion

    #region   > InputImageLayout Enum
    /// <summary>
    /// Specifies the display layout of a background image.
    /// </summary>
    public enum InputImageLayout
    {
        /// <summary>
        /// The image is top-left corner of the container.
        /// </summary>
        None,
        /// <summary>
        /// The image is repeated both horizontal and vertical.
        /// </summary>
        Tile,
        /// <summary>
        /// The image is centered in the container.
        /// </summary>
        Center,
        /// <summary>
        /// The image fills the container. It might be distorted.
        /// </summary>
        Stretch,
        /// <summary>
        /// The image fills the container with its original ratio.
        /// </summary>
        Zoom,
        /// <summary>
        /// The image is not scaled for bitmap. But, if the end of the container does not meet the end of tile image, the prepared stretching image is shown.
        /// </summary>
        TileStretch
    }
    #endregion

    #region   > InputImageScaling Enum
    /// <summary>
    /// Specifies how to display images on the InputButton element.
    /// </summary>
    public enum InputImageScaling
    {
        /// <summary>
        /// Specifies that the image to display it as it is. If an image is larger than button, then just display it to fit the button.
        /// </summary>
        Clip,
        /// <summary>
        /// Specifies that stretch the image when it is smaller than the button.
        /// </summary>
        Stretch,
        /// <summary>
        /// Specifies that reduce the image to the size of the button so that the image looks like reduced vector graphics.
        /// </summary>
        Scale,
        /// <summary>
        /// Specifies that the image to be repeated inside the element.
        /// </summary>
        Tile,
        /// <summary>
        /// Specifies that the portion of the image is divided in four corners and four centers, so that the edges are repeated. (TileTopLeft, TileTopRight, TileBottomLeft, TileBottomRight, TileLeftCenter, TileTopCenter, TileRightCenter, TileBottomCenter, and TileCenter)
        /// </summary>
        TileStretch,
        /// <summary>
        /// Specifies that the portion of the image is divided only top and bottom, so that the top and bottom sides are repeated. (TileLeftCenter, TileCenter, and TileRightCenter)
        /// </summary>
        TileStretchHorizontal,
        /// <summary>
        /// Specifies that the portion of the image is divided only left and right, so that the left and right sides are repeated. (TileTopCenter, TileCenter and TileBottomCenter)
        /// </summary>
        TileStretchVertical
    }
    #endregion

    #region   > InputNavigatorButton Enum
    /// <summary>
    /// Specifies a DataNavigator button.
    /// </summary>
    public enum InputNavigatorButton
    {
        /// <summary>
        /// Specifies the MoveFirst button.
        /// </summary>
        MoveFirst,
        /// <summary>
        /// Specifies  the MovePrevious button.
        /// </summary>
        MovePrevious,
        /// <summary>
        /// Specifies the MoveNext button.
        /// </summary>
        MoveNext,
        /// <summary>
        /// Specifies the MoveLast button.
        /// </summary>
        MoveLast,
        /// <summary>
        /// Specifies the AddNew button.
        /// </summary>
        AddNew,
        /// <summary>
        /// Specifies the Delete button.
        /// </summary>
        Delete,
        /// <summary>
        /// Specifies the Edit button.
        /// </summary>
        Edit,
        /// <summary>
        /// Specifies the Apply button.
        /// </summary>
        Apply,
        /// <summary>
        /// Specifies the Cancel button.
        /// </summary>
        Cancel,
        /// <summary>
        /// Specifies the Save button.
        /// </summary>
        Save,
        /// <summary>
        /// Specifies the Reload button.
        /// </summary>
        Reload
    }
    #endregion

    #region   > InputNavigatorItems Enum
    /// <summary>
    /// Specifies the combination of buttons displayed in DataNavigator.
    /// </summary>
    [Flags]
    public enum InputNavigatorItems
    {
        /// <summary>
        /// Specifies not to display any items.
        /// </summary>
        None = 0,
        /// <summary>
        /// Specifies to show the MoveFirst button.
        /// </summary>
        MoveFirstButton = 1,
        /// <summary>
        /// Specifies to show the MovePrevious button.
        /// </summary>        
        MovePreviousButton = 2,
        /// <summary>
        /// Specifies to show the input position box.
        /// </summary>        
        PositionInputBox = 4,
        /// <summary>
        /// Specifies to show the count label.
        /// </summary>        
        CountLabel = 8,
        /// <summary>
        /// Specifies to show the MoveNext button.
        /// </summary>        
        MoveNextButton = 16,
        /// <summary>
        /// Specifies to show the MoveLast button.
        /// </summary>        
        MoveLastButton = 32,
        /// <summary>
        /// Specifies to show the AddNew button.
        /// </summary>        
        AddNewButton = 64,
        /// <summary>
        /// Specifies to show the Delete button.
        /// </summary>        
        DeleteButton = 128,
        /// <summary>
        /// Specifies to show the Apply button.
        /// </summary>        
        ApplyButton = 256,
        /// <summary>
        /// Specifies to show the Cancel button.
        /// </summary>        
        CancelButton = 512,
        /// <summary>
        /// Specifies to show all buttons.
        /// </summary>        
        All = 1023
    }
    #endregion

    #region   > InputNumberFormat Enum
    /// <summary>
    /// Specifies the format of InputNumericBox.
    /// </summary>
    public enum InputNumberFormat
    {
        /// <summary>
        /// Specifies that value converted to a string that represents a currency amount.
        /// </summary>
        Currency,
        /// <summary>
        /// Specifies that value converted to a string in decimal format.
        /// </summary>
        Decimal,
        /// <summary>
        /// Specifies that value converted to a string in scientific (exponential) format.
        /// </summary>
        Scientific,
        /// <summary>
        /// Specifies that value converted to a string in fixed-point format.
        /// </summary>
        FixedPoint,
        /// <summary>
        /// Specifies that value to convert to a string, formatted using rules defined by the object.
        /// </summary>
        General,
        /// <summary>
        /// Specifies that value converted to a string representing a number.
        /// </summary>
        Number,
        /// <summary>
        /// Specifies that value converted to a string representing a percentage.
        /// </summary>
        Percent,
        /// <summary>
        /// Specifies that value converted to a string in hexadecimal format.
        /// </summary>
        Hexadecimal,
        /// <summary>
        /// Specifies that value to convert to a string according to the valid through the use of both the defaultFormat and displayFormat.
        /// </summary>
        Custom
    }
    #endregion

    #region   > InputTimeFormat Enum
    /// <summary>
    /// Specifies the format of DateTimePicker time values.
    /// </summary>
    public enum InputTimeFormat
    {
        /// <summary>
        /// Specifies a time format based on the ShortTimePattern property value of the current culture.
        /// </summary>
        ShortTime,
        /// <summary>
        /// Specifies a time format based on the LongTimePattern property value of the current culture.
        /// </summary>
        LongTime,
        /// <summary>
        /// Specifies a date format based on the Format or EditFormat property value.
        /// </summary>
        Custom
    }
    #endregion

    #region   > InputNewItemType Enum
    /// <summary>
    /// Specifies defining type of a new added element.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum NewItemType
    {
        /// <summary>
        /// Type of InputButton.
        /// </summary>
        InputButton,
        
        /// <summary>
        /// Type of InputCheckBox.
        /// </summary>
        InputCheckBox,
        
        /// <summary>
        /// Type of InputComboBox.
        /// </summary>
        InputComboBox,
        
        /// <summary>
        /// Type of InputControlHost.
        /// </summary>
        InputControlHost,
        
        /// <summary>
        /// Type of InputDataNavigator.
        /// </summary>
        InputDataNavigator,
        
        /// <summary>
        /// Type of InputDatePicker.
        /// </summary>
        InputDatePicker,
        
        /// <summary>
        /// Type of InputGroupHeader.
        /// </summary>
        InputGroupHeader,
        
        /// <summary>
        /// Type of InputHtmlLabel.
        /// </summary>
        InputHtmlLabel,
        
        /// <summary>
        /// Type of InputImage.
        /// </summary>
        InputImage,
        
        /// <summary>
        /// Type of InputLabel.
        /// </summary>
        InputLabel,
        
        /// <summary>
        /// Type of InputMaskedTextBox.
        /// </summary>
        InputMaskedTextBox,
        
        /// <summary>
        /// Type of InputMenu.
        /// </summary>
        InputMenu,
        
        /// <summary>
        /// Type of InputNumericBox.
        /// </summary>
        InputNumericBox,
        
        /// <summary>
        /// Type of InputOption.
        /// </summary>
        InputOption,
        
        /// <summary>
        /// Type of InputProgressBar.
        /// </summary>
        InputProgressBar,
        
        /// <summary>
        /// Type of InputRadioButton.
        /// </summary>
        InputRadioButton,
        
        /// <summary>
        /// Type of InputSeparator.
        /// </summary>
        InputSeparator,
        
        /// <summary>
        /// Type of InputSplitButton.
        /// </summary>
        InputSplitButton,
        
        /// <summary>
        /// Type of InputTextBox.
        /// </summary>
        InputTextBox,
        
        /// <summary>
        /// Type of InputTimePicker.
        /// </summary>
        InputTimePicker,
        
        /// <summary>
        /// Type of InputTrackBar.
        /// </summary>
        InputTrackBar,
        
        /// <summary>
        /// Type of InputFlowPanel.
        /// </summary>
        InputFlowPanel,

        /// <summary>
        /// Type of InputGridPanel.
        /// </summary>
        InputGridPanel,
    }
    #endregion
    #endregion
}

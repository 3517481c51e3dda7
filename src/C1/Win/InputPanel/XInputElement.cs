using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.InputPanel
{
    /// <summary>
    /// The element of an <see cref="InputComponent"/>: the base of every component's element in the
    /// panel's element tree. It ties the element to its component, applies the panel's styles,
    /// takes part in focus, mnemonics, hot tracking and validation, and keeps the edit state flags
    /// that the text-based elements share.
    /// </summary>
    public class XInputElement : Element
    {
        /// <summary>
        /// State bits kept by the element on top of the framework's flags.
        /// </summary>
        [Flags]
        private enum InputFlags
        {
            None = 0,
            AutoEllipsis = 0x00000001,
            RequiresFocus = 0x00000002,
            ReadOnly = 0x00000008,
            FormattingEnabled = 0x00000010,
            ItemsDirty = 0x00000020,
            GripHandleVisible = 0x00000040,
            ElementsShown = 0x00000080,
            DrawsCustomFocus = 0x00000100,
            Validated = 0x00000200,
            ValidationPending = 0x00000400,
            ValueChanged = 0x00000800,
            SettingEdit = 0x00001000,
            HasFocus = 0x00002000,
            DeferredFocusSelect = 0x00004000,
            FocusLocked = 0x00008000,
            Entering = 0x00010000,
            Editing = 0x00020000,
            NullableValue = 0x00040000,
            TextSynced = 0x00080000,
            AutoComplete = 0x00100000,
            AutoString = 0x00200000,
            UpdatedAutoString = 0x00400000,
            EnsuringItems = 0x00800000,
            ItemListValid = 0x01000000,
            InBar = 0x02000000,
            ElementEnabled = 0x04000000,
            Editable = 0x08000000,
            UpdateListPosition = 0x10000000,
            SettingFocusInside = 0x20000000,
        }

        private static XInputElement s_lastHot;

        private InputComponent _component;
        private InputFlags _flags = InputFlags.RequiresFocus | InputFlags.ElementEnabled | InputFlags.TextSynced
            | InputFlags.UpdateListPosition;
        private BreakType _break = BreakType.None;
        private string _errorMessage = string.Empty;
        private string _autoToolTipText = string.Empty;
        private Orientation _orientation = Orientation.Horizontal;
        private int _offsetX;
        private int _offsetY;

        /// <summary>
        /// Set while a mouse press in the hosted control waits for its release.
        /// </summary>
        internal bool pendingMouseButtonCheck;

        /// <summary>
        /// Set when the release that ends the current press must select the whole text (after a
        /// double click).
        /// </summary>
        internal bool pendingFocusSelectAll;

        /// <summary>
        /// Creates the element of a component and builds its children (<see cref="Initialize"/>).
        /// </summary>
        internal XInputElement(InputComponent component)
        {
            _component = component;
            Initialize();
        }

        #region Component and structure

        /// <summary>
        /// The component this element shows.
        /// </summary>
        internal InputComponent InputComponent
        {
            get { return _component; }
        }

        /// <summary>
        /// Builds the element's children; called once from the constructor. The base makes the
        /// element focusable and hit-testable.
        /// </summary>
        protected virtual void Initialize()
        {
            base.Focusable = !IsLayoutPanel;
            HitTestable = true;
        }

        /// <summary>
        /// The part that holds the component's box: error frames are drawn around it. The
        /// element itself unless a subclass names an inner part.
        /// </summary>
        internal virtual Element RootElement
        {
            get { return this; }
        }

        /// <summary>
        /// The part that shows the component's content (its text, value or mark); the panel
        /// measures it for <see cref="InputElementType.ContentElement"/> and centres context
        /// menus opened from the keyboard on it.
        /// </summary>
        internal virtual Element ContentElement
        {
            get { return RootElement; }
        }

        /// <summary>
        /// The part whose tooltip is shown: the hot part that has a tooltip of its own
        /// (<see cref="IToolTipElement"/>), otherwise the content part.
        /// </summary>
        internal Element ToolTippedElement
        {
            get
            {
                Element part = FindToolTipPart(this);
                return part ?? ContentElement;
            }
        }

        /// <summary>
        /// The width of the component's box; -1 when it is measured from the content.
        /// </summary>
        internal virtual int ElementWidth
        {
            get
            {
                Element root = RootElement;
                return root.AutoWidth ? -1 : root.Width;
            }
            set { RootElement.Width = value; }
        }

        /// <summary>
        /// The height of the component's box; -1 when it is measured from the content.
        /// </summary>
        internal virtual int ElementHeight
        {
            get
            {
                Element root = RootElement;
                return root.AutoHeight ? -1 : root.Height;
            }
            set { RootElement.Height = value; }
        }

        /// <summary>
        /// The control the element hosts (a text box, for one), or null.
        /// </summary>
        protected virtual Control HostedControl
        {
            get { return null; }
        }

        /// <summary>
        /// The control that takes the keyboard input of the element, or null when the element
        /// takes it itself.
        /// </summary>
        internal virtual Control GetInputControl()
        {
            return HostedControl;
        }

        /// <summary>
        /// True while the panel that shows the component is in design mode.
        /// </summary>
        internal bool IsDesignMode
        {
            get
            {
                C1InputPanel panel = _component.InputPanel;
                return panel != null && panel.IsDesignMode;
            }
        }

        /// <summary>
        /// The InputStyle of the panel the component is on (the shared instance when it is on
        /// none).
        /// </summary>
        internal InputStyle CurrentInputStyle
        {
            get
            {
                C1InputPanel panel = _component.InputPanel;
                return panel != null ? panel.InputStyle : InputStyle.Instance;
            }
        }

        /// <summary>
        /// True when the component sits in the drop-down of a menu (another component owns it),
        /// so the element takes the compact menu look.
        /// </summary>
        internal bool IsMenuItem
        {
            get { return _component.Owner is InputMenu; }
        }

        /// <summary>
        /// True when the element is shown in a drop-down (its host is a popup's view, not the
        /// panel).
        /// </summary>
        internal bool IsInDropDown
        {
            get
            {
                Control host = HostControl;
                return host != null && !(host is C1InputPanel);
            }
        }

        /// <summary>
        /// True for the element of a layout panel component (grid or flow panel), which holds the
        /// elements of other components; it does not take the focus itself.
        /// </summary>
        public virtual bool IsLayoutPanel
        {
            get { return false; }
        }

        /// <summary>
        /// The break that follows the component in the panel's flow.
        /// </summary>
        internal BreakType BreakType
        {
            get { return _break; }
            set
            {
                if (_break != value)
                {
                    _break = value;
                    SetDirty();
                }
            }
        }

        /// <summary>
        /// True when the component spans the whole row of the panel between the group indents,
        /// as a group header does (the component's UsesFullWidth).
        /// </summary>
        internal bool IsFullWidth
        {
            get { return _component.UsesFullWidth; }
        }

        /// <summary>
        /// The component's horizontal alignment in its cell.
        /// </summary>
        internal InputContentAlignment HorizontalAlign
        {
            get { return _component.HorizontalAlign; }
            set { _component.HorizontalAlign = value; }
        }

        /// <summary>
        /// The component's vertical alignment in its cell.
        /// </summary>
        internal InputContentAlignment VerticalAlign
        {
            get { return _component.VerticalAlign; }
            set { _component.VerticalAlign = value; }
        }

        /// <summary>
        /// Shift of the box to the right inside the component's cell, in pixels.
        /// </summary>
        internal int OffsetX
        {
            get { return _offsetX; }
            set
            {
                if (_offsetX != value)
                {
                    _offsetX = value;
                    ReapplyTheme();
                }
            }
        }

        /// <summary>
        /// Shift of the box downwards inside the component's cell, in pixels.
        /// </summary>
        internal int OffsetY
        {
            get { return _offsetY; }
            set
            {
                if (_offsetY != value)
                {
                    _offsetY = value;
                    ReapplyTheme();
                }
            }
        }

        /// <summary>
        /// The direction the element lays out its parts along (a track bar's slider).
        /// </summary>
        internal Orientation Orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        #endregion

        #region Flags

        private bool GetInputFlag(InputFlags flag)
        {
            return (_flags & flag) != 0;
        }

        private void SetInputFlag(InputFlags flag, bool value)
        {
            if (value)
            {
                _flags |= flag;
            }
            else
            {
                _flags &= ~flag;
            }
        }

        /// <summary>
        /// Text that does not fit is cut and ends with an ellipsis; the full text goes to
        /// <see cref="AutoToolTipText"/>.
        /// </summary>
        internal bool AutoEllipsis
        {
            get { return GetInputFlag(InputFlags.AutoEllipsis); }
            set
            {
                if (AutoEllipsis != value)
                {
                    SetInputFlag(InputFlags.AutoEllipsis, value);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// True when the element's style trims its text itself (Style.Ellipse), so the text
        /// parts draw no ellipsis of their own.
        /// </summary>
        internal bool AllowEllipsis
        {
            get
            {
                Style style = Style;
                return style != null && style.Ellipse;
            }
        }

        /// <summary>
        /// A click acts only once the element has taken the focus (a refused focus change, for
        /// one after a cancelled validation elsewhere, cancels the click). Off for elements that
        /// never take the focus.
        /// </summary>
        internal bool RequiresFocus
        {
            get { return GetInputFlag(InputFlags.RequiresFocus); }
            set { SetInputFlag(InputFlags.RequiresFocus, value); }
        }

        /// <summary>
        /// The component's own ReadOnly setting.
        /// </summary>
        internal bool OwnReadOnly
        {
            get { return GetInputFlag(InputFlags.ReadOnly); }
            set { SetInputFlag(InputFlags.ReadOnly, value); }
        }

        /// <summary>
        /// Formatting is applied to the display texts of the list items.
        /// </summary>
        internal bool FormattingEnabled
        {
            get { return GetInputFlag(InputFlags.FormattingEnabled); }
            set { SetInputFlag(InputFlags.FormattingEnabled, value); }
        }

        /// <summary>
        /// The list items must be built again from the bound list.
        /// </summary>
        internal bool ItemsDirty
        {
            get { return GetInputFlag(InputFlags.ItemsDirty); }
            set { SetInputFlag(InputFlags.ItemsDirty, value); }
        }

        /// <summary>
        /// The drop-down shows a grip to resize it (and keeps open while it is dragged).
        /// </summary>
        internal bool GripHandleVisible
        {
            get { return GetInputFlag(InputFlags.GripHandleVisible); }
            set { SetInputFlag(InputFlags.GripHandleVisible, value); }
        }

        /// <summary>
        /// The compact (menu) parts are shown; set once the element has switched to its menu
        /// look.
        /// </summary>
        internal bool ElementsShown
        {
            get { return GetInputFlag(InputFlags.ElementsShown); }
            set { SetInputFlag(InputFlags.ElementsShown, value); }
        }

        /// <summary>
        /// The element draws its focus frame (<see cref="DrawFocusRectangle"/>) also while the
        /// panel itself does not have the input focus.
        /// </summary>
        internal bool DrawsCustomFocus
        {
            get { return GetInputFlag(InputFlags.DrawsCustomFocus); }
            set { SetInputFlag(InputFlags.DrawsCustomFocus, value); }
        }

        /// <summary>
        /// The last validation of the element's value passed.
        /// </summary>
        internal bool Validated
        {
            get { return GetInputFlag(InputFlags.Validated); }
            set { SetInputFlag(InputFlags.Validated, value); }
        }

        /// <summary>
        /// A validation was cancelled, so the next one runs even without a new edit.
        /// </summary>
        internal bool IsValidationPending
        {
            get { return GetInputFlag(InputFlags.ValidationPending); }
            set { SetInputFlag(InputFlags.ValidationPending, value); }
        }

        /// <summary>
        /// The user changed the value since it was last committed.
        /// </summary>
        internal bool IsValueChanged
        {
            get { return GetInputFlag(InputFlags.ValueChanged); }
            set { SetInputFlag(InputFlags.ValueChanged, value); }
        }

        /// <summary>
        /// The text is being set by the program, so text changes are not user edits.
        /// </summary>
        internal bool IsSettingEdit
        {
            get { return GetInputFlag(InputFlags.SettingEdit); }
            set { SetInputFlag(InputFlags.SettingEdit, value); }
        }

        /// <summary>
        /// The element's editor has the keyboard focus (the box shows its active look).
        /// </summary>
        internal bool HasFocus
        {
            get { return GetInputFlag(InputFlags.HasFocus); }
            set { SetInputFlag(InputFlags.HasFocus, value); }
        }

        /// <summary>
        /// The focus came with a mouse press in the editor, so the initial selection is applied
        /// when the button is released.
        /// </summary>
        internal bool DeferredFocusSelect
        {
            get { return GetInputFlag(InputFlags.DeferredFocusSelect); }
            set { SetInputFlag(InputFlags.DeferredFocusSelect, value); }
        }

        /// <summary>
        /// Focus changes of the editor are ignored: the element is not on a live panel, or its
        /// editor is being moved.
        /// </summary>
        internal bool IsFocusLocked
        {
            get
            {
                if (GetInputFlag(InputFlags.FocusLocked))
                {
                    return true;
                }
                Control host = HostControl;
                return host == null || host.IsDisposed || host.Disposing;
            }
            set { SetInputFlag(InputFlags.FocusLocked, value); }
        }

        /// <summary>
        /// Set while the component moves the focus from its hosted control to its element, so
        /// the focus events that this raises are not handled again.
        /// </summary>
        internal bool SettingFocusInsideOtherControl
        {
            get { return GetInputFlag(InputFlags.SettingFocusInside); }
            set { SetInputFlag(InputFlags.SettingFocusInside, value); }
        }

        /// <summary>
        /// True while the element passes its own focus on to its editor (see
        /// <see cref="OnGotFocus"/>), so the editor's focus comes from the keyboard or the
        /// program, not from a click in it.
        /// </summary>
        internal bool IsEnter
        {
            get { return GetInputFlag(InputFlags.Entering); }
            set { SetInputFlag(InputFlags.Entering, value); }
        }

        /// <summary>
        /// An edit session is open (the element's drop-down is active).
        /// </summary>
        internal bool IsEditing
        {
            get { return GetInputFlag(InputFlags.Editing); }
            set { SetInputFlag(InputFlags.Editing, value); }
        }

        /// <summary>
        /// The committed value is empty (null).
        /// </summary>
        internal bool NullableValue
        {
            get { return GetInputFlag(InputFlags.NullableValue); }
            set { SetInputFlag(InputFlags.NullableValue, value); }
        }

        /// <summary>
        /// The editor text shows the selected item.
        /// </summary>
        internal bool IsTextSynced
        {
            get { return GetInputFlag(InputFlags.TextSynced); }
            set { SetInputFlag(InputFlags.TextSynced, value); }
        }

        /// <summary>
        /// The current selection comes from auto-completion.
        /// </summary>
        internal bool IsAutoComplete
        {
            get { return GetInputFlag(InputFlags.AutoComplete); }
            set { SetInputFlag(InputFlags.AutoComplete, value); }
        }

        /// <summary>
        /// The editor is wired for suggestion lists.
        /// </summary>
        internal bool IsAutoString
        {
            get { return GetInputFlag(InputFlags.AutoString); }
            set { SetInputFlag(InputFlags.AutoString, value); }
        }

        /// <summary>
        /// The editor's suggestion list is in use.
        /// </summary>
        internal bool IsUpdatedAutoString
        {
            get { return GetInputFlag(InputFlags.UpdatedAutoString); }
            set { SetInputFlag(InputFlags.UpdatedAutoString, value); }
        }

        /// <summary>
        /// The list items are being built.
        /// </summary>
        internal bool IsEnsuringItems
        {
            get { return GetInputFlag(InputFlags.EnsuringItems); }
            set { SetInputFlag(InputFlags.EnsuringItems, value); }
        }

        /// <summary>
        /// The list of items matches the component's items.
        /// </summary>
        internal bool IsItemListValid
        {
            get { return GetInputFlag(InputFlags.ItemListValid); }
            set { SetInputFlag(InputFlags.ItemListValid, value); }
        }

        /// <summary>
        /// The element is shown as a bar (a header in a menu).
        /// </summary>
        internal bool InBar
        {
            get { return GetInputFlag(InputFlags.InBar); }
            set { SetInputFlag(InputFlags.InBar, value); }
        }

        /// <summary>
        /// The enabled state the component asks for; the element may be narrower (no data).
        /// </summary>
        internal bool ElementEnabled
        {
            get { return GetInputFlag(InputFlags.ElementEnabled); }
            set { SetInputFlag(InputFlags.ElementEnabled, value); }
        }

        /// <summary>
        /// The element's text can be typed in (a combo box in DropDown style); otherwise a value
        /// is only picked from the list.
        /// </summary>
        internal bool IsEditable
        {
            get { return GetInputFlag(InputFlags.Editable); }
            set { SetInputFlag(InputFlags.Editable, value); }
        }

        /// <summary>
        /// A change of the selected item moves the position of the bound list.
        /// </summary>
        internal bool UpdateListPosition
        {
            get { return GetInputFlag(InputFlags.UpdateListPosition); }
            set { SetInputFlag(InputFlags.UpdateListPosition, value); }
        }

        /// <summary>
        /// The element can take the focus.
        /// </summary>
        internal new virtual bool Focusable
        {
            get { return base.Focusable; }
            set { base.Focusable = value; }
        }

        #endregion

        #region Error and tooltips

        /// <summary>
        /// The error text of the element's value; a non-empty text frames the element.
        /// </summary>
        internal string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    Control host = HostControl;
                    if (host != null)
                    {
                        host.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// True while there is an error text; setting false clears it.
        /// </summary>
        internal bool HasError
        {
            get { return _errorMessage.Length > 0; }
            set
            {
                if (!value)
                {
                    ErrorMessage = string.Empty;
                }
            }
        }

        /// <summary>
        /// The full text of a text part that was cut to fit; empty when everything fits.
        /// </summary>
        internal string AutoToolTipText
        {
            get { return _autoToolTipText; }
            set { _autoToolTipText = value ?? string.Empty; }
        }

        /// <summary>
        /// The tooltip of the hot part that has one of its own, or else the full text of a text
        /// that was cut.
        /// </summary>
        internal string ToolTippedText
        {
            get
            {
                IToolTipElement part = FindToolTipPart(this) as IToolTipElement;
                if (part != null)
                {
                    string text = part.ToolTipText;
                    if (!string.IsNullOrEmpty(text))
                    {
                        return text;
                    }
                }
                return _autoToolTipText;
            }
        }

        /// <summary>
        /// On hover, the hot part's tooltip or the cut text comes first, as in ShowToolTip.
        /// </summary>
        internal override string HoverToolTipText
        {
            get
            {
                string text = ToolTippedText;
                return text.Length != 0 ? text : ToolTipText;
            }
        }

        private static Element FindToolTipPart(Element element)
        {
            if (element.HasChildren)
            {
                foreach (Element child in element.Children)
                {
                    if (child.Visible && !(child is XInputElement))
                    {
                        if (child is IToolTipElement && child.IsHot)
                        {
                            return child;
                        }
                        Element found = FindToolTipPart(child);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }

        #endregion

        #region Style

        /// <summary>
        /// Gives the element and its parts their styles from the panel's style builder. The base
        /// takes the component's spread style.
        /// </summary>
        internal virtual void ApplyStyle(InputPanelStyleBuilder builder)
        {
            ResetStyle();
            Style = _component.StyleFactory.GetElementStyle(this, builder[XCoreStyles.SpreadContents]);
        }

        /// <summary>
        /// Clears the styles of the element's parts (not of the elements of other components it
        /// holds), so that nothing of a previous look is left before the styles are applied
        /// again.
        /// </summary>
        internal void ResetStyle()
        {
            Style = null;
            ResetStyle(this);
        }

        private static void ResetStyle(Element element)
        {
            if (element.HasChildren)
            {
                foreach (Element child in element.Children)
                {
                    if (!(child is XInputElement))
                    {
                        child.Style = null;
                        ResetStyle(child);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the styles again from the panel's current style builder, after a property that
        /// the styles depend on has changed. Nothing happens before the panel has built its
        /// styles: they are applied then.
        /// </summary>
        internal void ReapplyTheme()
        {
            C1InputPanel panel = _component.InputPanel;
            if (panel == null)
            {
                return;
            }
            InputPanelStyleBuilder builder = panel.StyleBuilder;
            if (builder == null || builder.CurrentStyle == null)
            {
                return;
            }
            ApplyStyle(builder);
            SetDirty();
        }

        /// <summary>
        /// Repaints the element after a change of its state (the hot or pressed state of one of
        /// its parts, the focus of its editor).
        /// </summary>
        internal virtual void InvalidateElement()
        {
            Invalidate();
        }

        /// <summary>
        /// Releases what the element holds besides its tree (brushes, animations, hosted
        /// controls); called when the component is disposed.
        /// </summary>
        internal virtual void ReleaseResources()
        {
        }

        /// <summary>
        /// Returns the image to show: <paramref name="image"/> when set, otherwise the image of
        /// the panel's ImageList at <paramref name="index"/> or with <paramref name="key"/>.
        /// </summary>
        internal Image ResolveImage(Image image, int index, string key)
        {
            if (image != null)
            {
                return image;
            }
            C1InputPanel panel = _component.InputPanel;
            ImageList list = panel != null ? panel.ImageList : null;
            if (list != null)
            {
                if (index >= 0 && index < list.Images.Count)
                {
                    return list.Images[index];
                }
                if (!string.IsNullOrEmpty(key) && list.Images.ContainsKey(key))
                {
                    return list.Images[key];
                }
            }
            return null;
        }

        /// <summary>
        /// Lays the element out now (measuring with the framework's measuring graphics), so that
        /// its size can be read.
        /// </summary>
        internal void Layout()
        {
            Layout(BasePanel.MeasureGraphics);
        }

        /// <summary>
        /// Marks the element for a new layout; with <paramref name="parents"/> false only the
        /// element itself is marked (its parents and the host are left alone).
        /// </summary>
        internal void SetDirty(bool dirty, bool parents)
        {
            if (parents)
            {
                SetDirty(dirty);
            }
            else
            {
                SetFlags(ElementFlags.Dirty, dirty, false);
            }
        }

        /// <summary>
        /// Paints the element, then its focus frame while it has the focus.
        /// </summary>
        public override void Render(Graphics g, Rectangle clip)
        {
            base.Render(g, clip);
            if (Focused && Visible)
            {
                C1InputPanel panel = HostControl as C1InputPanel;
                if (panel != null && (DrawsCustomFocus || panel.ContainsFocus))
                {
                    DrawFocusRectangle(g, panel);
                }
            }
        }

        /// <summary>
        /// Draws the focus frame of the element; the base draws none (the element shows its focus
        /// through its hot look or its editor's caret).
        /// </summary>
        internal virtual void DrawFocusRectangle(Graphics g, C1InputPanel panel)
        {
        }

        /// <summary>
        /// Draws the editor underline of themes that ask for it (the TextBoxUnderLine style
        /// flag): a line along the bottom of the box, in the hot border colour while the editor
        /// has the focus.
        /// </summary>
        internal void DrawEditorUnderline(Graphics g, Rectangle clip, bool focused)
        {
            InputStyle inputStyle = CurrentInputStyle;
            if (!inputStyle.FlagSet[StyleFlag.TextBoxUnderLine] || !Visible || !IsEnabled)
            {
                return;
            }
            Rectangle r = RootElement.GetBounds(null);
            if (r.Width <= 0 || r.Height <= 0 || !r.IntersectsWith(clip))
            {
                return;
            }
            Color color = inputStyle.ColorSet[focused || HasFocus ? StyleColor.BoxHotBorder : StyleColor.BoxBorder];
            using (Pen pen = new Pen(color, focused ? 2f : 1f))
            {
                int y = r.Bottom - (focused ? 2 : 1);
                g.DrawLine(pen, r.Left, y, r.Right - 1, y);
            }
        }

        #endregion

        #region Focus

        /// <summary>
        /// Gives the element the focus of its host view (and the host the input focus); with
        /// <paramref name="scrollIntoView"/> the panel first scrolls it into view. Returns true
        /// when the element has the focus afterwards.
        /// </summary>
        internal bool Focus(bool scrollIntoView)
        {
            XView view = HostView;
            if (view == null || !IsVisible || !IsEnabled)
            {
                return false;
            }
            if (scrollIntoView)
            {
                C1InputPanel panel = view as C1InputPanel;
                if (panel != null)
                {
                    panel.XInputPanel.ScrollablePanel.ScrollIntoView(this);
                }
            }
            if (!Focused)
            {
                view.Focus(this);
            }
            else if (!view.ContainsFocus && view.CanFocus)
            {
                view.Focus();
            }
            return Focused;
        }

        /// <summary>
        /// Gives the element the focus of its host view.
        /// </summary>
        internal bool Focus()
        {
            return Focus(false);
        }

        /// <summary>
        /// True when the element or one of its parts is the focused element of its view.
        /// </summary>
        internal bool ContainsFocus
        {
            get
            {
                XView view = HostView;
                if (view == null)
                {
                    return false;
                }
                for (Element e = view.FocusedElement; e != null; e = e.Parent)
                {
                    if (e == this)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Takes the focus for a click or a mnemonic when the element can take it; returns true
        /// when it has it afterwards.
        /// </summary>
        internal bool TestKeyMatch(bool scrollIntoView)
        {
            if (!Focusable || !IsVisible || !IsEnabled)
            {
                return false;
            }
            return Focus(scrollIntoView);
        }

        /// <summary>
        /// Called when the element's editor got the focus directly (a click into it): makes the
        /// element the focused element of its view. Returns true when that was refused (a
        /// validation elsewhere was cancelled), so the editor must not take the focused state.
        /// </summary>
        internal bool DoFocusCapture()
        {
            XView view = HostView;
            if (view == null || Focused || IsEnter)
            {
                return false;
            }
            for (Element e = view.FocusedElement; e != null; e = e.Parent)
            {
                if (e == this)
                {
                    return false;
                }
            }
            view.Focus(this);
            return !Focused;
        }

        /// <summary>
        /// True while the application is not active (no active form): focus leaving the editor
        /// then is not a move to another element, and edit state is kept.
        /// </summary>
        internal bool IsApplicationInactive
        {
            get { return Form.ActiveForm == null; }
        }

        /// <summary>
        /// Passes the focus on to the hosted control, marking it as entered from the element.
        /// </summary>
        public override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Control control = HostedControl;
            if (control != null && control.CanFocus && !control.Focused)
            {
                IsEnter = true;
                try
                {
                    control.Focus();
                }
                finally
                {
                    IsEnter = false;
                }
            }
            InvalidateElement();
        }

        public override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            InvalidateElement();
        }

        /// <summary>
        /// Raises the component's Validating event.
        /// </summary>
        public override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            _component.DoOnValidating(e);
        }

        /// <summary>
        /// Raises the component's Validated event.
        /// </summary>
        public override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            _component.DoOnValidated(e);
        }

        /// <summary>
        /// Validates the element's value through the component's Validating event; with
        /// <paramref name="raiseValidated"/> the Validated event follows a passed validation.
        /// Returns false when a handler cancelled.
        /// </summary>
        internal bool ValidateValue(bool raiseValidated)
        {
            Validated = true;
            CancelEventArgs args = new CancelEventArgs(false);
            _component.DoOnValidating(args);
            if (args.Cancel)
            {
                Validated = false;
                return false;
            }
            if (raiseValidated)
            {
                _component.DoOnValidated(EventArgs.Empty);
            }
            return true;
        }

        /// <summary>
        /// Discards a pending edit; the base has none.
        /// </summary>
        internal virtual void CancelEdit()
        {
        }

        /// <summary>
        /// Rebuilds what the element derives from its format (the edit fields of a date or time
        /// picker) after the format or the culture changed; the base has nothing to rebuild.
        /// </summary>
        internal virtual void ResetFormat()
        {
        }

        /// <summary>
        /// Enables or disables a hosted control along with its element.
        /// </summary>
        internal static void SetControlEnabled(Control control, bool enabled)
        {
            if (control != null && control.Enabled != enabled)
            {
                control.Enabled = enabled;
            }
        }

        #endregion

        #region Mouse and keyboard

        /// <summary>
        /// The element's action after a click on it: the base closes the drop-downs of the menus
        /// the component sits in.
        /// </summary>
        internal virtual void OnClick()
        {
            for (InputComponent owner = _component.Owner; owner != null; owner = owner.Owner)
            {
                InputElementBase menu = owner.XInputElement as InputElementBase;
                if (menu != null && menu.IsDroppedDown)
                {
                    menu.IsDroppedDown = false;
                }
            }
        }

        /// <summary>
        /// Raises the component's DoubleClick event.
        /// </summary>
        public override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            _component.DoOnDoubleClick(true);
        }

        /// <summary>
        /// Turns the mouse wheel into a value step; returns true when the element used it. The
        /// base does not.
        /// </summary>
        internal virtual bool HandleMouseWheel(MouseEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// Passes a mouse press in the hosted control <paramref name="source"/> to the panel, in
        /// the panel's coordinates, as if the panel had got it.
        /// </summary>
        internal void RaisePanelMouseDown(MouseEventArgs e, Control source)
        {
            C1InputPanel panel = _component.InputPanel;
            if (panel != null)
            {
                panel.HandleComponentMouseDown(_component, ToPanel(panel, e, source));
            }
        }

        /// <summary>
        /// Passes a mouse move in the hosted control to the panel.
        /// </summary>
        internal void RaisePanelMouseMove(MouseEventArgs e, Control source)
        {
            C1InputPanel panel = _component.InputPanel;
            if (panel != null)
            {
                panel.HandleComponentMouseMove(_component, ToPanel(panel, e, source));
                // The pointer is over the hosted control, not the panel: it carries the tooltip.
                string text = _component.IsToolTipEnabled ? HoverToolTipText : string.Empty;
                if (source != null && panel.GetToolTip(source) != text)
                {
                    panel.SetToolTip(source, text);
                }
            }
        }

        /// <summary>
        /// Passes a mouse release in the hosted control to the panel.
        /// </summary>
        internal void RaisePanelMouseUp(MouseEventArgs e, Control source)
        {
            C1InputPanel panel = _component.InputPanel;
            if (panel != null)
            {
                panel.HandleComponentMouseUp(_component, ToPanel(panel, e, source));
            }
        }

        private static MouseEventArgs ToPanel(C1InputPanel panel, MouseEventArgs e, Control source)
        {
            Point p = e.Location;
            if (source != null && source != panel)
            {
                p = panel.PointToClient(source.PointToScreen(p));
            }
            return new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta);
        }

        /// <summary>
        /// Makes <paramref name="item"/> the one hot item of the open menus: the item that was
        /// hot before goes cold. Null clears the tracking (and the old item's hot state).
        /// </summary>
        internal static void SetLastHot(XInputElement item)
        {
            XInputElement last = s_lastHot;
            if (last != null && last != item && !(last is InputElementBase && ((InputElementBase)last).IsDroppedDown))
            {
                last.IsHot = false;
            }
            s_lastHot = item;
        }

        #endregion

        #region Mnemonics

        /// <summary>
        /// True when <paramref name="charCode"/> is the element's mnemonic; the base has none.
        /// </summary>
        internal virtual bool IsMnemonicMatch(char charCode)
        {
            return false;
        }

        /// <summary>
        /// Acts on the element's mnemonic: the base takes the focus, or passes it on to the
        /// neighbours (<see cref="MatchesMnemonicInGroup"/>) when the element cannot take it.
        /// Returns true when the key was used.
        /// </summary>
        internal virtual bool ProcessMnemonic(char charCode)
        {
            return TestKeyMatch(true) || MatchesMnemonicInGroup(charCode);
        }

        /// <summary>
        /// Passes a mnemonic on to the neighbouring elements (a label gives the focus to the item
        /// beside it); returns true when one took it. The base does not.
        /// </summary>
        internal virtual bool MatchesMnemonicInGroup(char charCode)
        {
            return false;
        }

        #endregion
    }
}

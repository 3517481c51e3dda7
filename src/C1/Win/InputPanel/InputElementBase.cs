using System;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.InputPanel
{
    /// <summary>
    /// The element of a component with a drop-down (combo box, date picker, menu, split button):
    /// it owns the drop-down button (<see cref="DropDownElement"/>), the element tree shown in
    /// the drop-down (<see cref="DropPanel"/>) and the popup form that shows it
    /// (<see cref="PopupForm"/>), and opens and closes them.
    /// </summary>
    public class InputElementBase : XInputElement, IPopupOwner
    {
        private ContentPanel _dropDownElement;
        private DropDownBase _dropPanel;
        private PopupFormBase _popupForm;
        private bool _droppedDown;
        private bool _hasDropDown = true;
        private bool _closingByKeyboard;
        private bool _openingByKeyboard;
        private bool _popupFocusing;
        private int _closedTicks = unchecked(Environment.TickCount - 100000);

        /// <summary>
        /// Set by an element whose box is docked to fill its content panel.
        /// </summary>
        internal bool _isDockFill;

        /// <summary>
        /// Set by an element whose box fills the component's cell.
        /// </summary>
        internal bool _isFill;

        internal InputElementBase(InputComponent component)
            : base(component)
        {
        }

        /// <summary>
        /// Creates the drop-down button before the subclass builds its parts around it.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            _dropDownElement = CreateDropDownElement();
        }

        #region Parts

        /// <summary>
        /// The part that opens the drop-down when clicked (the arrow button of a combo box, the
        /// whole item of a menu).
        /// </summary>
        internal ContentPanel DropDownElement
        {
            get { return _dropDownElement; }
        }

        /// <summary>
        /// The element tree shown in the drop-down; created on first use.
        /// </summary>
        internal DropDownBase DropPanel
        {
            get
            {
                if (_dropPanel == null)
                {
                    _dropPanel = CreateDropDown();
                }
                return _dropPanel;
            }
        }

        /// <summary>
        /// The popup form that shows the drop-down; null until the drop-down is first prepared.
        /// </summary>
        internal PopupFormBase PopupForm
        {
            get
            {
                if (_popupForm != null && _popupForm.IsDisposed)
                {
                    _popupForm = null;
                }
                return _popupForm;
            }
        }

        /// <summary>
        /// Creates the drop-down button; the base makes a plain one.
        /// </summary>
        internal virtual ContentPanel CreateDropDownElement()
        {
            return new ContentPanel(this);
        }

        /// <summary>
        /// Creates the element tree of the drop-down; the base has none.
        /// </summary>
        internal virtual DropDownBase CreateDropDown()
        {
            return null;
        }

        /// <summary>
        /// Creates the popup form of the drop-down; the base has none.
        /// </summary>
        internal virtual PopupFormBase CreatePopupForm()
        {
            return null;
        }

        #endregion

        #region State

        /// <summary>
        /// The element has a drop-down to open; when false, the drop-down stays closed.
        /// </summary>
        internal bool HasDropDown
        {
            get { return _hasDropDown; }
            set { _hasDropDown = value; }
        }

        /// <summary>
        /// True while the drop-down is open; setting it opens or closes it.
        /// </summary>
        internal bool IsDroppedDown
        {
            get { return _droppedDown; }
            set
            {
                if (value)
                {
                    ShowDropDown();
                }
                else
                {
                    HideDropDown();
                }
            }
        }

        /// <summary>
        /// The element shows as pressed while its drop-down is open.
        /// </summary>
        public override bool Pressed
        {
            get { return _droppedDown; }
        }

        /// <summary>
        /// The drop-down opens beside the element rather than below it (a submenu).
        /// </summary>
        internal virtual bool IsOutside
        {
            get { return false; }
        }

        /// <summary>
        /// True within a short time after the drop-down closed: a mouse press that dismissed the
        /// popup must not open it again at once.
        /// </summary>
        internal bool IsJustClosed
        {
            get { return unchecked(Environment.TickCount - _closedTicks) < SystemInformation.DoubleClickTime / 2; }
        }

        /// <summary>
        /// Set while the drop-down is closed from the keyboard; the focus then returns to the
        /// element.
        /// </summary>
        internal bool ClosingByKeyboard
        {
            get { return _closingByKeyboard; }
            set { _closingByKeyboard = value; }
        }

        /// <summary>
        /// Set while the drop-down is opened from the keyboard.
        /// </summary>
        internal bool IsOpeningByKeyboard
        {
            get { return _openingByKeyboard; }
            set { _openingByKeyboard = value; }
        }

        /// <summary>
        /// Set while the popup is shown or closed, when the focus moves between the editor and
        /// the popup; the editor ignores those focus changes.
        /// </summary>
        internal bool IsPopupFocusing
        {
            get { return _popupFocusing; }
            set { _popupFocusing = value; }
        }

        #endregion

        #region Drop-down

        /// <summary>
        /// Makes the drop-down ready to show: creates its parts and gives them the panel's
        /// styles.
        /// </summary>
        internal virtual void PrepareDropDown()
        {
            DropDownBase dropPanel = DropPanel;
            if (PopupForm == null && dropPanel != null)
            {
                _popupForm = CreatePopupForm();
            }
            PopupFormBase popup = PopupForm;
            if (popup != null)
            {
                popup.ApplyInputPanelStyle();
            }
            else
            {
                ApplyPopupStyle();
            }
        }

        /// <summary>
        /// Gives the drop-down's element tree the panel's current styles.
        /// </summary>
        internal void ApplyPopupStyle()
        {
            DropDownBase dropPanel = DropPanel;
            C1InputPanel panel = InputComponent.InputPanel;
            InputPanelStyleBuilder builder = panel != null ? panel.StyleBuilder : null;
            if (dropPanel != null && builder != null && builder.CurrentStyle != null)
            {
                dropPanel.ApplyStyle(builder);
                // Its panel style sets no background: the drop-down shows the style's own one.
                Style style = dropPanel.Style;
                if (style != null && style.BackColor.IsEmpty && style.BackBrushProvider == null)
                {
                    style = style.Clone();
                    style.BackColor = builder.CurrentStyle.ColorSet[StyleColor.DropDownBackground];
                    dropPanel.Style = style;
                }
            }
        }

        #region IPopupOwner

        DropDownBase IPopupOwner.DropPanel
        {
            get { return DropPanel; }
        }

        bool IPopupOwner.IsOutside
        {
            get { return IsOutside; }
        }

        bool IPopupOwner.IsDroppedDown
        {
            get { return IsDroppedDown; }
            set { IsDroppedDown = value; }
        }

        Element IPopupOwner.PopupAnchor
        {
            get { return RootElement; }
        }

        void IPopupOwner.ApplyPopupStyle()
        {
            ApplyPopupStyle();
        }

        #endregion

        /// <summary>
        /// Opens the drop-down under (or, for <see cref="IsOutside"/>, beside) the element.
        /// </summary>
        internal virtual void ShowDropDown()
        {
            if (_droppedDown || !_hasDropDown || !IsEnabled || !IsVisible || HostControl == null)
            {
                return;
            }
            PrepareDropDown();
            PopupFormBase popup = PopupForm;
            if (popup == null)
            {
                return;
            }
            _droppedDown = true;
            _popupFocusing = true;
            try
            {
                popup.ShowPopup();
            }
            finally
            {
                _popupFocusing = false;
            }
            if (!popup.IsOpen)
            {
                _droppedDown = false;
                return;
            }
            OnActivate();
            RefreshLayout();
        }

        /// <summary>
        /// Closes the drop-down; when it is closed from the keyboard the focus returns to the
        /// element.
        /// </summary>
        internal virtual void HideDropDown()
        {
            if (!_droppedDown)
            {
                return;
            }
            _droppedDown = false;
            PopupFormBase popup = _popupForm;
            _popupFocusing = true;
            try
            {
                if (popup != null && popup.IsOpen)
                {
                    popup.CloseSelf();
                }
            }
            finally
            {
                _popupFocusing = false;
            }
            _closedTicks = Environment.TickCount;
            OnDeactivate();
            OnDetach();
            if (_closingByKeyboard)
            {
                Focus(false);
            }
            RefreshState();
        }

        /// <summary>
        /// Called once the drop-down is open; the base repaints the element.
        /// </summary>
        internal virtual void OnActivate()
        {
            InvalidateElement();
        }

        /// <summary>
        /// Called once the drop-down has closed; the base repaints the element.
        /// </summary>
        internal virtual void OnDeactivate()
        {
            InvalidateElement();
        }

        /// <summary>
        /// Called when the element lets go of its closed drop-down; the base clears the hot look
        /// of the drop-down's items.
        /// </summary>
        internal virtual void OnDetach()
        {
            DropDownBase dropPanel = _dropPanel;
            if (dropPanel != null)
            {
                ElementList items = dropPanel.GetElements();
                if (items != null)
                {
                    foreach (Element item in items)
                    {
                        item.IsHot = false;
                    }
                }
            }
        }

        /// <summary>
        /// Brings the state of the element up to date after the drop-down has closed: the
        /// button's hot look follows the mouse again.
        /// </summary>
        internal virtual void RefreshState()
        {
            if (_dropDownElement != null)
            {
                _dropDownElement.IsHot = InputUtil.IsElementHot(_dropDownElement);
                _dropDownElement.IsPressed = false;
            }
            InvalidateElement();
        }

        /// <summary>
        /// Brings the look of the element up to date after the drop-down has opened.
        /// </summary>
        internal virtual void RefreshLayout()
        {
            if (_dropDownElement != null)
            {
                _dropDownElement.Invalidate();
            }
            InvalidateElement();
        }

        /// <summary>
        /// Switches the element to its compact (menu) parts.
        /// </summary>
        protected virtual void ShowElements()
        {
            ElementsShown = true;
        }

        /// <summary>
        /// Closes the drop-down and lets go of it when the component goes away.
        /// </summary>
        internal override void ReleaseResources()
        {
            base.ReleaseResources();
            HideDropDown();
            if (_popupForm != null)
            {
                _popupForm.Dispose();
                _popupForm = null;
            }
            _dropPanel = null;
        }

        #endregion
    }
}

/*
 * Turns mouse input on a ButtonItem's button into clicks and keeps the editor's pressed, hot and
 * checked state in step. A left press records the earlier pressed state, and the press follows the
 * pointer while the button is held. Release over the element runs PerformAction, while release
 * elsewhere restores the earlier state. In toggle mode isChecked is kept separately and flipped
 * per click; otherwise pressed doubles as checked.
 */
using C1.Framework;
using System;
using System.Windows.Forms;

namespace C1.Win.InputPanel
{
    internal class InputEditorButton : InputComponentPanel
    {
        private ButtonItem editor;

        /// <summary>
        /// Set only between a clickable left press and its release; OnMouseMove and OnMouseUp act
        /// only while it is set.
        /// </summary>
        private bool isMouseDown;

        /// <summary>
        /// Pressed state before the current press, restored when the button is released away from
        /// the element.
        /// </summary>
        private bool wasPressed;

        private bool isChecked;

        private bool isToggleMode;

        internal InputEditorButton(ButtonItem editor) : base(editor.InputComponent)
        {
            this.editor = editor;
        }

        internal ButtonItem Editor
        {
            get { return this.editor; }
        }

        internal bool IsToggleMode
        {
            get { return this.isToggleMode; }
            set { this.isToggleMode = value; }
        }

        internal bool IsChecked
        {
            get
            {
                // Outside toggle mode and when editor.IsDesignMode is false, the checked state is the
                // pressed state.
                if (!this.IsToggleMode && !this.editor.IsDesignMode) return base.IsPressed;
                return this.isChecked;
            }
            set
            {
                if (this.IsToggleMode)
                {
                    if (this.isChecked != value)
                    {
                        this.isChecked = value;
                        // When editor.ElementsShown is set, the toggle image cell shows the checked state;
                        // otherwise this element is repainted.
                        if (this.editor.ElementsShown) this.editor.ToggleImageCell.IsPressed = value;
                                 else base.Invalidate();
                        this.editor.InputButton.RaiseCheckedChanged();
                    }
                }
                else if (this.editor.IsDesignMode)
                {
                    this.isChecked = value;
                }
            }
        }

        /// <summary>
        /// While the editor has focus, the element keeps its hot look after the mouse leaves.
        /// </summary>
        public override void OnMouseLeave(EventArgs e)
        {
            if (!this.editor.Focused) base.IsHot = false;
        }

        public override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && this.IsClickable())
            {
                this.isMouseDown = true;
                this.wasPressed = base.IsPressed;
                base.IsPressed = true;
            }
        }

        public override void OnMouseMove(MouseEventArgs e)
        {
            if (this.isMouseDown) base.IsPressed = InputUtil.IsElementHot(this);
        }

        public override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && this.isMouseDown)
            {
                this.isMouseDown = false;
                if (InputUtil.IsElementHot(this))
                {
                    this.editor.TestKeyMatch(true);
                    this.PerformAction();
                    base.IsPressed = false;
                }
                else
                {
                    base.IsPressed = this.wasPressed;
                }
            }
        }

        /// <summary>
        /// Acts only when clickable, and only when elements are shown, when the editor does not
        /// need focus, or when it already has focus. A toggle flips IsChecked. When elements are
        /// not shown, the pressed and hot looks are cleared before the click, and hot is recomputed
        /// afterwards unless the component has been disposed.
        /// </summary>
        protected override void PerformAction()
        {
            if (this.IsClickable())
            {
                if (this.editor.ElementsShown || !this.editor.RequiresFocus || this.editor.Focused)
                {
                    if (this.IsToggleMode) IsChecked = !IsChecked;
                    else if (!this.editor.ElementsShown) base.IsPressed = false;
                    if (!this.editor.ElementsShown) base.IsHot = false;
                    this.editor.OnClick();
                    if (!this.editor.ElementsShown && !this.editor.InputComponent.IsDisposed) base.IsHot = this.editor.Focused || InputUtil.IsElementHot(this);
                }
            }
        }

        /// <summary>
        /// A pressed change is copied to the editor, which is then repainted; outside toggle mode
        /// it also raises CheckedChanged, because pressed then stands for checked. A hot change
        /// repaints the editor's element.
        /// </summary>
        protected override void OnStateChanged(Element.ElementFlags changed)
        {
            if (this.editor != null)
            {
                if (base.IsPressed ^ (changed & Element.ElementFlags.IsPressed) == Element.ElementFlags.IsPressed)
                {
                    this.editor.IsPressed = base.IsPressed;
                    this.editor.Invalidate();
                    if (!this.IsToggleMode) this.editor.InputButton.RaiseCheckedChanged();
                }

                if (base.IsHot ^ (changed & Element.ElementFlags.IsHot) == Element.ElementFlags.IsHot) this.editor.InvalidateElement();
            }
        }
    }
}

using System;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;

/// <summary>
/// The drop-down button of an <see cref="InputElementBase"/>: a panel that opens or closes
/// its owner's drop-down when it is clicked or committed from the keyboard.
/// </summary>
internal class ContentPanel : InputComponentPanel
{
    private InputElementBase _source;
    private bool _byMouse;

    internal ContentPanel(InputElementBase source)
        : base(source.InputComponent)
    {
        _source = source;
    }

    /// <summary>
    /// The element whose drop-down this panel opens.
    /// </summary>
    internal InputElementBase Source
    {
        get { return _source; }
    }

    /// <summary>
    /// Opens the owner's drop-down, or closes it when it is open.
    /// </summary>
    internal virtual void Commit()
    {
        if (_source.IsDroppedDown)
        {
            _source.IsDroppedDown = false;
            return;
        }
        bool byKeyboard = !_byMouse;
        if (!byKeyboard && _source.IsJustClosed)
        {
            return;
        }
        bool wasOpening = _source.IsOpeningByKeyboard;
        if (byKeyboard)
        {
            _source.IsOpeningByKeyboard = true;
        }
        try
        {
            _source.IsDroppedDown = true;
        }
        finally
        {
            _source.IsOpeningByKeyboard = wasOpening;
        }
    }

    protected override void PerformAction()
    {
        if (IsClickable())
        {
            Commit();
        }
    }

    /// <summary>
    /// A left press opens (or closes) the drop-down.
    /// </summary>
    public override void OnMouseDown(MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left && IsEnabled)
        {
            _byMouse = true;
            try
            {
                ExecuteAction();
            }
            finally
            {
                _byMouse = false;
            }
        }
    }
}

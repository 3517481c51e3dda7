namespace C1.Win.InputPanel;
using C1.Framework;


/// <summary>
/// Represents an X implementation of the <see cref="InputSeparator"/> UI element.
/// </summary>
internal class XInputSeparator : XInputElement
{

    #region Initialization

    internal XInputSeparator( InputSeparator inputSeparator )
        : base( inputSeparator )
    {
    }

    /// <summary>
    /// Initializes the members of this instance.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        // A separator never takes focus.
        base.Focusable = false;

        _panel = new RowPanel();
        this.Children.Add( _panel );
    }

    #endregion

    #region Internal Properties

    /// <summary>
    /// Gets or sets element height.
    /// </summary>
    internal override int ElementHeight
    {
        get
        {
            // -1 means the height is sized automatically.
            return _panel.AutoHeight ? -1 : _panel.Height;
        }
        set
        {
            _panel.Height = value;
        }
    }

    /// <summary>
    /// Gets or sets element width.
    /// </summary>
    internal override int ElementWidth
    {
        get
        {
            return _panel.AutoWidth ? -1 : _panel.Width;
        }
        set
        {
            _panel.Width = value;
        }
    }

    /// <summary>
    /// Gets the main element.
    /// </summary>
    internal override Element ContentElement
    {
        get
        {
            return _panel;
        }
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Update this element with specified style.
    /// </summary>
    /// <param name="style">The <see cref="InputPanelStyleBuilder"/> object.</param>
    internal override void ApplyStyle( InputPanelStyleBuilder style )
    {
        ResetStyle();

        var factory = InputComponent.StyleFactory;

        // As a menu item the separator uses a fixed height of 3, scaled by zoom, and a width of
        // -1.
        if ( IsMenuItem )
        {
            base.Style = style[ XCoreStyles.SpreadContents ];
            _panel.Style = style[ XMenuStyles.ItemSeparator ];
            this.Height = style.ZoomValue( 3 );
            this.Width = -1;
        }
        else
        {
            // Outside menus it gets its own style built from middle-aligned contents. The menu
            // layout above uses the shared style directly.
            base.Style = factory.GetElementStyle( this, style[ XCoreStyles.MiddleAlignedContents ] );
            _panel.Style = style[ XElementStyles.InputSeparator ];
        }
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Called when the user clicks this element.
    /// </summary>
    /// <param name="e">Additional event data.</param>
    public override void OnClick( System.EventArgs e )
    {
        // A click is passed to the component; the base handler is not called.
        InputComponent.DoOnClick( true );
    }

    #endregion

    #region Private Fields

    private RowPanel _panel;

    #endregion
}

using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// The base class of every component of a <see cref="C1InputPanel"/>. A component is not a
	/// control: it owns an element (<see cref="XInputElement"/>) in the panel's element tree, holds
	/// its layout, binding and common settings, and raises its events when its element reports
	/// user input.
	/// </summary>
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	[DefaultEvent("Click")]
	public abstract class InputComponent : Component, IBindableComponent, IInputComponent
	{
		#region Fields

		private C1InputPanel _inputPanel;
		private InputComponent _owner;
		private InputComponentCollection _collection;
		private XInputElement _element;
		private StyleFactory _styleFactory;

		private string _name = string.Empty;
		private string _text = string.Empty;
		private bool _enabled = true;
		private Visibility _visibility = Visibility.Visible;

		private BreakType _break;
		private int? _width;
		private int _height = -1;
		private int? _elementWidth;
		private int? _elementHeight;
		private InputContentAlignment _horizontalAlign = InputContentAlignment.NotSet;
		private InputContentAlignment _verticalAlign = InputContentAlignment.NotSet;
		private int _columnIndex;
		private int _columnSpan = 1;
		private int _rowIndex;
		private int _rowSpan = 1;
		private Padding _padding = Padding.Empty;
		private bool _fontPadding;
		private bool _autoAdjustWidth;

		/// <summary>
		/// The data source set through <see cref="DataSource"/>. Components that navigate a list
		/// keep their own source here as well.
		/// </summary>
		internal object dataSource;

		/// <summary>
		/// The list member of the data source, for components that navigate a list rather than
		/// bind one field (the data navigator).
		/// </summary>
		internal string dataMember = string.Empty;

		private string _dataField = string.Empty;

		/// <summary>
		/// The bindings of the component. Created on the first read of <see cref="DataBindings"/>,
		/// so null means that the component has never been bound.
		/// </summary>
		internal ControlBindingsCollection dataBindings;

		private bool _disableOnNoData;
		private Binding _fieldBinding;
		private BindingManagerBase _bindingManager;
		private BindingContext _bindingContext;

		private bool _isDisposed;
		private bool _routingMouseDown;

		#endregion

		#region Construction

		/// <summary>
		/// Creates the component with its element and, for components that hold others, its item
		/// collection.
		/// </summary>
		protected InputComponent()
		{
			_break = DefaultBreakType;
			CreateInputElement();
			_element.BreakType = _break;
			CreateItems();
		}

		/// <summary>
		/// Creates the element of the component and assigns it to <see cref="XInputElement"/>.
		/// Called once from the constructor.
		/// </summary>
		internal abstract void CreateInputElement();

		/// <summary>
		/// Creates the collection of components held by this one. Called once from the
		/// constructor, after the element exists.
		/// </summary>
		internal virtual void CreateItems()
		{
		}

		/// <summary>
		/// Empties the collection of components held by this one. Called on disposal.
		/// </summary>
		internal virtual void ClearItems()
		{
		}

		/// <summary>
		/// Called by the collection when a new component has been created and added in the
		/// designer, so it can give itself a starting text or setup.
		/// </summary>
		/// <param name="collection"><see cref="InputComponentCollection"/> object this component has been added to.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void InitializeNewItem(InputComponentCollection collection)
		{
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public abstract NewItemType GetItemType();

		/// <summary>
		/// Releases the component: it leaves its collection, drops its items and its bindings, and
		/// raises no more events.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && !_isDisposed)
			{
				if (_collection != null)
				{
					_collection.Remove(this);
				}
				ClearItems();
				SetFieldBinding(null);
				if (dataBindings != null)
				{
					dataBindings.Clear();
				}
				_element.ReleaseResources();
				_isDisposed = true;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets a value indicating whether the component has been disposed.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsDisposed
		{
			get { return _isDisposed; }
		}

		#endregion

		#region Element and panel

		/// <summary>
		/// Gets the element that shows this component in the panel's element tree.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public XInputElement XInputElement
		{
			get { return _element; }
			internal set { _element = value; }
		}

		/// <summary>
		/// Gets the <see cref="C1InputPanel"/> that hosts the component, or null while it is on
		/// no panel.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1InputPanel InputPanel
		{
			get { return _inputPanel; }
		}

		/// <summary>
		/// The component whose collection holds this one (a menu, a combo box, a layout panel);
		/// null for a component in the panel's own Items or in no collection.
		/// </summary>
		internal InputComponent Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// The collection that holds this component, or null.
		/// </summary>
		internal InputComponentCollection Collection
		{
			get { return _collection; }
		}

		/// <summary>
		/// Records the collection that now holds the component (null when it left one) and the
		/// component that owns that collection; called by the collection.
		/// </summary>
		internal void SetCollection(InputComponentCollection collection, InputComponent owner)
		{
			_collection = collection;
			_owner = owner;
		}

		/// <summary>
		/// Joins the component, and the components it holds, to a panel (null takes them off).
		/// On a panel that is not initializing, the element gets the panel's style and the
		/// bindings are resolved against the panel's binding context.
		/// </summary>
		internal void AttachToPanel(C1InputPanel panel)
		{
			bool changed = _inputPanel != panel;
			_inputPanel = panel;
			InputComponentCollection items = GetComponents();
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					items[i].AttachToPanel(panel);
				}
			}
			if (changed && panel != null && !panel.IsInitializing)
			{
				ApplyLayoutSettings();
				_element.ReapplyTheme();
				OnBindingContextChanged();
				ApplyReadOnly();
			}
		}

		/// <summary>
		/// Gets a value indicating whether the hosting panel is being initialized (or disposed),
		/// so that work depending on complete settings is put off.
		/// </summary>
		internal bool IsInitializing
		{
			get { return _inputPanel != null && _inputPanel.IsInitializing; }
		}

		/// <summary>
		/// Gets the style factory that makes the styles of this component's elements.
		/// </summary>
		internal StyleFactory StyleFactory
		{
			get
			{
				if (_styleFactory == null)
				{
					_styleFactory = new StyleFactory(this);
				}
				return _styleFactory;
			}
		}

		/// <summary>
		/// Marks the element for a new layout and lays the panel out again.
		/// </summary>
		internal void UpdateLayout()
		{
			if (_element == null)
			{
				return;
			}
			ApplyLayoutSettings();
			_element.SetDirty(true);
			if (_inputPanel != null)
			{
				_inputPanel.RefreshLayout();
			}
		}

		/// <summary>
		/// Gives the element the component's break and sizes, zoomed by the panel's scale factor
		/// (-1 for automatic): ElementWidth and ElementHeight size the component's box, Width and
		/// Height the whole element. When the box is the element itself, a set Width or Height
		/// takes precedence.
		/// </summary>
		internal void ApplyLayoutSettings()
		{
			_element.BreakType = Break;
			bool boxIsElement = _element.RootElement == _element;
			_element.ElementWidth = ZoomSize(ElementWidth);
			_element.ElementHeight = ZoomSize(ElementHeight);
			int width = ZoomSize(Width);
			if (width >= 0 || !boxIsElement)
			{
				_element.Width = width;
			}
			int height = ZoomSize(Height);
			if (height >= 0 || !boxIsElement)
			{
				_element.Height = height;
			}
		}

		private int ZoomSize(int size)
		{
			if (size < 0)
			{
				return -1;
			}
			return _inputPanel != null ? _inputPanel.Zoom(size) : size;
		}

		/// <summary>
		/// Called by the collection of this component after items were added or removed; the
		/// element is laid out again.
		/// </summary>
		internal virtual void OnItemsChanged()
		{
			UpdateLayout();
		}

		/// <summary>
		/// Tells the component that holds this one that the placement of this item changed.
		/// </summary>
		private void NotifyOwnerItemsChanged()
		{
			if (_owner != null)
			{
				_owner.OnItemsChanged();
			}
			UpdateLayout();
		}

		/// <summary>
		/// Reapplies the panel's style to the element. Called when the panel refreshes its
		/// components.
		/// </summary>
		internal virtual void ReapplyElement()
		{
			if (_inputPanel != null)
			{
				_element.ReapplyTheme();
			}
		}

		/// <summary>
		/// Called by the panel when it refreshes its components at run time (after loading and
		/// on visibility changes): the elements of this component and of the ones it holds are
		/// refreshed.
		/// </summary>
		internal virtual void OnEditorServiceChanged()
		{
			ReapplyElement();
			InputComponentCollection items = GetComponents();
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					items[i].OnEditorServiceChanged();
				}
			}
		}

		/// <summary>
		/// Called when the panel's initialization ends: the component, and the ones it holds,
		/// take the panel's style now that all settings are in place.
		/// </summary>
		internal virtual void CompleteInitialization()
		{
			_element.ReapplyTheme();
			InputComponentCollection items = GetComponents();
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					items[i].CompleteInitialization();
				}
			}
		}

		#endregion

		#region IInputComponent

		bool IInputComponent.Initializing
		{
			get { return IsInitializing; }
		}

		IContainer IInputComponent.Container
		{
			get { return Container; }
		}

		InputComponentCollection IInputComponent.GetComponents()
		{
			return GetComponents();
		}

		ElementList IInputComponent.GetElements()
		{
			return GetElements();
		}

		NewItemType[] IInputComponent.GetEditorNewItemTypes()
		{
			return GetNewItemTypes();
		}

		int IInputComponent.GetDefaultNewTypeIndex()
		{
			return GetDefaultNewTypeIndex();
		}

		string IInputComponent.GetEditorCaption()
		{
			return GetEditorCaption();
		}

		/// <summary>
		/// Returns the components this component holds, or null when it holds none.
		/// </summary>
		internal virtual InputComponentCollection GetComponents()
		{
			return null;
		}

		/// <summary>
		/// Loads the items (<see cref="GetComponents"/>) from the element children of the
		/// component's node, in document order; the current items are dropped first.
		/// </summary>
		internal void LoadItems(XmlNode node)
		{
			InputComponentCollection items = GetComponents();
			items.Clear(true);
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element)
					continue;
				InputComponent item = InputComponent.Create(child, InputPanel);
				items.Add(item);
				item.Load(child);
			}
		}

		/// <summary>
		/// Writes the items (<see cref="GetComponents"/>) as child elements of the component's
		/// node, in collection order.
		/// </summary>
		internal void SaveItems(XmlWriter writer)
		{
			foreach (InputComponent item in GetComponents())
			{
				item.Save(writer);
			}
		}

		/// <summary>
		/// Returns the element list that holds the elements of this component's items, or null
		/// when the component places them itself.
		/// </summary>
		internal virtual ElementList GetElements()
		{
			return null;
		}

		/// <summary>
		/// Returns the types of the items the designer can add to this component.
		/// </summary>
		internal virtual NewItemType[] GetNewItemTypes()
		{
			return new NewItemType[0];
		}

		/// <summary>
		/// Returns the index, in <see cref="GetNewItemTypes"/>, of the type added by default.
		/// </summary>
		internal virtual int GetDefaultNewTypeIndex()
		{
			return 0;
		}

		/// <summary>
		/// Returns the caption of the designer's item editor for this component.
		/// </summary>
		internal virtual string GetEditorCaption()
		{
			return GetType().Name;
		}

		/// <summary>
		/// Removes the items of this component through the designer's change service, so that
		/// the design surface records the change.
		/// </summary>
		/// <param name="changeService">The designer's change service.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void ClearCollectionOnDesignSurface(IComponentChangeService changeService)
		{
			InputComponentCollection items = GetComponents();
			if (items != null && items.Count > 0)
			{
				foreach (InputComponent item in items)
				{
					item.ClearCollectionOnDesignSurface(changeService);
				}
				PropertyDescriptor itemsMember = TypeDescriptor.GetProperties(this)["Items"];
				changeService.OnComponentChanging(this, itemsMember);
				items.Clear(true);
				changeService.OnComponentChanged(this, itemsMember, null, null);
			}
		}

		#endregion

		#region Common properties

		/// <summary>
		/// Gets or sets the name of the component.
		/// </summary>
		[Browsable(false)]
		public string Name
		{
			get
			{
				ISite site = Site;
				return site != null ? site.Name : _name;
			}
			set
			{
				_name = value != null ? value : string.Empty;
			}
		}

		/// <summary>
		/// Gets or sets the text associated with this component.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputComponent.Text", "The text associated with the component.")]
		[DefaultValue("")]
		[Localizable(true)]
		public virtual string Text
		{
			get { return _text; }
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (_text != value)
				{
					_text = value;
					UpdateLayout();
					DoOnTextChanged();
				}
			}
		}

		/// <summary>
		/// Lays the component out again and raises <see cref="TextChanged"/>; called by the
		/// components that keep their text in their element when it changed.
		/// </summary>
		internal void OnCaptionChanged()
		{
			UpdateLayout();
			DoOnTextChanged();
		}

		/// <summary>
		/// Gets or sets a value indicating whether the component can respond to user interaction.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputComponent.Enabled", "Indicates whether the component is enabled.")]
		[DefaultValue(true)]
		public virtual bool Enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled != value)
				{
					_enabled = value;
					UpdateElementEnabled();
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the component takes user input now: it is enabled,
		/// not disabled for lack of data, and its element is enabled.
		/// </summary>
		internal bool IsComponentEnabled
		{
			get { return _element != null && _element.IsEnabled && Enabled && !IsDisabledForNoData; }
		}

		/// <summary>
		/// Gets a value indicating whether the panel may show the component's tooltip: the
		/// component is enabled (<see cref="IsComponentEnabled"/>) and the panel shows tooltips.
		/// </summary>
		internal bool IsToolTipEnabled
		{
			get { return IsComponentEnabled && _inputPanel != null && _inputPanel.ShowToolTips; }
		}

		/// <summary>
		/// Shows the tooltip text of the component at the mouse position, as a double click on
		/// it asks for.
		/// </summary>
		internal void DoShowTextAndTooltip(bool show)
		{
			if (show && _inputPanel != null && !_isDisposed)
			{
				_inputPanel.ShowToolTip(this, _inputPanel.PointToClient(Control.MousePosition));
			}
		}

		private bool IsDisabledForNoData
		{
			get
			{
				if (!DisableOnNoData)
				{
					return false;
				}
				BindingManagerBase manager = BindingManager;
				return manager == null || manager.Count == 0 || manager.Position < 0;
			}
		}

		/// <summary>
		/// Pushes the enabled state (own setting and data state) to the element.
		/// </summary>
		private void UpdateElementEnabled()
		{
			if (_element != null)
			{
				bool enabled = Enabled && !IsDisabledForNoData;
				if (_element.Enabled != enabled)
				{
					_element.Enabled = enabled;
					_element.ReapplyTheme();
					_element.Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the component is shown, hidden with its place kept, or collapsed.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputComponent.Visibility", "Indicates whether the component is visible, hidden or collapsed.")]
		[DefaultValue(Visibility.Visible)]
		public Visibility Visibility
		{
			get { return _visibility; }
			set
			{
				if (_visibility != value)
				{
					_visibility = value;
					_element.Visible = value == Visibility.Visible;
					NotifyOwnerItemsChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the component is displayed; false collapses it.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Visible
		{
			get { return _visibility == Visibility.Visible; }
			set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
		}

		/// <summary>
		/// Gets or sets the text shown in the tooltip of the component.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputComponent.ToolTipText", "The text shown in the tooltip of the component.")]
		[DefaultValue("")]
		[Localizable(true)]
		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public string ToolTipText
		{
			get { return _element.ToolTipText ?? string.Empty; }
			set { _element.ToolTipText = value != null ? value : string.Empty; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the TAB key stops on the component.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputComponent.TabStop", "Indicates whether the user can give the focus to the component using the TAB key.")]
		[DefaultValue(true)]
		public virtual bool TabStop
		{
			get { return _element.TabStop; }
			set { _element.TabStop = value; }
		}

		/// <summary>
		/// Gets a value indicating whether the component has the input focus.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Focused
		{
			get
			{
				if (_inputPanel == null || !_inputPanel.ContainsFocus)
				{
					return false;
				}
				for (Element e = _inputPanel.FocusedElement; e != null; e = e.Parent)
				{
					if (e == _element)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Gives the input focus to the component, scrolling it into view.
		/// </summary>
		/// <returns>True when the component holds the focus afterwards.</returns>
		public virtual bool Focus()
		{
			if (_inputPanel == null || !IsComponentEnabled)
			{
				return false;
			}
			return _element.Focus(true);
		}

		#endregion

		#region Read-only state

		/// <summary>
		/// Gets a value indicating whether the component is read-only: on its own or because the
		/// panel is.
		/// </summary>
		internal bool EffectiveReadOnly
		{
			get { return _element.OwnReadOnly || (_inputPanel != null && _inputPanel.ReadOnly); }
		}

		/// <summary>
		/// Pushes <see cref="EffectiveReadOnly"/> to the element; called when the component's or
		/// the panel's read-only setting changes.
		/// </summary>
		internal virtual void ApplyReadOnly()
		{
			_element.Invalidate();
		}

		#endregion

		#region Layout

		/// <summary>
		/// Gets or sets what follows the component in the panel's flow.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">
		/// The assigned value is not defined by the underlying enumeration.
		/// </exception>
		[C1Category("Layout")]
		[C1Description("InputComponent.Break", "Specifies whether the next component starts a new row, column or group.")]
		[Localizable(true)]
		public virtual BreakType Break
		{
			get { return _break; }
			set
			{
				if (!Enum.IsDefined(typeof(BreakType), value))
				{
					throw new ArgumentOutOfRangeException("value");
				}
				if (_break != value)
				{
					_break = value;
					NotifyOwnerItemsChanged();
				}
			}
		}

		/// <summary>
		/// Gets the break that follows the component when none is set.
		/// </summary>
		protected virtual BreakType DefaultBreakType
		{
			get { return BreakType.Row; }
		}

		private bool ShouldSerializeBreak()
		{
			return _break != DefaultBreakType;
		}

		private void ResetBreak()
		{
			Break = DefaultBreakType;
		}

		/// <summary>
		/// Gets or sets the width of the component in pixels; -1 sizes it to its content.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputComponent.Width", "The width of the component in pixels (-1 for automatic).")]
		[Localizable(true)]
		public virtual int Width
		{
			get { return _width.HasValue ? _width.Value : DefaultWidth; }
			set
			{
				if (Width != value)
				{
					_width = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets the width used while <see cref="Width"/> is not set.
		/// </summary>
		protected virtual int DefaultWidth
		{
			get { return -1; }
		}

		private bool ShouldSerializeWidth()
		{
			return Width != DefaultWidth;
		}

		private void ResetWidth()
		{
			_width = null;
			UpdateLayout();
		}

		/// <summary>
		/// Gets or sets the height of the component in pixels; -1 sizes it to its content.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputComponent.Height", "The height of the component in pixels (-1 for automatic).")]
		[DefaultValue(-1)]
		[Localizable(true)]
		public virtual int Height
		{
			get { return _height; }
			set
			{
				if (_height != value)
				{
					_height = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of the input element in pixels; -1 sizes it to its content.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputComponent.ElementWidth", "The width of the input element in pixels (-1 for automatic).")]
		[Localizable(true)]
		public virtual int ElementWidth
		{
			get { return _elementWidth.HasValue ? _elementWidth.Value : DefaultElementWidth; }
			set
			{
				if (ElementWidth != value)
				{
					_elementWidth = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets the element width used while <see cref="ElementWidth"/> is not set.
		/// </summary>
		protected virtual int DefaultElementWidth
		{
			get { return -1; }
		}

		private bool ShouldSerializeElementWidth()
		{
			return ElementWidth != DefaultElementWidth;
		}

		private void ResetElementWidth()
		{
			_elementWidth = null;
			UpdateLayout();
		}

		/// <summary>
		/// Gets or sets the height of the input element in pixels; -1 sizes it to its content.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputComponent.ElementHeight", "The height of the input element in pixels (-1 for automatic).")]
		[Localizable(true)]
		public virtual int ElementHeight
		{
			get { return _elementHeight.HasValue ? _elementHeight.Value : DefaultElementHeight; }
			set
			{
				if (ElementHeight != value)
				{
					_elementHeight = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets the element height used while <see cref="ElementHeight"/> is not set.
		/// </summary>
		protected virtual int DefaultElementHeight
		{
			get { return -1; }
		}

		private bool ShouldSerializeElementHeight()
		{
			return ElementHeight != DefaultElementHeight;
		}

		private void ResetElementHeight()
		{
			_elementHeight = null;
			UpdateLayout();
		}

		/// <summary>
		/// Gets or sets a value indicating whether the component is resized to fit its content
		/// horizontally.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputComponent.AutoAdjustWidth", "Indicates whether the component is resized to fit its content horizontally.")]
		[DefaultValue(false)]
		public virtual bool AutoAdjustWidth
		{
			get { return _autoAdjustWidth && CanPerformAutoAdjustWidth; }
			set
			{
				if (_autoAdjustWidth != value)
				{
					_autoAdjustWidth = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether <see cref="AutoAdjustWidth"/> applies to the component.
		/// </summary>
		internal virtual bool CanPerformAutoAdjustWidth
		{
			get { return true; }
		}

		/// <summary>
		/// Gets a value indicating whether the width of the component can be changed in the
		/// designer.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool HorizontallySizable
		{
			get { return true; }
		}

		/// <summary>
		/// Gets or sets the horizontal alignment of the component within its layout cell.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputComponent.HorizontalAlign", "The horizontal alignment of the component.")]
		[DefaultValue(InputContentAlignment.NotSet)]
		[Localizable(true)]
		public virtual InputContentAlignment HorizontalAlign
		{
			get { return _horizontalAlign; }
			set
			{
				if (_horizontalAlign != value)
				{
					_horizontalAlign = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the vertical alignment of the component within its row.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputComponent.VerticalAlign", "The vertical alignment of the component.")]
		[DefaultValue(InputContentAlignment.NotSet)]
		[Localizable(true)]
		public virtual InputContentAlignment VerticalAlign
		{
			get { return _verticalAlign; }
			set
			{
				if (_verticalAlign != value)
				{
					_verticalAlign = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets the vertical alignment used when <see cref="VerticalAlign"/> is not set.
		/// </summary>
		protected virtual InputContentAlignment NotSetVerticalAlign
		{
			get { return InputContentAlignment.Center; }
		}

		/// <summary>
		/// Gets the horizontal alignment used when <see cref="HorizontalAlign"/> is not set.
		/// </summary>
		internal virtual InputContentAlignment NotSetHorizontalAlign
		{
			get { return InputContentAlignment.Near; }
		}

		/// <summary>
		/// Gets the horizontal alignment in force: the one set, or the component's default.
		/// </summary>
		internal InputContentAlignment EffectiveHorizontalAlign
		{
			get { return _horizontalAlign != InputContentAlignment.NotSet ? _horizontalAlign : NotSetHorizontalAlign; }
		}

		/// <summary>
		/// Gets the vertical alignment in force: the one set, or the component's default.
		/// </summary>
		internal InputContentAlignment EffectiveVerticalAlign
		{
			get { return _verticalAlign != InputContentAlignment.NotSet ? _verticalAlign : NotSetVerticalAlign; }
		}

		/// <summary>
		/// Gets or sets the zero-based column of the component in a grid panel.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputComponent.ColumnIndex", "The column of the component in a grid panel.")]
		[DefaultValue(0)]
		public int ColumnIndex
		{
			get { return _columnIndex; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value");
				}
				if (_columnIndex != value)
				{
					_columnIndex = value;
					NotifyOwnerItemsChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of grid panel columns the component spans.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputComponent.ColumnSpan", "The number of grid panel columns the component spans.")]
		[DefaultValue(1)]
		public int ColumnSpan
		{
			get { return _columnSpan; }
			set
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("value");
				}
				if (_columnSpan != value)
				{
					_columnSpan = value;
					NotifyOwnerItemsChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the zero-based row of the component in a grid panel.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputComponent.RowIndex", "The row of the component in a grid panel.")]
		[DefaultValue(0)]
		public int RowIndex
		{
			get { return _rowIndex; }
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value");
				}
				if (_rowIndex != value)
				{
					_rowIndex = value;
					NotifyOwnerItemsChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of grid panel rows the component spans.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputComponent.RowSpan", "The number of grid panel rows the component spans.")]
		[DefaultValue(1)]
		public int RowSpan
		{
			get { return _rowSpan; }
			set
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("value");
				}
				if (_rowSpan != value)
				{
					_rowSpan = value;
					NotifyOwnerItemsChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets the space around the component's content, in pixels.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputComponent.Padding", "The space around the component's content.")]
		[Localizable(true)]
		public Padding Padding
		{
			get { return _padding; }
			set
			{
				if (_padding != value)
				{
					_padding = value;
					ReapplyElement();
					UpdateLayout();
				}
			}
		}

		private bool ShouldSerializePadding()
		{
			return _padding != Padding.Empty;
		}

		private void ResetPadding()
		{
			Padding = Padding.Empty;
		}

		/// <summary>
		/// Gets or sets a value indicating whether additional padding is added to the text to
		/// accommodate the text height descender area.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputComponent.FontPadding", "Indicates whether padding is added to the text for the descender area.")]
		[DefaultValue(false)]
		[Localizable(true)]
		public virtual bool FontPadding
		{
			get { return _fontPadding; }
			set
			{
				if (_fontPadding != value)
				{
					_fontPadding = value;
					ReapplyElement();
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the panel stretches the component over the whole row.
		/// </summary>
		internal virtual bool UsesFullWidth
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether the panel stretches the component over the whole height
		/// it is given.
		/// </summary>
		internal virtual bool UsesFullHeight
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether the component keeps its own height whatever the row.
		/// </summary>
		internal virtual bool HasFixedHeight
		{
			get { return true; }
		}

		/// <summary>
		/// Gets a value indicating whether the component must hold a value when validated.
		/// </summary>
		internal virtual bool IsValueRequired
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether the panel tracks the mouse hover for the component.
		/// </summary>
		internal virtual bool SupportsHover
		{
			get { return true; }
		}

		/// <summary>
		/// Gets a value indicating whether the component takes the focus as a whole.
		/// </summary>
		internal virtual bool SupportsFocus
		{
			get { return true; }
		}

		/// <summary>
		/// Gets the Windows Forms control that the component hosts for editing, or null.
		/// </summary>
		internal virtual Control HostedControl
		{
			get { return null; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when the component is clicked.
		/// </summary>
		[C1Category("Action")]
		[C1Description("InputComponent.Click", "Fires when the component is clicked.")]
		public event EventHandler Click;

		/// <summary>
		/// Occurs when the component is double-clicked.
		/// </summary>
		[C1Category("Action")]
		[C1Description("InputComponent.DoubleClick", "Fires when the component is double-clicked.")]
		public event EventHandler DoubleClick;

		/// <summary>
		/// Occurs when the component receives the focus.
		/// </summary>
		[C1Category("Focus")]
		[C1Description("InputComponent.GotFocus", "Fires when the component receives the focus.")]
		public event EventHandler GotFocus;

		/// <summary>
		/// Occurs when the component loses the focus.
		/// </summary>
		[C1Category("Focus")]
		[C1Description("InputComponent.LostFocus", "Fires when the component loses the focus.")]
		public event EventHandler LostFocus;

		/// <summary>
		/// Occurs when a key is pressed while the component has the focus.
		/// </summary>
		[C1Category("Key")]
		[C1Description("InputComponent.KeyDown", "Fires when a key is pressed while the component has the focus.")]
		public event KeyEventHandler KeyDown;

		/// <summary>
		/// Occurs when a character key is pressed while the component has the focus.
		/// </summary>
		[C1Category("Key")]
		[C1Description("InputComponent.KeyPress", "Fires when a character key is pressed while the component has the focus.")]
		public event KeyPressEventHandler KeyPress;

		/// <summary>
		/// Occurs when a key is released while the component has the focus.
		/// </summary>
		[C1Category("Key")]
		[C1Description("InputComponent.KeyUp", "Fires when a key is released while the component has the focus.")]
		public event KeyEventHandler KeyUp;

		/// <summary>
		/// Occurs when the text of the component changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputComponent.TextChanged", "Fires when the Text property changes.")]
		public event EventHandler TextChanged;

		/// <summary>
		/// Occurs when the component is validating its value.
		/// </summary>
		[C1Category("Focus")]
		[C1Description("InputComponent.Validating", "Fires when the component is validating.")]
		public event CancelEventHandler Validating;

		/// <summary>
		/// Occurs when the component has finished validating.
		/// </summary>
		[C1Category("Focus")]
		[C1Description("InputComponent.Validated", "Fires when the component has finished validating.")]
		public event EventHandler Validated;

		/// <summary>
		/// Occurs when an edit of the component's value is committed.
		/// </summary>
		[C1Category("Action")]
		[C1Description("InputComponent.ChangeCommitted", "Fires when a change of the value is committed.")]
		public event EventHandler ChangeCommitted;

		/// <summary>
		/// Occurs when an edit of the component's value is canceled.
		/// </summary>
		[C1Category("Action")]
		[C1Description("InputComponent.ChangeCanceled", "Fires when a change of the value is canceled.")]
		public event EventHandler ChangeCanceled;

		/// <summary>
		/// Occurs when the value of <see cref="BoundValue"/> changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputComponent.BoundValueChanged", "Fires when the BoundValue property changes.")]
		public event EventHandler BoundValueChanged;

		/// <summary>
		/// Occurs when a mouse button is pressed over the component.
		/// </summary>
		[C1Category("Mouse")]
		[C1Description("InputComponent.MouseDown", "Fires when a mouse button is pressed over the component.")]
		public event MouseEventHandler MouseDown;

		/// <summary>
		/// Occurs when the mouse pointer moves over the component.
		/// </summary>
		[C1Category("Mouse")]
		[C1Description("InputComponent.MouseMove", "Fires when the mouse pointer moves over the component.")]
		public event MouseEventHandler MouseMove;

		/// <summary>
		/// Occurs when a mouse button is released over the component.
		/// </summary>
		[C1Category("Mouse")]
		[C1Description("InputComponent.MouseUp", "Fires when a mouse button is released over the component.")]
		public event MouseEventHandler MouseUp;

		/// <summary>
		/// Occurs when the mouse pointer enters the component.
		/// </summary>
		[C1Category("Mouse")]
		[C1Description("InputComponent.MouseEnter", "Fires when the mouse pointer enters the component.")]
		public event EventHandler MouseEnter;

		/// <summary>
		/// Occurs when the mouse pointer leaves the component.
		/// </summary>
		[C1Category("Mouse")]
		[C1Description("InputComponent.MouseLeave", "Fires when the mouse pointer leaves the component.")]
		public event EventHandler MouseLeave;

		/// <summary>
		/// Occurs before the context menu of the component is shown; set Handled to show none.
		/// </summary>
		[C1Category("Action")]
		[C1Description("InputComponent.ContextMenuShowing", "Fires before the context menu of the component is shown.")]
		public event ContextMenuShowingEventHandler ContextMenuShowing;

		/// <summary>
		/// Raises the <see cref="Click"/> event.
		/// </summary>
		protected virtual void OnClick(EventArgs e)
		{
			if (Click != null)
				Click(this, e);
		}

		/// <summary>
		/// Raises the <see cref="DoubleClick"/> event.
		/// </summary>
		protected virtual void OnDoubleClick(EventArgs e)
		{
			if (DoubleClick != null)
				DoubleClick(this, e);
		}

		/// <summary>
		/// Raises the <see cref="GotFocus"/> event.
		/// </summary>
		protected virtual void OnGotFocus(EventArgs e)
		{
			if (GotFocus != null)
				GotFocus(this, e);
		}

		/// <summary>
		/// Raises the <see cref="LostFocus"/> event.
		/// </summary>
		protected virtual void OnLostFocus(EventArgs e)
		{
			if (LostFocus != null)
				LostFocus(this, e);
		}

		/// <summary>
		/// Raises the <see cref="KeyDown"/> event.
		/// </summary>
		protected virtual void OnKeyDown(KeyEventArgs e)
		{
			if (KeyDown != null)
				KeyDown(this, e);
		}

		/// <summary>
		/// Raises the <see cref="KeyPress"/> event.
		/// </summary>
		protected virtual void OnKeyPress(KeyPressEventArgs e)
		{
			if (KeyPress != null)
				KeyPress(this, e);
		}

		/// <summary>
		/// Raises the <see cref="KeyUp"/> event.
		/// </summary>
		protected virtual void OnKeyUp(KeyEventArgs e)
		{
			if (KeyUp != null)
				KeyUp(this, e);
		}

		/// <summary>
		/// Raises the <see cref="TextChanged"/> event.
		/// </summary>
		protected virtual void OnTextChanged(EventArgs e)
		{
			if (TextChanged != null)
				TextChanged(this, e);
		}

		/// <summary>
		/// Raises the <see cref="Validating"/> event.
		/// </summary>
		protected virtual void OnValidating(CancelEventArgs e)
		{
			if (Validating != null)
				Validating(this, e);
		}

		/// <summary>
		/// Raises the <see cref="Validated"/> event.
		/// </summary>
		protected virtual void OnValidated(EventArgs e)
		{
			if (Validated != null)
				Validated(this, e);
		}

		/// <summary>
		/// Raises the <see cref="ChangeCommitted"/> event.
		/// </summary>
		protected virtual void OnChangeCommitted(EventArgs e)
		{
			if (ChangeCommitted != null)
				ChangeCommitted(this, e);
		}

		/// <summary>
		/// Raises the <see cref="ChangeCanceled"/> event.
		/// </summary>
		protected virtual void OnChangeCanceled(EventArgs e)
		{
			if (ChangeCanceled != null)
				ChangeCanceled(this, e);
		}

		/// <summary>
		/// Raises the <see cref="BoundValueChanged"/> event.
		/// </summary>
		protected virtual void OnBoundValueChanged(EventArgs e)
		{
			if (BoundValueChanged != null)
				BoundValueChanged(this, e);
		}

		/// <summary>
		/// Raises the <see cref="ContextMenuShowing"/> event.
		/// </summary>
		protected virtual void OnContextMenuShowing(ContextMenuShowingEventArgs e)
		{
			if (ContextMenuShowing != null)
				ContextMenuShowing(this, e);
		}

		/// <summary>
		/// Handles a mouse press routed by the panel: it goes through
		/// <see cref="HandleHyperlinkMouseDown"/>, which raises <see cref="MouseDown"/> (and lets
		/// components with links react to them). A call made from inside that handler just raises
		/// the event.
		/// </summary>
		protected internal virtual void OnMouseDown(MouseEventArgs e)
		{
			if (_isDisposed)
				return;
			if (_routingMouseDown)
			{
				if (MouseDown != null)
					MouseDown(this, e);
				return;
			}
			_routingMouseDown = true;
			try
			{
				HandleHyperlinkMouseDown(e);
			}
			finally
			{
				_routingMouseDown = false;
			}
		}

		/// <summary>
		/// Handles a mouse press on the component; the base raises <see cref="MouseDown"/>.
		/// </summary>
		internal virtual void HandleHyperlinkMouseDown(MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		/// <summary>
		/// Raises the <see cref="MouseMove"/> event.
		/// </summary>
		protected internal virtual void OnMouseMove(MouseEventArgs e)
		{
			if (!_isDisposed && MouseMove != null)
				MouseMove(this, e);
		}

		/// <summary>
		/// Raises the <see cref="MouseUp"/> event.
		/// </summary>
		protected internal virtual void OnMouseUp(MouseEventArgs e)
		{
			if (!_isDisposed && MouseUp != null)
				MouseUp(this, e);
		}

		/// <summary>
		/// Raises the <see cref="MouseEnter"/> event.
		/// </summary>
		protected internal virtual void OnMouseEnter(EventArgs e)
		{
			if (!_isDisposed && MouseEnter != null)
				MouseEnter(this, e);
		}

		/// <summary>
		/// Raises the <see cref="MouseLeave"/> event.
		/// </summary>
		protected internal virtual void OnMouseLeave(EventArgs e)
		{
			if (!_isDisposed && MouseLeave != null)
				MouseLeave(this, e);
		}

		/// <summary>
		/// Asks the component's handlers about its context menu; called by the panel.
		/// </summary>
		internal void OnShowingContextMenu(ContextMenuShowingEventArgs e)
		{
			if (!_isDisposed)
				OnContextMenuShowing(e);
		}

		#endregion

		#region Event raisers called by the elements

		/// <summary>
		/// Raises <see cref="Click"/> for a click reported by an element or a hosted control.
		/// With checkEnabled, a component that does not take input now raises nothing.
		/// </summary>
		internal void DoOnClick(bool checkEnabled)
		{
			if (!_isDisposed && (!checkEnabled || IsComponentEnabled))
				OnClick(EventArgs.Empty);
		}

		/// <summary>
		/// Raises <see cref="DoubleClick"/> for a double click reported by an element or a hosted
		/// control. With checkEnabled, a component that does not take input now raises nothing.
		/// </summary>
		internal void DoOnDoubleClick(bool checkEnabled)
		{
			if (!_isDisposed && (!checkEnabled || IsComponentEnabled))
				OnDoubleClick(EventArgs.Empty);
		}

		/// <summary>
		/// Raises <see cref="GotFocus"/> when the element of the component gets the focus.
		/// </summary>
		internal void DoOnFocus()
		{
			if (!_isDisposed)
				OnGotFocus(EventArgs.Empty);
		}

		/// <summary>
		/// Raises <see cref="LostFocus"/> when the element of the component loses the focus.
		/// </summary>
		internal void DoOnLostFocus()
		{
			if (!_isDisposed)
				OnLostFocus(EventArgs.Empty);
		}

		/// <summary>
		/// Raises <see cref="KeyDown"/>; a handler that sets Handled stops the element's own
		/// handling of the key.
		/// </summary>
		internal void DoOnKeyDown(KeyEventArgs e)
		{
			if (!_isDisposed)
				OnKeyDown(e);
		}

		/// <summary>
		/// Raises <see cref="KeyPress"/>; a handler that sets Handled stops the element's own
		/// handling of the character.
		/// </summary>
		internal void DoOnKeyPress(KeyPressEventArgs e)
		{
			if (!_isDisposed)
				OnKeyPress(e);
		}

		/// <summary>
		/// Raises <see cref="KeyUp"/>.
		/// </summary>
		internal void DoOnKeyUp(KeyEventArgs e)
		{
			if (!_isDisposed)
				OnKeyUp(e);
		}

		/// <summary>
		/// Raises <see cref="TextChanged"/> when the text shown by the element changes.
		/// </summary>
		internal void DoOnTextChanged()
		{
			if (!_isDisposed)
				OnTextChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Raises <see cref="Validating"/> before an edit is committed; a handler that cancels
		/// keeps the edit pending.
		/// </summary>
		internal void DoOnValidating(CancelEventArgs e)
		{
			if (!_isDisposed)
				OnValidating(e);
		}

		/// <summary>
		/// Raises <see cref="Validated"/> after an edit passed validation.
		/// </summary>
		internal void DoOnValidated(EventArgs e)
		{
			if (!_isDisposed)
				OnValidated(e);
		}

		/// <summary>
		/// Commits an edit: the new value is reported through <see cref="BoundValueChanged"/>,
		/// written to the bound data, and <see cref="ChangeCommitted"/> is raised.
		/// </summary>
		internal void DoFinishEditing()
		{
			if (_isDisposed)
				return;
			OnBoundValueChanged(EventArgs.Empty);
			WriteBoundValue();
			OnChangeCommitted(EventArgs.Empty);
		}

		/// <summary>
		/// Raises <see cref="ChangeCanceled"/> after an edit was reverted.
		/// </summary>
		internal void DoOnCancelEditing()
		{
			if (!_isDisposed)
				OnChangeCanceled(EventArgs.Empty);
		}

		#endregion

		#region Data binding

		/// <summary>
		/// Gets or sets the data source that <see cref="DataField"/> refers to.
		/// </summary>
		[C1Category("Data")]
		[C1Description("InputComponent.DataSource", "The data source of the component.")]
		[DefaultValue(null)]
		[AttributeProvider(typeof(IListSource))]
		[RefreshProperties(RefreshProperties.Repaint)]
		public virtual object DataSource
		{
			get { return dataSource; }
			set
			{
				if (dataSource != value)
				{
					dataSource = value;
					UpdateFieldBinding();
				}
			}
		}

		/// <summary>
		/// Gets or sets the field of the data source that <see cref="BoundValue"/> is bound to.
		/// </summary>
		[C1Category("Data")]
		[C1Description("InputComponent.DataField", "The field of the data source the component is bound to.")]
		[DefaultValue("")]
		[Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public virtual string DataField
		{
			get { return _dataField; }
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (_dataField != value)
				{
					_dataField = value;
					UpdateFieldBinding();
				}
			}
		}

		/// <summary>
		/// Gets or sets the value of the component that is bound to the data; by default its
		/// text.
		/// </summary>
		[Bindable(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual object BoundValue
		{
			get { return Text; }
			set
			{
				Text = (value == null || value is DBNull) ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the component is disabled while its data
		/// source has no current row or is not set.
		/// </summary>
		[C1Category("Data")]
		[C1Description("InputComponent.DisableOnNoData", "Indicates whether the component is disabled when there is no data.")]
		[DefaultValue(false)]
		public virtual bool DisableOnNoData
		{
			get { return _disableOnNoData; }
			set
			{
				if (_disableOnNoData != value)
				{
					_disableOnNoData = value;
					UpdateElementEnabled();
				}
			}
		}

		/// <summary>
		/// Gets the data bindings of the component.
		/// </summary>
		[C1Category("Data")]
		[C1Description("InputComponent.DataBindings", "The data bindings of the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ParenthesizePropertyName(true)]
		[RefreshProperties(RefreshProperties.All)]
		public ControlBindingsCollection DataBindings
		{
			get
			{
				if (dataBindings == null)
				{
					dataBindings = new ControlBindingsCollection(this);
					// a binding added or removed by any path (the binder, a program) is followed too
					dataBindings.CollectionChanged += delegate { TrackBindingManager(); };
				}
				return dataBindings;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the component has bindings of its own.
		/// </summary>
		internal bool IsDataBound
		{
			get { return dataBindings != null && dataBindings.Count > 0; }
		}

		/// <summary>
		/// Gets or sets the binding context of the component: its own, or the panel's.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public BindingContext BindingContext
		{
			get
			{
				if (_bindingContext != null)
				{
					return _bindingContext;
				}
				return _inputPanel != null ? _inputPanel.BindingContext : null;
			}
			set
			{
				if (_bindingContext != value)
				{
					_bindingContext = value;
					OnBindingContextChanged();
				}
			}
		}

		/// <summary>
		/// Gets the binding manager of the component's default binding, or null while it is not
		/// bound.
		/// </summary>
		internal BindingManagerBase BindingManager
		{
			get
			{
				Binding bind = dataBindings != null ? GetDefaultBinding(dataBindings) : null;
				return bind != null && bind.IsBinding ? bind.BindingManagerBase : null;
			}
		}

		/// <summary>
		/// Returns the binding that carries the component's value: BoundValue, else Text.
		/// </summary>
		internal virtual Binding GetDefaultBinding(ControlBindingsCollection controlBindings)
		{
			Binding bind = controlBindings["BoundValue"];
			if (bind == null)
			{
				bind = controlBindings["Text"];
			}
			return bind;
		}

		/// <summary>
		/// Resolves the bindings of the component, and of the ones it holds, against the current
		/// binding context.
		/// </summary>
		internal virtual void OnBindingContextChanged()
		{
			BindingContext context = BindingContext;
			if (_inputPanel != null && _inputPanel.IsInitializing)
			{
				return;
			}
			UpdateFieldBinding();
			if (dataBindings != null && context != null)
			{
				// A binding takes the manager of the component's context when it is added to the
				// collection, so one that is not bound to that manager is added again.
				Binding[] bindings = new Binding[dataBindings.Count];
				((ICollection)dataBindings).CopyTo(bindings, 0);
				foreach (Binding binding in bindings)
				{
					if (!binding.IsBinding || binding.BindingManagerBase != context[binding.DataSource, binding.BindingMemberInfo.BindingPath])
					{
						dataBindings.Remove(binding);
						dataBindings.Add(binding);
					}
				}
			}
			TrackBindingManager();

			InputComponentCollection items = GetComponents();
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					items[i].OnBindingContextChanged();
				}
			}
		}

		/// <summary>
		/// Keeps the binding made from <see cref="DataSource"/> and <see cref="DataField"/> in
		/// step with them.
		/// </summary>
		private void UpdateFieldBinding()
		{
			Binding bind = null;
			if (dataSource != null && _dataField.Length > 0)
			{
				if (_fieldBinding != null && _fieldBinding.DataSource == dataSource
					&& _fieldBinding.BindingMemberInfo.BindingMember == _dataField)
				{
					return;
				}
				bind = new Binding("BoundValue", dataSource, _dataField, true);
			}
			SetFieldBinding(bind);
		}

		private void SetFieldBinding(Binding bind)
		{
			if (_fieldBinding != null)
			{
				if (_fieldBinding.BindableComponent == this)
				{
					dataBindings.Remove(_fieldBinding);
				}
				_fieldBinding = null;
			}
			if (bind != null)
			{
				_fieldBinding = bind;
				DataBindings.Add(bind);
			}
			TrackBindingManager();
		}

		/// <summary>
		/// Follows the position of the current binding manager, so that the component is
		/// disabled and enabled again as rows come and go (<see cref="DisableOnNoData"/>).
		/// </summary>
		private void TrackBindingManager()
		{
			BindingManagerBase manager = BindingManager;
			if (_bindingManager != manager)
			{
				if (_bindingManager != null)
				{
					_bindingManager.PositionChanged -= new EventHandler(BindingManager_Changed);
					_bindingManager.CurrentChanged -= new EventHandler(BindingManager_Changed);
				}
				_bindingManager = manager;
				if (_bindingManager != null)
				{
					_bindingManager.PositionChanged += new EventHandler(BindingManager_Changed);
					_bindingManager.CurrentChanged += new EventHandler(BindingManager_Changed);
				}
			}
			UpdateElementEnabled();
		}

		private void BindingManager_Changed(object sender, EventArgs e)
		{
			UpdateElementEnabled();
		}

		/// <summary>
		/// Writes the component's value to the data through its default binding.
		/// </summary>
		private void WriteBoundValue()
		{
			if (dataBindings != null)
			{
				Binding bind = GetDefaultBinding(dataBindings);
				if (bind != null && bind.IsBinding && bind.DataSourceUpdateMode != DataSourceUpdateMode.Never)
				{
					bind.WriteValue();
				}
			}
		}

		/// <summary>
		/// Replaces a component that the bindings refer to by another one (the designer swaps a
		/// data source), in this component and in the ones it holds.
		/// </summary>
		internal virtual void ReplaceComponent(object newComponent, object oldComponent)
		{
			OnReferenceChanged(newComponent, oldComponent);
			InputComponentCollection items = GetComponents();
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					items[i].ReplaceComponent(newComponent, oldComponent);
				}
			}
		}

		/// <summary>
		/// Points the data source and the bindings that refer to oldValue at newValue.
		/// </summary>
		internal virtual void OnReferenceChanged(object newValue, object oldValue)
		{
			if (dataSource == oldValue)
			{
				DataSource = newValue;
			}
			if (dataBindings != null)
			{
				for (int i = dataBindings.Count - 1; i >= 0; i--)
				{
					Binding old = dataBindings[i];
					if (old != _fieldBinding && old.DataSource == oldValue)
					{
						Binding bind = new Binding(old.PropertyName, newValue, old.BindingMemberInfo.BindingMember,
							old.FormattingEnabled, old.DataSourceUpdateMode, old.NullValue, old.FormatString, old.FormatInfo);
						dataBindings.RemoveAt(i);
						dataBindings.Add(bind);
					}
				}
			}
		}

		#endregion

		#region XML serialization

		/// <summary>
		/// Loads the component from its XML node; the base reads every group of the shared
		/// attributes.
		/// </summary>
		internal virtual void Load(XmlNode node)
		{
			LoadCore(node, AllSharedAttributes);
		}

		/// <summary>
		/// Saves the component as an XML element named after its type, with every group of the
		/// shared attributes.
		/// </summary>
		internal virtual void Save(XmlWriter writer)
		{
			writer.WriteStartElement(GetNodeName(GetItemType()));
			SaveCore(writer, AllSharedAttributes);
			writer.WriteEndElement();
		}

		private const SerializationFlags AllSharedAttributes =
			SerializationFlags.Synchronizable | SerializationFlags.Enabled | SerializationFlags.AccentColor |
			SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// Reads the attributes all components share: the layout ones always, and the groups
		/// selected by flags. A missing attribute restores the default that
		/// <see cref="SaveCore"/> leaves out.
		/// </summary>
		internal void LoadCore(XmlNode node, SerializationFlags flags)
		{
			TypeConverter paddingConverter = TypeDescriptor.GetConverter(typeof(Padding));
			string s = XmlUtil.Read(node, "break", string.Empty);
			Break = s.Length > 0 ? (BreakType)Enum.Parse(typeof(BreakType), s) : DefaultBreakType;
			s = XmlUtil.Read(node, "width", string.Empty);
			if (s.Length > 0)
				Width = XmlConvert.ToInt32(s);
			else
				_width = null;
			Height = XmlUtil.Read(node, "height", -1);
			s = XmlUtil.Read(node, "elementWidth", string.Empty);
			if (s.Length > 0)
				ElementWidth = XmlConvert.ToInt32(s);
			else
				_elementWidth = null;
			s = XmlUtil.Read(node, "elementHeight", string.Empty);
			if (s.Length > 0)
				ElementHeight = XmlConvert.ToInt32(s);
			else
				_elementHeight = null;
			s = XmlUtil.Read(node, "horizontalAlign", string.Empty);
			HorizontalAlign = s.Length > 0 ? (InputContentAlignment)Enum.Parse(typeof(InputContentAlignment), s) : InputContentAlignment.NotSet;
			s = XmlUtil.Read(node, "verticalAlign", string.Empty);
			VerticalAlign = s.Length > 0 ? (InputContentAlignment)Enum.Parse(typeof(InputContentAlignment), s) : InputContentAlignment.NotSet;
			ColumnIndex = XmlUtil.Read(node, "columnIndex", 0);
			ColumnSpan = XmlUtil.Read(node, "columnSpan", 1);
			RowIndex = XmlUtil.Read(node, "rowIndex", 0);
			RowSpan = XmlUtil.Read(node, "rowSpan", 1);
			s = XmlUtil.Read(node, "padding", string.Empty);
			Padding = s.Length > 0 ? (Padding)paddingConverter.ConvertFromString(null, CultureInfo.InvariantCulture, s) : Padding.Empty;
			UpdateLayout();

			if ((flags & SerializationFlags.Synchronizable) != 0)
			{
				Text = XmlUtil.Read(node, "text", string.Empty);
				DataField = XmlUtil.Read(node, "dataField", string.Empty);
			}
			if ((flags & SerializationFlags.Enabled) != 0)
			{
				Enabled = XmlUtil.Read(node, "enabled", true);
			}
			if ((flags & SerializationFlags.WriteOnDesigner) != 0)
			{
				ToolTipText = XmlUtil.Read(node, "toolTipText", string.Empty);
				TabStop = XmlUtil.Read(node, "tabStop", true);
				FontPadding = XmlUtil.Read(node, "fontPadding", false);
				DisableOnNoData = XmlUtil.Read(node, "disableOnNoData", false);
			}
			if ((flags & SerializationFlags.WriteOnRuntime) != 0)
			{
				s = XmlUtil.Read(node, "visibility", string.Empty);
				Visibility = s.Length > 0 ? (Visibility)Enum.Parse(typeof(Visibility), s) : Visibility.Visible;
			}
		}

		/// <summary>
		/// Writes the attributes all components share: the layout ones always, and the groups
		/// selected by flags. Values equal to their defaults are left out.
		/// </summary>
		internal void SaveCore(XmlWriter writer, SerializationFlags flags)
		{
			if (Break != DefaultBreakType)
				writer.WriteAttributeString("break", Break.ToString());
			if (Width != DefaultWidth)
				writer.WriteAttributeString("width", XmlConvert.ToString(Width));
			XmlUtil.Write(writer, "height", Height, -1);
			if (ElementWidth != DefaultElementWidth)
				writer.WriteAttributeString("elementWidth", XmlConvert.ToString(ElementWidth));
			if (ElementHeight != DefaultElementHeight)
				writer.WriteAttributeString("elementHeight", XmlConvert.ToString(ElementHeight));
			if (HorizontalAlign != InputContentAlignment.NotSet)
				writer.WriteAttributeString("horizontalAlign", HorizontalAlign.ToString());
			if (VerticalAlign != InputContentAlignment.NotSet)
				writer.WriteAttributeString("verticalAlign", VerticalAlign.ToString());
			XmlUtil.Write(writer, "columnIndex", _columnIndex, 0);
			XmlUtil.Write(writer, "columnSpan", _columnSpan, 1);
			XmlUtil.Write(writer, "rowIndex", _rowIndex, 0);
			XmlUtil.Write(writer, "rowSpan", _rowSpan, 1);
			if (_padding != Padding.Empty)
			{
				TypeConverter paddingConverter = TypeDescriptor.GetConverter(typeof(Padding));
				writer.WriteAttributeString("padding", paddingConverter.ConvertToString(null, CultureInfo.InvariantCulture, _padding));
			}

			if ((flags & SerializationFlags.Synchronizable) != 0)
			{
				XmlUtil.Write(writer, "text", Text, string.Empty);
				XmlUtil.Write(writer, "dataField", DataField, string.Empty);
			}
			if ((flags & SerializationFlags.Enabled) != 0)
			{
				XmlUtil.Write(writer, "enabled", Enabled, true);
			}
			if ((flags & SerializationFlags.WriteOnDesigner) != 0)
			{
				XmlUtil.Write(writer, "toolTipText", ToolTipText, string.Empty);
				XmlUtil.Write(writer, "tabStop", TabStop, true);
				XmlUtil.Write(writer, "fontPadding", FontPadding, false);
				XmlUtil.Write(writer, "disableOnNoData", DisableOnNoData, false);
			}
			if ((flags & SerializationFlags.WriteOnRuntime) != 0)
			{
				if (_visibility != Visibility.Visible)
					writer.WriteAttributeString("visibility", _visibility.ToString());
			}
		}

		/// <summary>
		/// The XML node names of the component types, indexed by <see cref="NewItemType"/>.
		/// </summary>
		private static readonly string[] NodeNames =
		{
			"button",			// InputButton
			"checkBox",			// InputCheckBox
			"comboBox",			// InputComboBox
			"controlHost",		// InputControlHost
			"dataNavigator",	// InputDataNavigator
			"datePicker",		// InputDatePicker
			"groupHeader",		// InputGroupHeader
			"htmlLabel",		// InputHtmlLabel
			"image",			// InputImage
			"label",			// InputLabel
			"maskedTextBox",	// InputMaskedTextBox
			"menu",				// InputMenu
			"numericBox",		// InputNumericBox
			"option",			// InputOption
			"progressBar",		// InputProgressBar
			"radioButton",		// InputRadioButton
			"separator",		// InputSeparator
			"splitButton",		// InputSplitButton
			"textBox",			// InputTextBox
			"timePicker",		// InputTimePicker
			"trackBar",			// InputTrackBar
			"flowPanel",		// InputFlowPanel
			"gridPanel",		// InputGridPanel
		};

		/// <summary>
		/// Returns the XML node name of a component type.
		/// </summary>
		internal static string GetNodeName(NewItemType type)
		{
			return NodeNames[(int)type];
		}

		/// <summary>
		/// Creates the component that an XML node names. A node that names no component type is
		/// offered to the panel's ControlHostFromXmlNode handlers, which may supply a control host.
		/// </summary>
		/// <param name="node">The XML node of the component.</param>
		/// <param name="panel">The panel being loaded, or null for the items of a component.</param>
		/// <returns>The new, not yet loaded component.</returns>
		/// <exception cref="XmlException">No component can be made for the node.</exception>
		internal static InputComponent Create(XmlNode node, C1InputPanel panel)
		{
			switch (node.Name)
			{
				case "button": return new InputButton();
				case "checkBox": return new InputCheckBox();
				case "comboBox": return new InputComboBox();
				case "dataNavigator": return new InputDataNavigator();
				case "datePicker": return new InputDatePicker();
				case "groupHeader": return new InputGroupHeader();
				case "htmlLabel": return new InputHtmlLabel();
				case "image": return new InputImage();
				case "label": return new InputLabel();
				case "maskedTextBox": return new InputMaskedTextBox();
				case "menu": return new InputMenu();
				case "numericBox": return new InputNumericBox();
				case "option": return new InputOption();
				case "radioButton": return new InputRadioButton();
				case "separator": return new InputSeparator();
				case "splitButton": return new InputSplitButton();
				case "textBox": return new InputTextBox();
				case "timePicker": return new InputTimePicker();
				case "trackBar": return new InputTrackBar();
				case "flowPanel": return new InputFlowPanel();
				case "gridPanel": return new InputGridPanel();
			}
			if (panel != null)
			{
				ControlHostFromXmlNodeEventArgs e = new ControlHostFromXmlNodeEventArgs(node);
				panel.OnControlHostFromXmlNode(e);
				if (e.ControlHost != null)
				{
					return e.ControlHost;
				}
			}
			throw new XmlException(string.Format(CultureInfo.InvariantCulture, "The XML node '{0}' does not describe an input component.", node.Name));
		}

		#endregion
	}
}

using System;
using System.Globalization;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Xml;
using C1.Win.InputPanel.Localization;
using C1.Framework;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents a Windows combo box control.
	/// </summary>
	[DefaultEvent("ChangeCommitted")]
	public class InputComboBox : InputDropDown
	{

		#region Fields

		private InputComboBoxItemCollection _itemCollection;//items

		#region From ComboBox

		private object					_dataSource;
		private CurrencyManager			_dataManager;
		private BindingMemberInfo		_bindingMemberInfo = new BindingMemberInfo("");
		private PropertyDescriptor		_displayMemberPropDesc;
		private BindingMemberInfo		_valueBindingMemberInfo = new BindingMemberInfo("");
		private PropertyDescriptor		_valuePropDesc;
		private BindingMemberInfo		_toolTipBindingMemberInfo = new BindingMemberInfo("");
		private PropertyDescriptor		_toolTipPropDesc;
		private object					_selectedValueChanged;
		private bool					_fSelectedValueChanged;
		private bool					_inBindingContextChanged;
		private bool					_inSetDataSource;
		private bool					_initListeningToInitializeNotification;
		private bool					_dataSourceInitialized;
		private bool					_inBindingSource;

		private object					_valueBeforeBindingUpdate = DBNull.Value;
		private object					_savedSelectedValue = DBNull.Value;
		/// <summary>
		/// int.MaxValue means no SelectedIndex assignment is in progress. Any other value is the
		/// index being assigned. The getter returns it, so code called back during the assignment
		/// reads the target index, not the old one.
		/// </summary>
		private int						_suspendItemSelection = int.MaxValue;

		#endregion

		#endregion

		#region Data

		/// <summary>
		/// Gets or sets the data source for this InputComboBox.
		/// </summary>
		[
		C1Description("InputComboBox.DataSource", "The data source object for the InputComboBox."), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override object DataSource
		{
			get { return _dataSource; }
			set
			{
				// Only IList or IListSource is accepted. null unbinds the control.
				if (value != null && !(value is System.Collections.IList) && !(value is IListSource))
					throw new System.ApplicationException(DesignStrings.Misc.UnsupportedDataSource);
				if (!Object.Equals(_dataSource, value))
					SetDataSource(value, _bindingMemberInfo, false);
			}
		}

		/// <summary>
		/// Gets or sets the property to display for this InputComboBox.
		/// </summary>
		[
		C1Category("Data"), 
		C1Description("InputComboBox.DisplayMember", "The property to display for this InputComboBox."), 
		DefaultValue(""),
		Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(UITypeEditor))]
		public string DisplayMember
		{
			get { return _bindingMemberInfo.BindingMember; }
			set
			{				
				if (value == null) value = string.Empty;
				if (_bindingMemberInfo.BindingMember != value)
					SetDataSource(_dataSource, new BindingMemberInfo(value), false);
			}
		}

		/// <summary>
		/// Gets or sets the property to tooltip for items of this InputComboBox.
		/// </summary>
		[
		C1Category("Data"), 
		C1Description("InputComboBox.ToolTipMember", "The property to tooltip for items of this InputComboBox."), 
		DefaultValue(""),
		Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(UITypeEditor))]
		public string ToolTipMember
		{
			get { return _toolTipBindingMemberInfo.BindingMember; }
			set
			{				
				if (value == null)
					value = string.Empty;
				if (_toolTipBindingMemberInfo.BindingMember != value)
				{
					_toolTipBindingMemberInfo = new BindingMemberInfo(value);
					PropertyDescriptor oldTooltipPropDesc = _toolTipPropDesc;
					_toolTipPropDesc = null;
					if (_dataManager != null && value.Length > 0)
					{
						// The tooltip member must share the display member's binding path. A name
						// that no property matches is cleared without an error.
						if (_toolTipBindingMemberInfo.BindingPath == _bindingMemberInfo.BindingPath)
						{
							foreach (PropertyDescriptor pd in _dataManager.GetItemProperties())
							{
								if (!typeof(System.Collections.IList).IsAssignableFrom(pd.PropertyType) && pd.Name == _toolTipBindingMemberInfo.BindingField)
								{
									_toolTipPropDesc = pd;
									break;
								}
							}
						}
						if (_toolTipPropDesc == null)
						{
							// The binding member specified is not a valid member name for any object in the underlying data source
							// so we clear the member
							_toolTipBindingMemberInfo = new BindingMemberInfo("");
						}
					}
					if (_toolTipPropDesc != oldTooltipPropDesc)
						RefreshToolTips();
				}
			}
		}

		/// <summary>
		/// Gets or sets the property to use as the actual value for the items in the InputComboBox.
		/// </summary>
		[
		C1Category("Data"), 
		C1Description("InputComboBox.ValueMember", "The property to use as the actual value for the items in the InputComboBox."), 
		DefaultValue(""),
		Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(UITypeEditor))]
		public string ValueMember
		{
			get { return _valueBindingMemberInfo.BindingMember; }
			set
			{				
				if (value == null) value = string.Empty;
				if (_valueBindingMemberInfo.BindingMember != value)
				{
					_valueBindingMemberInfo = new BindingMemberInfo(value);
					PropertyDescriptor oldValuePropDesc = _valuePropDesc;
					_valuePropDesc = null;
					// With no display member, the value member becomes the binding member. The
					// source is re-bound with it as the display member.
					if (_bindingMemberInfo.BindingMember.Length == 0)
					{
						SetDataSource(_dataSource, _valueBindingMemberInfo, false);
					}
					else if (_dataManager != null && value.Length > 0)
					{
						if (_valueBindingMemberInfo.BindingPath == _bindingMemberInfo.BindingPath)
						{
							foreach (PropertyDescriptor pd in _dataManager.GetItemProperties())
							{
								if (!typeof(System.Collections.IList).IsAssignableFrom(pd.PropertyType) && pd.Name == _valueBindingMemberInfo.BindingField)
								{
									_valuePropDesc = pd;
									break;
								}
							}
						}
						if (_valuePropDesc == null)
						{
							// The binding member specified is not a valid member name for any object in the underlying data source
							// so we clear the member
							_valueBindingMemberInfo = new BindingMemberInfo("");
						}
					}
					if (_valuePropDesc != oldValuePropDesc)
					{
						NotifyValueMemberChanged();
						_valueBeforeBindingUpdate = SelectedValue;
						NotifySelectedValueChanged();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the value of the member property specified by the ValueMmber property.
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Bindable(true)]
		public object SelectedValue
		{
			get 
			{
				// This is non-null only during bind.WriteValue() in SyncSelectedValue. The binding
				// then reads back exactly the value being written.
				if (_selectedValueChanged != null)
					return _selectedValueChanged;
				object selectedValue = null;
				if (HasDataManager)
				{
					int sel = SelectedIndex;
					if (sel >= 0)
					{
						selectedValue = _dataManager.List[sel];
						if (_valuePropDesc != null)
						{
							selectedValue = _valuePropDesc.GetValue(selectedValue);
						}
					}
					else
					{
						// When bound with no selection, the value is DBNull. When unbound, it is
						// null, because no value member applies.
						selectedValue = System.DBNull.Value;
					}
				}
				return selectedValue;
			}
			set 
			{
				// Marks the assignment as coming from the binding. SyncSelectedValue then does not
				// write it back to the source.
				_inBindingSource = true;
				SetSelectedValue(value);
				_inBindingSource = false;
			}
		}

		/// <summary>
		/// Gets or sets currently selected item in the InputComboBox.
		/// </summary>
		/// <returns>Object that is the currently selected item or null if there is no currently selected item.</returns>
		[Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Bindable(true)]
		public object SelectedItem
		{
			get
			{
				// in unbound mode
				if (!HasDataManager)
					return SelectedOption;
				int index = SelectedIndex;
				if (index >= 0)
					return _dataManager.List[index];
				else
					return null;
			}
			set
			{
				if (value == null)
				{
					SelectedIndex = -1;
				}
				else
				{
					if (!HasDataManager)
					{						
						InputOption option = value as InputOption;
						if (option != null)
						{
							SelectedOption = option;
							return;
						}
					}
					else
					{
						int index = _dataManager.List.IndexOf(value);
						if (index >= 0)
							SelectedIndex = index;
					}
				}
			}
		}
        
		/// <summary>
		/// Gets or sets whether formatting is applied to the DisplayMember property of the InputComboBox.
		/// </summary>
		[
		C1Category("Data"), 
		C1Description("InputComboBox.FormattingEnabled", "Indicates whether formatting is applied to the DisplayMember property of the InputComboBox."), 
		DefaultValue(false)]
		public bool FormattingEnabled
		{
			get { return XInputElement.FormattingEnabled; }
			set
			{
				if (XInputElement.FormattingEnabled != value)
				{
					XInputElement.FormattingEnabled = value;
					UpdateItemsCountForUnboundMode();
					NotifyFormattingEnabledChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the Position property of the underlying CurrencyManager should be updated when the SelectedIndex changes.
		/// </summary>
		[
		C1Category("Data"), 
		C1Description("InputComboBox.UpdateListPosition", "Indicates whether the Position property of the underlying CurrencyManager should be updated when the SelectedIndex changes."), 
		DefaultValue(true)]
		public bool UpdateListPosition
		{
			get { return XInputElement.UpdateListPosition;}
			set
			{
				if (XInputElement.UpdateListPosition != value)
				{
					XInputElement.UpdateListPosition = value;
					SyncListPosition();
				}
			}
		}

		/// <summary>
		/// Gets a value indicating that it has an IList. 
		/// </summary>
		[ Browsable(false), EditorBrowsable( EditorBrowsableState.Never)]
		public bool HasDataManager
		{
			get{ return _dataManager != null; }
		}

		/// <summary>
		/// Gets a value indicating that the underlying bound data source has exposed the members
		/// necessary to provide for Mismatch error handling.
		/// </summary>
		internal bool UsesDataBinding
		{
			get 
			{
				return HasDataManager && _valuePropDesc != null && _displayMemberPropDesc != null;
			}
		}

		internal override void OnBindingContextChanged()
		{
			_inBindingContextChanged = true;
			base.OnBindingContextChanged();
			_inBindingContextChanged = false;
			// Rebinding comes after the base class has handled the new context.
			// bindingContext[...] then returns a manager from the new context.
			SetDataSource(_dataSource, _bindingMemberInfo, true);
			if (_fSelectedValueChanged && HasDataManager)
			{
				SelectedIndex = _dataManager.Position;
			}
		}

		internal override void ReplaceComponent(object newComponent, object oldComponent)
		{
			// When the designer swaps the source component, the binding moves to the new
			// component.
			if (_dataSource == oldComponent)
				DataSource = newComponent;

			base.ReplaceComponent(newComponent, oldComponent);
		}

		internal override Binding GetDefaultBinding(ControlBindingsCollection controlBindings)
		{
			// The default binding is picked in a fixed order of preference: Text, then
			// SelectedValue, then SelectedIndex.
			Binding bind = controlBindings["Text"];
			if (bind == null)
				bind = controlBindings["SelectedValue"];
			if (bind == null)
				bind = controlBindings["SelectedIndex"];
			return bind;
		}

		/// <summary>
		/// Re-entrancy guard. SetDataSource raises DataSourceChanged and DisplayMemberChanged, and
		/// it sets SelectedIndex indirectly. A handler that sets DataSource or DisplayMember again
		/// returns here and does not rebind in the middle of a rebind.
		/// </summary>
		private void SetDataSource(object newDataSource, BindingMemberInfo newBindingMemberInfo, bool force)
		{
			if (_inSetDataSource) // avoid infinite loop
				return;
			bool dataSourceChanged = !object.Equals(newDataSource, _dataSource);
			bool bindingMemberChanged = newBindingMemberInfo.BindingMember != _bindingMemberInfo.BindingMember;
			// Nothing is rebuilt unless the source or display member really changed, or the caller
			// forces it. OnBindingContextChanged, DataSourceInitialized and DataSourceDisposed
			// force it.
			if (!(force || dataSourceChanged || bindingMemberChanged))
				return;
			try
			{
				_inSetDataSource = true;
				UnwireDataSource();
				_dataSource = newDataSource;
				_bindingMemberInfo = newBindingMemberInfo;
				WireDataSource();
				// A source that implements ISupportInitializeNotification and is not yet
				// initialized only gets wired here. Members are resolved later, when its
				// Initialized event calls back with force.
				if (_dataSourceInitialized)
				{
					CurrencyManager data = null;
					BindingContext bindingContext = null;
					C1InputPanel panel = InputPanel;
					if (panel != null)
						bindingContext = panel.BindingContext;
					PropertyDescriptor oldDisplayMemberPropDescriptor = _displayMemberPropDesc;
					PropertyDescriptor oldValuePropertyDescriptor = _valuePropDesc;

					_displayMemberPropDesc = null;
					_toolTipPropDesc = null;
					_valuePropDesc = null;

					// dont allow a valid DataManager unless there is a DisplayMember.
					// this fixes the case where the control has had a DataSource
					// set - but no DisplayMember was set - and the control
					// was showing a delimited list of the DataSource...
					// no member was set though so we should not show anything...
					bool checkMember = true;
					// An empty array, or an array whose first element is a string or value type,
					// is bound without a DisplayMember. Each element then is its own display text.
					// Any other source needs a DisplayMember, or it is not bound.
					Array arr = newDataSource as Array;
					if (arr != null)
					{
						if (arr.Length == 0)
							checkMember = false;

						else
						{
							// lets see if this is an array of string types or valuetypes...
							// since in that case we dont want to check for a member...
							// this way they could just have a DataSource set to a string[]
							// and not have to bother with DisplayMember...
							object value = arr.GetValue(0);
							if (value is string || (value != null && value.GetType().IsValueType))
								checkMember = false;
						}
					}

					// No binding context means no owning panel. Then data stays null, and the
					// block below detaches the current manager.
					if (newDataSource != null && bindingContext != null && (!checkMember || newBindingMemberInfo.BindingMember.Length > 0))
					{
						// Any failure while taking the manager from the binding context leaves
						// data null. That case is handled like an invalid display member.
						try
						{
							data = (CurrencyManager)bindingContext[newDataSource, newBindingMemberInfo.BindingPath];					
							foreach (PropertyDescriptor pd in data.GetItemProperties())
							{
								if (!typeof(System.Collections.IList).IsAssignableFrom(pd.PropertyType) && pd.Name == newBindingMemberInfo.BindingField)
								{
									_displayMemberPropDesc = pd;
									break;
								}
							}
						}
						catch {}

						// An invalid display member clears all three members, not only the display
						// one. Value and tooltip members are looked up on the display member's
						// path, so they cannot stay valid without it.
						if (data == null || _displayMemberPropDesc == null)
						{
							// dont let it throw - just clear the display member and keep going...
							//
							_bindingMemberInfo = new BindingMemberInfo("");
							_valueBindingMemberInfo = new BindingMemberInfo("");
							_toolTipBindingMemberInfo = new BindingMemberInfo("");
							if (checkMember && _dataManager != null)
							{
								_dataManager.ListChanged -= new ListChangedEventHandler(this.itemsListChanged);
								_dataManager.PositionChanged -= new EventHandler(this.MetaListPositionChanged);
								_dataManager = null;
							}
						}
						else
						{
							// now, only if we have a valid DataManager should we check the
							// ValueMember on it:
							if (_valueBindingMemberInfo.BindingMember.Length > 0)
							{
								// Value and tooltip members are resolved only when their binding
								// path equals the display member's path. A member on a different
								// path is cleared.
								if (_valueBindingMemberInfo.BindingPath == _bindingMemberInfo.BindingPath)
								{
									foreach (PropertyDescriptor pd in data.GetItemProperties())
									{
										if (!typeof(System.Collections.IList).IsAssignableFrom(pd.PropertyType) && pd.Name == _valueBindingMemberInfo.BindingField)
										{
											_valuePropDesc = pd;
											break;
										}
									}
								}
								if (_valuePropDesc == null)
								{
									_valueBindingMemberInfo = new BindingMemberInfo("");
								}
							}
							if (_toolTipBindingMemberInfo.BindingMember.Length > 0)
							{
								if (_toolTipBindingMemberInfo.BindingPath == _bindingMemberInfo.BindingPath)
								{
									foreach (PropertyDescriptor pd in data.GetItemProperties())
									{
										if (!typeof(System.Collections.IList).IsAssignableFrom(pd.PropertyType) && pd.Name == _toolTipBindingMemberInfo.BindingField)
										{
											_toolTipPropDesc = pd;
											break;
										}
									}
								}
								if (_toolTipPropDesc == null)
								{
									_toolTipBindingMemberInfo = new BindingMemberInfo("");
								}
							}
						}
					}
					bool managerChanged = false;
					// The old manager's handlers are removed before the new one's are added.
					// Without this, ListChanged or PositionChanged from a list no longer shown
					// would still rebuild these items.
					if (!object.Equals(_dataManager, data))
					{
						if (_dataManager != null)
						{
							_dataManager.ListChanged -= new ListChangedEventHandler(this.itemsListChanged);
							_dataManager.PositionChanged -= new EventHandler(this.MetaListPositionChanged);
						}
						_dataManager = data;
						if (_dataManager != null)
						{
							_dataManager.ListChanged += new ListChangedEventHandler(this.itemsListChanged);
							_dataManager.PositionChanged += new EventHandler(this.MetaListPositionChanged);
						}
						managerChanged = true;
					}
					// NotifyValueMemberChanged resets the pending value to DBNull. The current
					// SelectedValue is taken only after that, so it is not overwritten.
					if (_valuePropDesc != oldValuePropertyDescriptor)
					{
						NotifyValueMemberChanged();
						_valueBeforeBindingUpdate = SelectedValue;
						NotifySelectedValueChanged();
					}
					// Items are rebuilt only when the manager or the display descriptor changed. A
					// new tooltip descriptor alone does not trigger a rebuild.
					if (managerChanged || _displayMemberPropDesc != oldDisplayMemberPropDescriptor)
						UpdateItemsCountForUnboundMode();
				}
				// Change events fire while _inSetDataSource is still set. Handlers see the new
				// state, but they cannot start a nested rebind.
				if (dataSourceChanged)
					NotifyDataSourceChanged();
				if (bindingMemberChanged)
					NotifyDisplayMemberChanged();
			}
			finally
			{
				// Cleared in finally. An exception thrown while binding does not leave the control
				// unable to rebind.
				_inSetDataSource = false;
			}
		}

		private void WireDataSource()
		{
			if (_dataSource is System.ComponentModel.IComponent)
			{
				((System.ComponentModel.IComponent)_dataSource).Disposed += new EventHandler(this.DataSourceDisposed);
			}
			
			ISupportInitializeNotification dataSource = _dataSource as ISupportInitializeNotification;
			if ((dataSource != null) && !dataSource.IsInitialized)
			{
				dataSource.Initialized += new EventHandler(this.DataSourceInitialized);
				_initListeningToInitializeNotification = true;
				_dataSourceInitialized = false;
			}
			else
			{
				_dataSourceInitialized = true;
			}
		}

		private void UnwireDataSource()
		{
			if (_dataSource is System.ComponentModel.IComponent)
			{
				((System.ComponentModel.IComponent)_dataSource).Disposed -= new EventHandler(this.DataSourceDisposed);
			}
			ISupportInitializeNotification dataSource = _dataSource as ISupportInitializeNotification;
			if ((dataSource != null) && _initListeningToInitializeNotification)
			{
				dataSource.Initialized -= new EventHandler(this.DataSourceInitialized);
				_initListeningToInitializeNotification = false;
			}
		}

		/// <summary>
		/// The caller must ensure that a manager exists and that value is not null. Returns the
		/// first matching row, or -1 if none. An IBindingList that supports searching does the
		/// search itself with Find.
		/// </summary>
		private int FindStringExactIndex(object value)
		{
			//  Search for an exact match in the given list

			System.Collections.IList dm = _dataManager.List;
			if (_valuePropDesc == null)
			{
				// we didn't bind to anything - probably a datasource
				// that is not a list.
				//
				for (int i=0; i < dm.Count; i++)
				{
					if (value.Equals(dm[i]))
					{
						return i;
					}
				}
			}
			else
			{
				IBindingList bindingList = dm as IBindingList;
				if (bindingList != null && bindingList.SupportsSearching)
					return bindingList.Find(_valuePropDesc, value);

				for (int i=0; i < dm.Count; i++)
				{
					if (value.Equals(_valuePropDesc.GetValue(dm[i])))
					{
						return i;
					}
				}
			}
			return -1;

		}

		private void SetSelectedValue(object value)
		{
			if (HasDataManager)
			{
				if (value == null || value is System.DBNull)
				{
					SelectedIndex = -1;
                    
					return;
				}

				int index = FindStringExactIndex(value);

				// When no row matches yet, the value is kept as pending. RebuildItems selects it
				// once the list has rows that match.
				if (index < 0)
				{
					// if there is no match, delay a bit until the bindings set the value
					_valueBeforeBindingUpdate = value;
					return;
				}
				SelectedIndex = index;
			}
			else
			{
				// When unbound, this only records that a value arrived during a binding-context
				// change. OnBindingContextChanged then selects the manager's position after it has
				// bound.
				if (_inBindingContextChanged)
				{
					_fSelectedValueChanged = true;
				}
			}
		}

		/// <summary>
		/// Returns true when the items were out of step with the bound list and a rebuild was
		/// started. Example: a list of 3 rows and 3 items, where row 2 now shows "b" but item 2
		/// still says "B", gives true.
		/// </summary>
		private bool UpdateItemsCountForUnboundMode()
		{
			bool result = false;
			if (HasDataManager)
			{
				System.Collections.IList managerlist = _dataManager.List;
				result = (managerlist.Count != _itemCollection.Count);
				if (!result)
				{
					// the counts are right - but we need to check to make sure that
					// the DisplayMember's are the same...

					for (int i=0; i < managerlist.Count; i++)
					{
						if (GetItemText(managerlist[i]) != _itemCollection[i].Text)
						{
							result = true;
							break;
						}
					}
				}

				if (result)
				{
					// The old index is read before the rebuild starts. Without UpdateListPosition,
					// newSel stays -1 and the selection is dropped.
					int newSel = -1;
					if (UpdateListPosition)
						newSel = SelectedIndex;

					ComboBoxElement elem = Element;
					elem.ItemsDirty = true;
					elem.IsItemListValid = false;

					elem.SetHighlightedItem(null, false);
					if (!UpdateListPosition)
						elem.SelectedItem = null;
					else if ( newSel >= 0 || !IsDataBound)
						SelectedIndex = _dataManager.Position;
				}
			}
			return result;
		}

		/// <summary>
		/// Regenerates every option from the bound list, with display text and tooltip. The pending
		/// value is then selected again, or the selection is cleared if that value is null or DBNull.
		/// </summary>
		internal void RebuildItems()
		{
			if (XInputElement.ItemsDirty && HasDataManager)
			{
				_itemCollection.Clear();
				System.Collections.IList managerlist = _dataManager.List;
				for (int i=0; i < managerlist.Count; i++)
				{
					_itemCollection.Add(new InputOption(GetItemText(managerlist[i])){ToolTipText = GetItemToolTip(managerlist[i])});
				}
				XInputElement.ItemsDirty = false;
				Element.RebuildItemList();
				if (_valuePropDesc != null)
				{
					if (_valueBeforeBindingUpdate == null || _valueBeforeBindingUpdate is DBNull)
						SelectedIndex = -1;
					else
						SelectedIndex = FindStringExactIndex(_valueBeforeBindingUpdate);
				}
			}
		}

		internal void SaveSelectedValue()
		{
			_savedSelectedValue = SelectedValue;
		}

		internal void RestoreSelectedValue()
		{
			SetSelectedValue(_savedSelectedValue);
		}

		#region Event bridge

		private void DataSourceInitialized(object sender, EventArgs e)
		{
			SetDataSource(_dataSource, _bindingMemberInfo, true);
		}

		/// <summary>
		/// A disposed component source is unbound, with force, so no stale manager stays attached.
		/// </summary>
		private void DataSourceDisposed(object sender, EventArgs e)
		{
			SetDataSource(null, new BindingMemberInfo(""), true);
		}
		private void itemsListChanged(object sender, ListChangedEventArgs e)
		{
			UpdateItemsCountForUnboundMode();
		}

		private void MetaListPositionChanged(object sender, EventArgs e)
		{
			// When a rebuild happened, it already set the selection. The manager position is only
			// applied when the items were already in step.
			if(!UpdateItemsCountForUnboundMode() && HasDataManager && UpdateListPosition && (SelectedIndex >= 0 || !IsDataBound))
				SelectedIndex = _dataManager.Position;
		}
		#endregion

		#endregion

		#region DropDownStyle

		/// <summary>
		/// Gets or sets a value specifying the style of the InputComboBox.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputComboBox.DropDownStyle", "Specifies the style of the InputComboBox.")]
		[DefaultValue(InputComboBoxStyle.DropDown)]
		public InputComboBoxStyle DropDownStyle
		{
			get 
			{
				if (!Element.IsEditable)
					return InputComboBoxStyle.DropDownList;
				else
					return InputComboBoxStyle.DropDown;
			}
			set 
			{ 
				Element.SetHostedMode(!(value == InputComboBoxStyle.DropDownList));
			}
		}

		#endregion
	
		#region AutoCompleteMode

		/// <summary>
		/// Gets or sets a value indicating that automatic completion is enabled for InputComboBox.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputComboBox.AutoCompleteMode", "An option that controls how automatic completion works for the InputComboBox.")]
		[DefaultValue(InputAutoCompleteMode.Append)]
		public InputAutoCompleteMode AutoCompleteMode
		{
			get 
			{
				return Element.AutoCompleteMode; 
			}
			set 
			{ 
				Element.AutoCompleteMode = value;
			}
		}

		#endregion

		#region Items

		/// <summary>
		/// Gets the items of the InputComboBox.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputComboBox.Items", "Collection of items in this InputComboBox.")]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content)]
		public InputComboBoxItemCollection Items
		{
			get { 
				if (HasDataManager)
                    Element.EnsureItems(false);

				return _itemCollection; 
			}
		}

		/// <summary>
		/// Returns true if this collection should be persisted
		/// </summary>
		/// <returns>Whether this collection should be persisted</returns>
		protected bool ShouldSerializeItems()
		{
			// Items are persisted only when unbound. Bound items are regenerated from the data
			// list.
			return !HasDataManager && (_itemCollection.Count > 0);
		}

		#endregion

		#region Text

		/// <summary>
		/// Gets or sets a text.
		/// </summary>
		public override string Text
		{
			get 
			{
				string nt = string.Empty;
				if (UsesDataBinding)
				{
					int selectedIndex = SelectedIndex;
					if (selectedIndex >= 0)
						nt = GetItemText(_dataManager.List[selectedIndex]);
				}
				else
				{
					nt = Element.EditText;
				}
				return nt;
			}
			set
			{
				if (value == null)
					value = string.Empty;
				Element.EditText = value;
			}
		}

		#endregion
		
		#region AutoEllipsis

		/// <summary>
		/// Gets or sets a value indicating that InputComboBox's display area extends beyond the width of the component.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputComboBox.AutoEllipsis", "Enables the automatic handling of text that extends beyond the width of the component.")]
		[DefaultValue(true)]
		public bool AutoEllipsis
		{
			get 
			{
				return Element.AutoEllipsis; 
			}
			set 
			{
				if (AutoEllipsis != value)
				{
					Element.AutoEllipsis = value;
					C1InputPanel panel = InputPanel;
					if (panel != null)
						panel.Invalidate();
				}
			}
		}

		#endregion
	
		#region MaximumLength

		/// <summary>
		/// Gets or sets a value indicating the maximum length of the string in the Text property of
		/// this InputComboBox.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputComboBox.MaxLength", "The maximum length of the string in the Text property in this InputComboBox.")]
		[DefaultValue(250)]
		[Localizable(true)]
		public int MaxLength
		{
			get 
			{
				return Element.EditBox.MaxLength; 
			}
			set 
			{
				Element.EditBox.MaxLength = value; 
			}
		}

		#endregion

		#region TextAlign

		/// <summary>
		/// Gets or sets the alignment of text in the component.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputComboBox.TextAlign", "Specifies how text is aligned in the InputComboBox.")]
		[DefaultValue(HorizontalAlignment.Left)]
		[Localizable(true)]
		public HorizontalAlignment TextAlign
		{
			get 
			{
				return Element.TextAlignment;
			}
			set 
			{
				Element.TextAlignment = value;
			}
		}

		#endregion

		#region CueBanner

		/// <summary>
		/// Gets or sets the textual cue, or tip, that is displayed by the edit control to prompt the user for information.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputComboBox.CueBanner", "Textual cue, or tip, to prompt the user for information.")]
		[DefaultValue("")]
		[Localizable(true)]
		public string CueBanner
		{
			get 
			{
				return Element.EditorText; 
			}
			set 
			{
				Element.EditorText = value; 
			}
		}

		#endregion
		#region MaxDropDownItems

		/// <summary>
		/// Gets or sets the maximum number of entries to display in the drop-down list.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputComboBox.MaxDropDownItems", "The maximum number of entries to display in the drop-down list.")]
		[DefaultValue(8)]
		public int MaxDropDownItems
		{
			get 
			{
				return Element.PageSize; 
			}
			set
			{	
				// The allowed range is 1..100. The constraint helpers are called only when the
				// value falls outside it.
				if (value < 1)
					InputUtil.ConstraintGE(value, 1, "MaxDropDownItems");
				if (value > 100)
					InputUtil.ConstraintLE(value, 100, "MaxDropDownItems");
				Element.PageSize = value; 
			}
		}

		#endregion
		#region GripHandleVisible

		/// <summary>
		/// Gets or sets whether the user is allowed to resize the drop-down's size.
		/// </summary>
		[C1Category("Appearance")]
		[C1Description("InputComboBox.GripHandleVisible", "Indicates whether the drop-down list can be resized.")]
		[DefaultValue(false)]
		public bool GripHandleVisible
		{
			get 
			{
				return Element.GripHandleVisible; 
			}
			set
			{
				Element.GripHandleVisible = value;
			}
		}

		#endregion
		#region MismatchValueErrorText

		/// <summary>
		/// Gets or sets a string that displayed in the inoutpanel if the user tapes the text
		/// that doesn't match any rows in the lookup table.
		/// </summary>
		[C1Category("Localization")]
		[C1Description("InputComboBox.MismatchValueErrorText", "Error message that appears if the typed text doesn't match any row in the lookup table.")]
		[Localizable(true)]
		public string MismatchValueErrorText
		{
			get 
			{
				return Element.NotFoundMessage;
			}
			set 
			{ 
				if (value == null)
					value = string.Empty;
				Element.NotFoundMessage = value; 
			}
		}

		/// <summary>
		/// Returns true if this value should be persisted
		/// </summary>
		/// <returns>Whether this value should be persisted</returns>
		protected bool ShouldSerializeMismatchValueErrorText()
		{
			// The default text comes from InputDefaults. It is persisted only when it
			// differs from that default.
			return MismatchValueErrorText != InputDefaults.ValueOutOfScopeMessage;
		}

		/// <summary>
		/// Resets to default value
		/// </summary>
		protected void ResetMismatchValueErrorText()
		{
			MismatchValueErrorText = InputDefaults.ValueOutOfScopeMessage;
		}

		#endregion
		#region ReadOnly

		/// <summary>
		/// Gets or sets a value indicating whether the contents of the editor can be changed.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputComboBox.ReadOnly", "Indicates whether the contents of the component can be changed.")]
		[DefaultValue(false)]
		public bool ReadOnly
		{
			get 
			{
				return XInputElement.OwnReadOnly;
			}
			set 
			{ 
				if (XInputElement.OwnReadOnly != value)
				{
					XInputElement.OwnReadOnly = value;
					ApplyReadOnly();
				}
			}
		}
		#endregion
		#region SelectedIndex 

		/// <summary>
		/// Gets or sets the index specifying the currently selected item.
		/// </summary>
		[Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Bindable(true)]
		public int SelectedIndex
		{
			get
			{
				if (_suspendItemSelection != int.MaxValue)
					return _suspendItemSelection;
				else
					return Element.SelectedIndex;
			}
			set 
			{
				// An assignment made while another one is running is ignored. This stops position
				// changes raised by the bindings from re-selecting in a loop.
				if (_suspendItemSelection == int.MaxValue)
				{
					try
					{
						_suspendItemSelection = value;
						Element.EnsureItems(false);
						// suppress item update while changing SelectedIndex which 
						// it is done by the bindings while toggling positions.
						if (value < 0 || value >= _itemCollection.Count)
						{
							// -1 clears the selection. Any other index outside 0..Count-1 throws.
							// The finally block still restores the int.MaxValue sentinel.
							if (value != -1)
								throw new System.IndexOutOfRangeException("The value of the SelectedIndex property is out of range.");
							else
								Element.SetSelectedItem(null, true);
						}
						else
						{
							InputOption option = _itemCollection[value] as InputOption;
							if (option != null)
								Element.SetSelectedItem(option.ComboItem, true);
						}
					}
					finally
					{
						_suspendItemSelection = int.MaxValue;
					}
				}

			}
		}

		#endregion
		#region SelectedOption 

		/// <summary>
		/// Gets or sets the selected option in the InputComboBox.
		/// </summary>
		[Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public InputOption SelectedOption
		{
			get
			{
				ComboItem item = Element.SelectedItem;
				if (item != null)
					return(InputOption)item.InputComponent;
				return null;
			}
			set 
			{ 
				Element.EnsureItems(false);
				if (value == null)
					Element.SetSelectedItem(null, true);
				else if (_itemCollection.IndexOf(value) >= 0)
					Element.SetSelectedItem(value.ComboItem, true);
			}
		}

		#endregion
		#region HighlightedIndex 

		/// <summary>
		/// Gets or sets the index specifying the currently highlighted option.
		/// </summary>
		[Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int HighlightedIndex
		{
			get
			{
				return Element.HighlightedIndex;
			}
			set 
			{
				Element.EnsureItems(false);
				if (value < 0 || value >= _itemCollection.Count)
				{
					if (value == -1)
						Element.HighlightedItem = null;
					else
						throw new System.IndexOutOfRangeException("The value of the HighlightedIndex property is out of range.");
				}
				else
				{
					InputOption option = _itemCollection[value] as InputOption;
					if (option != null)
						Element.HighlightedItem = option.ComboItem;
				}
			}
		}

		#endregion
		#region HighlightedOption 

		/// <summary>
		/// Gets or sets the highlighted option in the InputComboBox.
		/// </summary>
		[Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public InputOption HighlightedOption
		{
			get
			{
				ComboItem item = Element.HighlightedItem;
				if (item != null)
					return(InputOption)item.InputComponent;
				return null;
			}
			set 
			{ 
				Element.EnsureItems(false);
				if (value == null)
					Element.HighlightedItem = null;
				else if (_itemCollection.IndexOf(value) >= 0)
					Element.HighlightedItem = value.ComboItem;
			}
		}
		#endregion
		#region ContextMenuStrip

		/// <summary>
		/// Gets or sets the shortcut menu (ContextMenuStrip Class) associated
		/// with the Control.
		/// </summary>
		[ EditorBrowsable(EditorBrowsableState.Advanced), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public ContextMenuStrip ContextMenuStrip
		{
			get { return Element.EditBox.ContextMenuStrip; }
			set { Element.EditBox.ContextMenuStrip = value; }
		}
		#endregion
		#region TextBox

		/// <summary>
		/// Gets or sets the textbox control for advanced editing.
		/// </summary>
		[ EditorBrowsable(EditorBrowsableState.Advanced), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public TextBox TextBox
		{
			get { return Element.EditBox; }
		}

		#endregion TextBox

		#region InitialSelection

		/// <summary>
		/// Gets or sets the selction postion when input focus is received.
		/// </summary>
		[ C1Category("Behavior"),
		C1Description("InputTextBox.InitialSelection", "The selection position when a control receives input focus."),
		DefaultValue(InitialSelection.SelectAll)]
		public InitialSelection InitialSelection
		{
			get 
			{ 
				return Element.InitialSelection; 
			}
			set 
			{
				Element.InitialSelection = value;
			}
		}

		#endregion InitialSelection

		#region HIDDEN PROPERTIES

		/// <summary>
		/// Gets bound value.
		/// </summary>
		[Bindable(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override object BoundValue
		{
			get
			{
				return base.BoundValue;
			}
			// Assignments are ignored, so the bound value cannot be set through this property.
			set
			{
				// IGNORE SetValue
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override string DataField
		{
			get
			{
				return base.DataField;
			}
			set
			{
				// IGNORE DataField
			}
		}

		#endregion

		#region Events
		#region DataSourceChanged
		/// <summary>
		/// Fires when the DataSource property changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputComboBox.DataSourceChanged", "Fires when the DataSource property changes.")]
		public event EventHandler DataSourceChanged;

		/// <summary>
		/// Fires the <see cref="DataSourceChanged"/> event.
		/// </summary>
		/// <param name="e">EventArgs that contains the event data.</param>
		protected virtual void OnDataSourceChanged(EventArgs e)
		{
			if (DataSourceChanged != null)
				DataSourceChanged(this, e);
		}

		internal void NotifyDataSourceChanged()
		{
			_valueBeforeBindingUpdate = DBNull.Value;
			// A new source makes any pending value meaningless, so it is reset to DBNull.
			if (!IsDisposed)
				OnDataSourceChanged(EventArgs.Empty);
		}

		#endregion
		#region DisplayMemberChanged

		/// <summary>
		/// Fires when the DisplayMember property changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputComboBox.DisplayMemberChanged", "Fires when the DisplayMember property changes.")]
		public event EventHandler DisplayMemberChanged;

		/// <summary>
		/// Fires the <see cref="DisplayMemberChanged"/> event.
		/// </summary>
		/// <param name="e">EventArgs that contains the event data.</param>
		protected virtual void OnDisplayMemberChanged(EventArgs e)
		{
			if (DisplayMemberChanged != null)
				DisplayMemberChanged(this, e);
		}

		internal void NotifyDisplayMemberChanged()
		{
			if (!IsDisposed)
				OnDisplayMemberChanged(EventArgs.Empty);
		}
		#endregion
		#region ValueMemberChanged

		/// <summary>
		/// Fires when the ValueMember property changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputComboBox.ValueMemberChanged", "Fires when the ValueMember property changes.")]
		public event EventHandler ValueMemberChanged;

		/// <summary>
		/// Fires the <see cref="ValueMemberChanged"/> event.
		/// </summary>
		/// <param name="e">EventArgs that contains the event data.</param>
		protected virtual void OnValueMemberChanged(EventArgs e)
		{
			if (ValueMemberChanged != null)
				ValueMemberChanged(this, e);
		}

		internal void NotifyValueMemberChanged()
		{
			_valueBeforeBindingUpdate = DBNull.Value;
			if (!IsDisposed)
				OnValueMemberChanged(EventArgs.Empty);
		}

		#endregion ValueMemberChanged
		#region SelectedValueChanged

		/// <summary>
		/// Fires when the SelectedValue property changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputComboBox.SelectedValueChanged", "Fires when the SelectedValue property changes.")]
		public event EventHandler SelectedValueChanged;

		protected virtual void OnSelectedValueChanged(EventArgs e)
		{
			if (SelectedValueChanged != null)
				SelectedValueChanged(this, e);
		}

		internal void NotifySelectedValueChanged()
		{
			if (!IsDisposed)
				OnSelectedValueChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Acts only when the selected value differs from the last one seen. That value is written
		/// back through the SelectedValue binding only if the change did not come from the binding
		/// itself. SelectedValueChanged is raised in both cases.
		/// </summary>
		internal void SyncSelectedValue()
		{
			if (!IsDisposed && HasDataManager)
			{
				object selected = this.SelectedValue;
				if (!Object.Equals(_valueBeforeBindingUpdate, selected))
				{
					_valueBeforeBindingUpdate = selected;
					if (!_inBindingSource && dataBindings != null)
					{
						Binding bind = DataBindings["SelectedValue"];
						if (bind != null && bind.IsBinding)
						{
							// If the change comes from the panel, write the value back
							// to the data source.
							_selectedValueChanged = selected;
							try
							{
								bind.WriteValue();
							}
							finally
							{
								_selectedValueChanged = null;
							}
						}
					}
					NotifySelectedValueChanged();
				}
			}
		}

		#endregion
		#region FormattingEnabledChanged 

		/// <summary>
		/// Fires when the FormattingEnabled property changes.
		/// </summary>
		[C1Category("PropertyChanged", "Property Changed")]
		[C1Description("InputComboBox.FormattingEnabledChanged", "Fires when the FormattingEnabled property changes.")]
		public event EventHandler FormattingEnabledChanged;

		/// <summary>
		/// Fires the <see cref="FormattingEnabledChanged"/> event.
		/// </summary>
		/// <param name="e">EventArgs that contains the event data.</param>
		protected virtual void OnFormattingEnabledChanged(EventArgs e)
		{
			if (FormattingEnabledChanged != null)
				FormattingEnabledChanged(this, e);
		}

		internal void NotifyFormattingEnabledChanged()
		{
			if (!IsDisposed)
				OnFormattingEnabledChanged(EventArgs.Empty);
		}
		#endregion
		#region Format
		/// <summary>
		/// Format the display value in the input box that is bound to the data source.
		/// </summary>
		[C1Category("Data")]
		[C1Description("InputComboBox.Format", "Formats a display value in the InputComboBox that is bound to a data source.")]
		public event ListControlConvertEventHandler Format;

		/// <summary>
		/// Fires the <see cref="Format"/> event.
		/// </summary>
		/// <param name="e">EventArgs that contains the event data.</param>
		protected virtual void OnFormat(ListControlConvertEventArgs e)
		{
			if (Format != null)
				Format(this, e);
		}

		internal void RaiseFormat(ListControlConvertEventArgs e)
		{
			if (!IsDisposed)
				OnFormat(e);
		}

		#endregion
		#region Selected index changed

		[C1Category("Behavior")]
		[C1Description("InputComboBox.SelectedIndexChanged", "Fires when the value of the SelectedIndex property changes.")]
		public event EventHandler SelectedIndexChanged;

		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			if (SelectedIndexChanged != null)
				SelectedIndexChanged(this, e);
		}

		internal void NotifySelectedIndexChanged()
		{
			if (!IsDisposed)
				OnSelectedIndexChanged(EventArgs.Empty);
		}

		#endregion
		#region Highlighted index changed

		[C1Category("Behavior")]
		[C1Description("InputComboBox.HighlightedIndexChanged", "Fires when the value of the HighlightedIndex property changes.")]
		public event EventHandler HighlightedIndexChanged;

		protected virtual void OnHighlightedIndexChanged(EventArgs e)
		{
			if (HighlightedIndexChanged != null)
				HighlightedIndexChanged(this, e);
		}

		internal void NotifyHighlightedIndexChanged()
		{
			if (!IsDisposed)
				OnHighlightedIndexChanged(EventArgs.Empty);
		}
		#endregion
		#region BoundValueChanged

		[System.ComponentModel.Browsable(false), System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler BoundValueChanged;

		#endregion

		#endregion

		/// <summary>
		/// Gets the text for the specified item in this InputComboBox. 
		/// </summary>
		/// <param name="item">An item that represents the item to return the text for.</param>
		/// <returns>The string value of the item  if found in the collection. otherwise empty string.</returns>
		public string GetItemText(object item)
		{
			object value;
			if (_displayMemberPropDesc != null)
				value = _displayMemberPropDesc.GetValue(item);
			else
				value = item;

			// With formatting on, Format handlers may replace the value. null gives an empty
			// string. Other non-string values use the current culture, so 3.5 gives "3,5" under a
			// German culture.
			if (XInputElement.FormattingEnabled)
			{
				ListControlConvertEventArgs convertEvent = new ListControlConvertEventArgs(value, typeof(string), item);
				RaiseFormat(convertEvent);
				value = convertEvent.Value;
			}
			if (value == null)
				return string.Empty;
			if (value is string)
				return (string)value;

			return Convert.ToString(value, CultureInfo.CurrentCulture);
		}

		private string GetItemToolTip(object item)
		{
			object value = null;
			if (_toolTipPropDesc != null)
				value = _toolTipPropDesc.GetValue(item);

			if (value == null)
				return string.Empty;
			if (value is string)
				return (string)value;

			return Convert.ToString(value, CultureInfo.CurrentCulture);
		}

		[ EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputComboBox;
		}

		internal override void CreateInputElement()
		{
			XInputElement = new ComboBoxElement(this);
		}

		internal override void CreateItems()
		{
			_itemCollection = new InputComboBoxItemCollection(this);
		}

		internal override void ClearItems()
		{
			_itemCollection.Clear(true);
		}

		[ EditorBrowsable(EditorBrowsableState.Never)]
		public override void ClearCollectionOnDesignSurface(IComponentChangeService changeService)
		{
			foreach(object obj in _itemCollection)
				((InputComponent)obj).ClearCollectionOnDesignSurface(changeService);
			// Changing and changed notifications surround the clear, so the design surface records
			// the Items change.
			PropertyDescriptor changingMember = TypeDescriptor.GetProperties(this)["Items"];
			changeService.OnComponentChanging(this, changingMember);
			_itemCollection.Clear(true);
			changeService.OnComponentChanged(this, changingMember, null, null);
		}

		protected override int DefaultElementWidth
		{
			get { return 100;}
		}
		
		protected override int DefaultWidth
		{
			get { return 100;}
		}

		protected override InputContentAlignment NotSetVerticalAlign
		{
			get { return InputContentAlignment.Near;}
		}

		internal override Control HostedControl
		{
			get { return TextBox; }
		}

		internal override bool HasFixedHeight
		{
			get { return false;}
		}

		internal override InputComponentCollection GetComponents()
		{
			return _itemCollection;
		}

		internal override ElementList GetElements()
		{
			return ((InputElementBase)Element).DropPanel.GetElements();
		}
		#region TypePicker method and data

		// modify GetNewItemTypes to customize drop-down list of DblClick popup menu
		internal override NewItemType[] GetNewItemTypes()
		{
			return new NewItemType[]{
				NewItemType.InputGroupHeader,
				NewItemType.InputOption
							};
		}

		// modify  GetDefaultNewTypeIndex to change default menu item
		internal override int GetDefaultNewTypeIndex()
		{
			return 1;
		}

		#endregion // TypePicker method and data

		#region Saving/Loading

		internal override string GetEditorCaption()
		{
			return Strings.ComboBoxCollectionEditor;
		}

		/// <summary>
		/// Items are cleared first, so loading twice does not duplicate them. A missing attribute
		/// falls back to the same default that Save omits. The saved form therefore reloads to the
		/// same state.
		/// </summary>
		internal override void Load(XmlNode node)
		{
			_itemCollection.Clear(true);

			base.LoadCore(node, SerializationFlags.InputComboBox);

			string s = XmlUtil.Read(node, "dropDownStyle", string.Empty);
			if (s.Length > 0)
				DropDownStyle = (InputComboBoxStyle)Enum.Parse(typeof(InputComboBoxStyle), s);
			else
				DropDownStyle = InputComboBoxStyle.DropDown;

			s = XmlUtil.Read(node, "autoCompleteMode", string.Empty);
			if (s.Length > 0)
				AutoCompleteMode = (InputAutoCompleteMode)Enum.Parse(typeof(InputAutoCompleteMode), s); 
			else
				AutoCompleteMode = InputAutoCompleteMode.Append;

			AutoEllipsis = XmlUtil.Read(node, "autoEllipsis", true);
			MaxLength = XmlUtil.Read(node, "maxLength", 250);
			MaxDropDownItems = XmlUtil.Read(node, "maxDropDownItems", 8);
			GripHandleVisible = XmlUtil.Read(node, "gripHandleVisible", false);
			FormattingEnabled = XmlUtil.Read(node, "formattingEnabled", false);
			UpdateListPosition = XmlUtil.Read(node, "updateListPosition", true);
			ReadOnly = XmlUtil.Read(node, "readOnly", false);
			s = XmlUtil.Read(node, "textAlign", string.Empty);
			if (s.Length > 0)
				TextAlign = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), s); 
			else
				TextAlign = HorizontalAlignment.Left;
			CueBanner = XmlUtil.Read(node, "cueBanner", string.Empty);
			s = XmlUtil.Read(node, "mismatchValueErrorText", string.Empty);
			if (s.Length > 0)
				MismatchValueErrorText = s;
			else
				ResetMismatchValueErrorText();

			// Every element child becomes one item, in document order. Text and other non-element
			// nodes are skipped.
			foreach(XmlNode child in node.ChildNodes)
			{
				if (child.NodeType != XmlNodeType.Element)
					continue;
				InputComponent subComponent = InputComponent.Create(child, null);
				_itemCollection.Add(subComponent);
				subComponent.Load(child);
			}
		}

		internal override void Save( XmlWriter writer )
		{
			writer.WriteStartElement("comboBox");

			// All attributes must be written before the first child element. XmlWriter does not
			// allow attributes after element content has started.
			this.SaveCore(writer, SerializationFlags.InputComboBox);

			// Default values are not written, and Load restores them when the attribute is
			// missing.
			if (DropDownStyle != InputComboBoxStyle.DropDown)
				writer.WriteAttributeString("dropDownStyle", DropDownStyle.ToString());
		
			if (AutoCompleteMode != InputAutoCompleteMode.Append)
				writer.WriteAttributeString("autoCompleteMode", AutoCompleteMode.ToString()); 
			XmlUtil.Write(writer, "autoEllipsis", AutoEllipsis, true);
			XmlUtil.Write(writer, "maxLength", MaxLength, 250);
			XmlUtil.Write(writer, "maxDropDownItems", MaxDropDownItems, 8);
			XmlUtil.Write(writer, "gripHandleVisible", GripHandleVisible, false);
			XmlUtil.Write(writer, "formattingEnabled", FormattingEnabled, false);
			XmlUtil.Write(writer, "updateListPosition", UpdateListPosition, true);
			XmlUtil.Write(writer, "readOnly", ReadOnly, false);
			if (TextAlign != HorizontalAlignment.Left)
				writer.WriteAttributeString("textAlign", TextAlign.ToString());
			XmlUtil.Write(writer, "cueBanner", CueBanner, string.Empty);
			if (ShouldSerializeMismatchValueErrorText())
				writer.WriteAttributeString("mismatchValueErrorText", MismatchValueErrorText);

			foreach(object obj in _itemCollection)
				((InputComponent)obj).Save(writer);
			writer.WriteEndElement();
		}

		#endregion
		#region Property <--> Property of Element

		internal ComboBoxElement Element
		{
			get { return (ComboBoxElement)XInputElement; }
		}

		/// <summary>
		/// Pushes SelectedIndex to the manager's Position, only when UpdateListPosition is on and a
		/// list is bound.
		/// </summary>
		internal void SyncListPosition()
		{
			if (!UpdateListPosition || !HasDataManager) return;
			int pos = SelectedIndex;
			if (_dataManager.Position != pos)
				_dataManager.Position = pos;
		}

		internal override void ApplyReadOnly()
		{
			Element.ReadOnly = EffectiveReadOnly;
		}

		/// <summary>
		/// Tooltips are updated in place and the items are not rebuilt.
		/// </summary>
		internal void RefreshToolTips()
		{
			if (HasDataManager && !XInputElement.ItemsDirty)
			{
				// This assumes the items match the bound list row for row. Each item index is used
				// directly as a row index.
				System.Collections.IList managerlist = _dataManager.List;
				for (int i = 0; i < _itemCollection.Count; i++)
				{
					((InputOption)_itemCollection[i]).ToolTipText = GetItemToolTip(managerlist[i]);
				}
			}
		}

		#endregion
	}
}

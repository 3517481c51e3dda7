using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using C1.Framework;
using C1.Win.InputPanel;
using C1.Win.InputPanel.Localization;

/// <summary>
/// Builds and rebinds a panel's input components from a data source and member, naming them through
/// the designer site when one exists.
/// </summary>
internal class InputPanelDataBinder  // designer binding engine
{
    private const int TextBoxWidth = 200;
    private const int SeparatorWidth = 333;
    private const int NumericWidth = 100;
    private const int IntegerWidth = 100;
    private const int ImageWidth = 90;
    private const int ImageHeight = 90;

    private C1InputPanel _control;
    private object _dataSource;
    private string _dataMember = string.Empty;

    internal InputPanelDataBinder(C1InputPanel control)
    {
        _control = control;
    }

    internal object DataSource
    {
        get { return _dataSource; }
        set
        {
            // Reference comparison, so assigning the same object again does nothing.
            if (_dataSource != value)
            {
                // Moving from one source to another outside initialization resets the member,
                // because it names a list of the old source. During initialization both values may
                // arrive in any order.
                if (_dataSource != null && !_control.IsInitializing)
                {
                    _dataMember = string.Empty;
                }
                UpdateDataSource(value, _dataMember);
            }
        }
    }

    internal string DataMember
    {
        get { return _dataMember; }
        set
        {
            // Null is stored as empty so every check sees one value for "no member".
            if (value == null)
            {
                value = string.Empty;
            }

            if (_dataMember != value)
            {
                // Without a source the member is only stored; it takes effect when a source is
                // assigned.
                if (_dataSource != null)
                {
                    UpdateDataSource(_dataSource, value);
                }
                else
                {
                    _dataMember = value;
                }
            }
        }
    }

    internal void SetDataSource(object value, string dataMember)
    {
        // Stores the pair without rebuilding; existing items are only relinked.
        if (_dataSource != value || _dataMember != dataMember)
        {
            var previousDataSource = _dataSource;
            _dataSource = value;
            _dataMember = dataMember;
            if (_control.Items.Count > 0)
            {
                RelinkExistingComponents(previousDataSource);
            }
        }
    }

    /// <summary>
    /// Unlike UpdateDataSource, this always clears and rebuilds, even outside design mode and
    /// during initialization.
    /// </summary>
    internal void ReplaceDataSource(object value, string dataMember)
    {
        _dataSource = value;
        _dataMember = dataMember;

        _control.Items.Clear(true); // clear any existing items

        if (_dataSource != null)
        {
            AddItems();
        }
    }

    internal void UpdateDataSource(object value, string dataMember)
    {
        var previousDataSource = _dataSource;
        _dataSource = value;
        _dataMember = dataMember;

        // During initialization only the values are stored, so items created by designer code are
        // left alone.
        if (!_control.IsInitializing)
        {
            var control = _control;
            var nonEmptyControl = control.Items.Count > 0;
            var isDesignMode = control.IsDesignMode;

            if (nonEmptyControl && !isDesignMode)
            {
                // keep binding; don't replace items
                RelinkExistingComponents(previousDataSource);
                return;
            }

            DesignerTransaction transaction = null;
            // In design mode the rebuild runs inside one designer transaction so it forms a single
            // change.
            if (isDesignMode)
            {
                // exclude non-design text change
                if (nonEmptyControl || _dataSource != null)
                {
                    ISite site = control.Site;
                    if (site != null)
                    {
                        var host = (IDesignerHost)site.GetService(typeof(IDesignerHost));
                        if (host != null)
                        {
                            transaction = host.CreateTransaction(string.Format(DesignStrings.Misc.PopulateWithComponents,
                                site.Name));
                        }
                    }
                }
            }
            try
            {
                bool purged = false;
                if (nonEmptyControl)
                {
                    // AddItems below runs only when this returns false.
                    purged = control.PurgeItemsAtDesignTime(true);
                }

                // build only if we have purged or added items
                // or have set the data source the first time
                if (!purged && _dataSource != null)
                {
                    AddItems();
                }

                if (transaction != null)
                {
                    transaction.Commit();
                    transaction = null; // to avoid cancel
                }
            }
            finally
            {
                if (transaction != null)
                {
                    // Reached only when an exception skipped the commit; the transaction is
                    // cancelled.
                    transaction.Cancel();
                }
            }
        }
    }

    // this method maintains existing components keeping user changes to properties
    private void RelinkExistingComponents(object previousDataSource)
    {
        // Only a change from one non-null source to another relinks. Switching to or from null
        // leaves the bindings as they are.
        if (previousDataSource != _dataSource && previousDataSource != null && _dataSource != null)
        {
            // for each binding:
            foreach (InputComponent item in _control.Items)
            {
                item.ReplaceComponent(_dataSource, previousDataSource);
            }
        }
    }

    // this is the main method that populates the control
    private void AddItems()
    {
        // For a non-list source the binding context returns a PropertyManager, the cast gives
        // null, and nothing is built.
        var manager = _control.BindingContext[_dataSource, _dataMember] as CurrencyManager;

        if (manager != null)
        {
            var listName = String.Empty;
            PropertyDescriptorCollection itemProperties;
            var typedList = manager.List as ITypedList;

            if (typedList != null)
            {
                // A typed list, such as a DataView, supplies its own name and columns. Otherwise
                // the source type's name is used.
                listName = typedList.GetListName(null);
                itemProperties = typedList.GetItemProperties(null);
            }
            else
            {
                itemProperties = manager.GetItemProperties();
            }

            if (string.IsNullOrEmpty(listName))
            {
                listName = _dataSource.GetType().Name;
            }

            // EndUpdate runs in finally so an exception while adding items never leaves updates
            // suspended.
            _control.BeginUpdate();
            try
            {
                AddHeader(listName, itemProperties);
            }
            finally
            {
                _control.EndUpdate();
            }

            // accelerators
            ProcessAccelerators();

            // align labels
            ProcessLabelAlignment();
        }
    }

    private void AddHeader(string listName, PropertyDescriptorCollection itemProperties)
    {
        // header
        var header = new InputGroupHeader();
        header.Text = listName;
        _control.Items.Add(header);
        SetComponentName(header, "hdr", listName);

        // navigator
        var navigator = new InputDataNavigator();
        navigator.InitializeNewItem(_control.Items);
        navigator.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
        _control.Items.Add(navigator);
        SetComponentName(navigator, "nav", listName);

        // Bind only after container is hooked up
        navigator.SetDataBinding(_dataSource, _dataMember);

        var horzSep = new InputSeparator();
        horzSep.Width = SeparatorWidth;
        horzSep.Height = 11;
        _control.Items.Add(horzSep);
        SetComponentName(horzSep, "sep", "Line");

        // iterate through properties
        foreach (PropertyDescriptor prop in itemProperties)
        {
            var name = prop.Name;
            var caption = FormatCaption(name);

            var typ = prop.PropertyType;
            // Example: int? becomes int and gets a numeric box. Left wrapped, its type code would
            // be Object and the property would be skipped.
            if (typ.IsGenericType && typ.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                typ = typ.GetGenericArguments()[0]; // in case of a Nullable<T>, use the underlying type
            }

            // Checked before the switch because Type.GetTypeCode of an enum returns its underlying
            // integer code, which would produce a numeric box.
            if (typ.IsEnum)
            {
                // enumerated type - use a combo box:
                var label = new InputLabel();
                label.Text = string.Format("{0}:", caption);
                _control.Items.Add(label);

                var combobox = new InputComboBox();
                combobox.DropDownStyle = InputComboBoxStyle.DropDownList;
                _control.Items.Add(combobox);

                foreach (var name2 in Enum.GetValues(typ))
                {
                    var option = new InputOption();
                    // Options hold the names from ToString, matching the Text property the combo
                    // box is bound to.
                    option.Text = name2.ToString();
                    combobox.Items.Add(option);
                }

                if (prop.IsReadOnly)
                {
                    combobox.ReadOnly = true;
                }

                SetBinding(combobox, "Text", name);
                SetComponentName(label, "lbl", name);
                SetComponentName(combobox, "cmb", name);
                continue;
            }

            // Types without a case here, such as char, byte and sbyte, get no component.
            switch (Type.GetTypeCode(typ))
            {
                case TypeCode.String: // string => text box
                    {
                        var label = new InputLabel();
                        label.Text = string.Format("{0}:", caption);
                        _control.Items.Add(label);

                        var txt = new InputTextBox();
                        txt.Width = TextBoxWidth;
                        if (prop.IsReadOnly)
                        {
                            txt.ReadOnly = true;
                        }
                        _control.Items.Add(txt);

                        SetBinding(txt, "BoundValue", name);
                        SetComponentName(label, "lbl", name);
                        SetComponentName(txt, "txt", name);
                        break;
                    }
                case TypeCode.Boolean:  // bool => check box
                    {
                        var check = new InputCheckBox();
                        if (prop.IsReadOnly)
                        {
                            check.Enabled = false;
                        }
                        check.Text = caption;
                        _control.Items.Add(check);

                        SetBinding(check, "BoundValue", name);
                        SetComponentName(check, "chk", name);
                        break;
                    }
                case TypeCode.Single:   // single numeric input
                case TypeCode.Double:
                case TypeCode.Decimal:
                    {
                        var label = new InputLabel();
                        label.Text = string.Format("{0}:", caption);
                        _control.Items.Add(label);

                        var num = new InputNumericBox();
                        // Only decimal gets two fixed decimals; float and double keep the box's
                        // default format.
                        if (typ == typeof(Decimal))
                        {
                            num.Format = "N2";
                        }
                        num.Width = NumericWidth;

                        if (prop.IsReadOnly)
                        {
                            num.ReadOnly = true;
                        }
                        _control.Items.Add(num);

                        SetBinding(num, "BoundValue", name);
                        SetComponentName(label, "lbl", name);
                        SetComponentName(num, "num", name);
                        break;
                    }
                case TypeCode.Int16:    // integer numerics
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    {
                        var label = new InputLabel();
                        label.Text = string.Format("{0}:", caption);
                        _control.Items.Add(label);

                        var num = new InputNumericBox();
                        // Format "0" shows no decimals. The limits below keep entry within the
                        // property type's range, e.g. UInt16 allows 0 to 65535.
                        num.Format = "0";
                        num.Width = IntegerWidth;

                        if (prop.IsReadOnly)
                        {
                            num.ReadOnly = true;
                        }

                        switch (Type.GetTypeCode(typ))
                        {
                            case TypeCode.Int16:
                                num.Minimum = Convert.ToDecimal(Int16.MinValue);
                                num.Maximum = Convert.ToDecimal(Int16.MaxValue);
                                break;
                            case TypeCode.Int32:
                                num.Minimum = Convert.ToDecimal(Int32.MinValue);
                                num.Maximum = Convert.ToDecimal(Int32.MaxValue);
                                break;
                            case TypeCode.Int64:
                                num.Minimum = Convert.ToDecimal(Int64.MinValue);
                                num.Maximum = Convert.ToDecimal(Int64.MaxValue);
                                break;
                            case TypeCode.UInt16:
                                num.Minimum = Convert.ToDecimal(UInt16.MinValue);
                                num.Maximum = Convert.ToDecimal(UInt16.MaxValue);
                                break;
                            case TypeCode.UInt32:
                                num.Minimum = Convert.ToDecimal(UInt32.MinValue);
                                num.Maximum = Convert.ToDecimal(UInt32.MaxValue);
                                break;
                            case TypeCode.UInt64:
                                num.Minimum = Convert.ToDecimal(UInt64.MinValue);
                                num.Maximum = Convert.ToDecimal(UInt64.MaxValue);
                                break;
                        }
                        _control.Items.Add(num);

                        SetBinding(num, "BoundValue", name);
                        SetComponentName(label, "lbl", name);
                        SetComponentName(num, "num", name);
                        break;
                    }
                case TypeCode.DateTime:  // date editor
                    {
                        var label = new InputLabel();
                        label.Text = string.Format("{0}:", caption);
                        _control.Items.Add(label);

                        var dtp = new InputDatePicker();
                        dtp.Width = NumericWidth;
                        if (prop.IsReadOnly)
                        {
                            dtp.Enabled = false;  // not readonly
                        }
                        _control.Items.Add(dtp);

                        SetBinding(dtp, "BoundValue", name);
                        SetComponentName(label, "lbl", name);
                        SetComponentName(dtp, "dtp", name);
                        break;
                    }
                case TypeCode.Object:
                    // Other object types, such as Guid or TimeSpan, get no component.
                    if (typ == typeof(byte[]) || typ == typeof(object))
                    {
                        var label = new InputLabel();
                        label.Text = string.Format("{0}:", caption);
                        _control.Items.Add(label);

                        var img = new InputImage();
                        img.Width = ImageWidth;
                        img.Height = ImageHeight;
                        _control.Items.Add(img);

                        SetBinding(img, "BoundValue", name);
                        SetComponentName(label, "lbl", name);
                        SetComponentName(img, "img", name);
                    }
                    break;
            }
        }
    }

    private void SetBinding(InputComponent component, string componentPropName, string dataBindingMember)
    {
        // Example: with DataMember "Orders", the property "Total" is bound as "Orders.Total"
        // against the control's DataSource.
        string prefix = _control.DataMember; // data member may not be the name of the dataset

        if (!string.IsNullOrEmpty(prefix))
        {
            dataBindingMember = prefix + "." + dataBindingMember;
        }

        // Formatting is enabled, so values go through type conversion both when shown and when
        // parsed back.
        component.DataBindings.Add(new Binding(componentPropName, _control.DataSource, dataBindingMember, true));
    }

    /// <summary>
    /// Examples: "FirstName" becomes "First Name", "OrderID" becomes "Order ID", "first_name"
    /// becomes "first name". Names shorter than two characters are unchanged.
    /// </summary>
    private static string FormatCaption(string name)
    {
        // split between camel-case
        for (var i = 0; i < name.Length - 1; ++i)
        {
            if (char.IsLower(name[i]) && char.IsUpper(name[i + 1]))
            {
                // The space lands at i+1, so the next pass looks at the space and does not split
                // again.
                name = string.Format("{0} {1}", name.Substring(0, i + 1), name.Substring(i + 1));
            }
            else if (name[i] == '_')
            {
                name = string.Format("{0} {1}", name.Substring(0, i), name.Substring(i + 1));
            }
        }
        return name;
    }

    private void SetComponentName(InputComponent component, string prefix, string suffixCandidate)
    {
        // Only sited components are named.
        var site = component.Site;
        if (site != null)
        {
            // Spaces become underscores, e.g. the list name "Order Details" gives
            // "hdrOrder_Details".
            var fixedSuffix = suffixCandidate.Replace(' ', '_');
            var componentName = prefix + fixedSuffix;

            // if such a component already exists, use a different suffix
            if (site.Container.Components[componentName] == null)
            {
                site.Name = componentName;
            }
            else
            {
                // otherwise append a serial name
                var i = 1;
                while (true)
                {
                    componentName = string.Format("{0}{1}{2}", prefix, fixedSuffix, i);
                    if (site.Container.Components[componentName] == null)
                    {
                        site.Name = componentName;
                        break;
                    }
                    ++i;
                }
            }
        }
    }

    private void ProcessAccelerators()
    {
        // Seeded with the accelerators already on the form so new ones avoid them. Items are
        // processed in order, so earlier items pick first.
        InputUtil.AcceleratorTable accelerators = InputUtil.GetFormAccelerators(_control, false);

        foreach (InputComponent component in _control.Items)
        {
            if (component is AcceleratedItem)
            {
                bool label = false;   // caption (or label) vs. text
                if (component is InputHtmlLabel)
                {
                    label = true;  // always a label
                }
                component.Text = InputUtil.AddAccelerator(component.Text,label, accelerators);

                char accelerator = InputUtil.GetAccelerator(component.Text);
                if (accelerator != (char)0)
                {
                    // Recording each assigned key keeps later items from reusing it. Char 0 means
                    // no accelerator was assigned.
                    accelerators[accelerator] = component;
                }
            }
        }
    }

    private void ProcessLabelAlignment()
    {
        // -1 marks that no label was found; in that case widths are left unchanged.
        int maximumTextWidth = -1;
        // 1. Update (measure) the width of all labels in the input panel
        //    and calculate the maximum width.
        foreach (var comp in _control.Items)
        {
            InputLabel label = comp as InputLabel;
            if (label != null)
            {
                // layout
                label.XInputElement.Layout();
                // Example: measured widths of 40 and 62 give every label a width of 67.
                maximumTextWidth = Math.Max(maximumTextWidth, label.XInputElement.Width+5);
            }
        }

        // 2. Assign the maximum width to each label in the input panel
        //    to make all labels in the input panel to be aligned.
        if (maximumTextWidth > -1)
        {
            foreach (var comp in _control.Items)
            {
                InputLabel label = comp as InputLabel;
                if (label != null)
                {
                    label.Width = maximumTextWidth;
                    label.XInputElement.SetDirty(true, false);
                }
            }
        }
    }
}

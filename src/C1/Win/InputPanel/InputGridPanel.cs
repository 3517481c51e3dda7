using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// Represents a layout panel in the InputPanel control that places its
	/// <see cref="InputLayoutPanelBase.Items"/> in the cells of a grid: each item goes to the cell
	/// of its <see cref="InputComponent.RowIndex"/> and <see cref="InputComponent.ColumnIndex"/>
	/// and spans <see cref="InputComponent.RowSpan"/> rows and <see cref="InputComponent.ColumnSpan"/>
	/// columns. The rows and columns are sized by <see cref="RowDefinitions"/> and
	/// <see cref="ColumnDefinitions"/>: absolute sizes, automatic sizes, or percentages of the
	/// space that remains.
	/// </summary>
	public class InputGridPanel : InputLayoutPanelBase
	{
		private readonly ObservableCollection<RowDefinition> _rowDefinitions = new ObservableCollection<RowDefinition>();
		private readonly ObservableCollection<ColumnDefinition> _columnDefinitions = new ObservableCollection<ColumnDefinition>();

		/// <summary>
		/// Initializes a new instance of the <see cref="InputGridPanel"/> class, with no rows and
		/// no columns.
		/// </summary>
		public InputGridPanel()
		{
			_rowDefinitions.CollectionChanged += new NotifyCollectionChangedEventHandler(OnDefinitionsChanged);
			_columnDefinitions.CollectionChanged += new NotifyCollectionChangedEventHandler(OnDefinitionsChanged);
		}

		internal override void CreateInputElement()
		{
			XInputElement = new InputGridPanelElement(this);
		}

		/// <summary>
		/// Gets the item type of this input component.
		/// </summary>
		/// <returns>A NewItemType value indicating the type of this InputComponent.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override NewItemType GetItemType()
		{
			return NewItemType.InputGridPanel;
		}

		/// <summary>
		/// Gets the rows of the grid, top to bottom: each sized absolutely (pixels), to its
		/// content, or as a percentage of the height that remains.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputGridPanel.RowDefinitions", "The rows of the grid.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Collection<RowDefinition> RowDefinitions
		{
			get { return _rowDefinitions; }
		}

		/// <summary>
		/// Gets the columns of the grid, left to right: each sized absolutely (pixels), to its
		/// content, or as a percentage of the width that remains.
		/// </summary>
		[C1Category("Layout")]
		[C1Description("InputGridPanel.ColumnDefinitions", "The columns of the grid.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Collection<ColumnDefinition> ColumnDefinitions
		{
			get { return _columnDefinitions; }
		}

		/// <summary>
		/// The element places the elements of the items in its cells itself.
		/// </summary>
		internal override ElementList GetElements()
		{
			return null;
		}

		/// <summary>
		/// The grid is built again (the items may have come, gone or moved to other cells) before
		/// the panel is laid out again.
		/// </summary>
		internal override void OnItemsChanged()
		{
			// Hiding the control of a removed cell can paint the panel at once (Mono), and no paint
			// may lay out the grid half rebuilt.
			C1InputPanel panel = InputPanel;
			if (panel != null)
				panel.BeginUpdate();
			GridElement.RebuildGrid();
			if (panel != null)
				panel.EndUpdate();
			base.OnItemsChanged();
		}

		/// <summary>
		/// A definition added to the grid reports its later changes to it; the grid is built
		/// again for the new rows or columns.
		/// </summary>
		private void OnDefinitionsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
			{
				foreach (object item in e.OldItems)
				{
					SetDefinitionOwner(item, null);
				}
			}
			if (e.NewItems != null)
			{
				foreach (object item in e.NewItems)
				{
					SetDefinitionOwner(item, this);
				}
			}
			OnItemsChanged();
		}

		private static void SetDefinitionOwner(object definition, InputGridPanel owner)
		{
			RowDefinition row = definition as RowDefinition;
			if (row != null)
			{
				row.Owner = owner;
			}
			ColumnDefinition column = definition as ColumnDefinition;
			if (column != null)
			{
				column.Owner = owner;
			}
		}

		#region Serialization

		/// <summary>
		/// The groups of shared attributes a grid panel reads and writes; it has no text.
		/// </summary>
		private const SerializationFlags SharedAttributes = SerializationFlags.Enabled |
			SerializationFlags.WriteOnDesigner | SerializationFlags.WriteOnRuntime;

		/// <summary>
		/// Reads the attributes, then the items from the child elements. The definitions are
		/// kept as "SizeType:size" pairs separated by semicolons, for instance
		/// "Absolute:100;Percent:100".
		/// </summary>
		internal override void Load(XmlNode node)
		{
			LoadCore(node, SharedAttributes);

			_rowDefinitions.Clear();
			foreach (string[] pair in ReadDefinitions(XmlUtil.Read(node, "rowDefinitions", string.Empty)))
			{
				_rowDefinitions.Add(new RowDefinition(ParseSizeType(pair[0]), ParseSize(pair[1])));
			}
			_columnDefinitions.Clear();
			foreach (string[] pair in ReadDefinitions(XmlUtil.Read(node, "columnDefinitions", string.Empty)))
			{
				_columnDefinitions.Add(new ColumnDefinition(ParseSizeType(pair[0]), ParseSize(pair[1])));
			}
			LoadItems(node);
		}

		/// <summary>
		/// Writes the attributes, then the items as child elements.
		/// </summary>
		internal override void Save(XmlWriter writer)
		{
			writer.WriteStartElement("gridPanel");
			SaveCore(writer, SharedAttributes);

			StringBuilder rows = new StringBuilder();
			foreach (RowDefinition row in _rowDefinitions)
			{
				AppendDefinition(rows, row.SizeType, row.Height);
			}
			XmlUtil.Write(writer, "rowDefinitions", rows.ToString(), string.Empty);
			StringBuilder columns = new StringBuilder();
			foreach (ColumnDefinition column in _columnDefinitions)
			{
				AppendDefinition(columns, column.SizeType, column.Width);
			}
			XmlUtil.Write(writer, "columnDefinitions", columns.ToString(), string.Empty);

			SaveItems(writer);
			writer.WriteEndElement();
		}

		private static void AppendDefinition(StringBuilder sb, SizeType sizeType, int size)
		{
			if (sb.Length > 0)
			{
				sb.Append(';');
			}
			sb.Append(sizeType.ToString()).Append(':').Append(size.ToString(CultureInfo.InvariantCulture));
		}

		private static string[][] ReadDefinitions(string text)
		{
			if (text.Length == 0)
			{
				return new string[0][];
			}
			string[] items = text.Split(';');
			string[][] pairs = new string[items.Length][];
			for (int i = 0; i < items.Length; i++)
			{
				pairs[i] = items[i].Split(':');
			}
			return pairs;
		}

		private static SizeType ParseSizeType(string s)
		{
			return (SizeType)Enum.Parse(typeof(SizeType), s);
		}

		private static int ParseSize(string s)
		{
			return int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		#endregion

		/// <summary>
		/// The element created in CreateInputElement.
		/// </summary>
		private InputGridPanelElement GridElement
		{
			get { return (InputGridPanelElement)XInputElement; }
		}
	}
}

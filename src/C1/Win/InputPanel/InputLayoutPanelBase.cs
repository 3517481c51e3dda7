using System.ComponentModel;
using System.ComponentModel.Design;
using C1.Framework;
using C1.Win.InputPanel.Localization;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// The base class of the components that lay out other components inside one element of the
	/// panel (<see cref="InputGridPanel"/>, <see cref="InputFlowPanel"/>).
	/// </summary>
	public abstract class InputLayoutPanelBase : InputComponent
	{
		private InputComponentCollection _items;

		/// <summary>
		/// Gets the components laid out by this panel.
		/// </summary>
		[C1Category("Behavior")]
		[C1Description("InputLayoutPanelBase.Items", "Collection of input components on this layout panel.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public InputComponentCollection Items
		{
			get { return _items; }
		}

		/// <summary>
		/// Indicates whether the items should be persisted.
		/// </summary>
		protected bool ShouldSerializeItems()
		{
			return _items.Count > 0;
		}

		internal override void CreateItems()
		{
			_items = new InputComponentCollection(this);
		}

		internal override void ClearItems()
		{
			_items.Clear(true);
		}

		internal override InputComponentCollection GetComponents()
		{
			return _items;
		}

		internal override string GetEditorCaption()
		{
			return DesignStrings.Misc.PanelCollectionEditor;
		}
	}
}

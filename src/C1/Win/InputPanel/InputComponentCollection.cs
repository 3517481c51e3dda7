using System;
using System.Collections;
using System.ComponentModel;
using C1.Framework;

namespace C1.Win.InputPanel
{
	/// <summary>
	/// The components of a <see cref="C1InputPanel"/>, or of a component that holds others (a
	/// menu, a combo box, a layout panel). Adding a component joins it to the owner: its element
	/// goes into the owner's element list, it takes the owner's panel, and the panel is laid out
	/// again; removing it takes it off the same way.
	/// </summary>
	[ListBindable(false)]
	public class InputComponentCollection : CollectionBase
	{
		private readonly C1InputPanel _panel;
		private readonly InputComponent _ownerComponent;

		/// <summary>
		/// Creates the collection of the panel's own components.
		/// </summary>
		/// <param name="panel">The panel that owns the collection.</param>
		public InputComponentCollection(C1InputPanel panel)
		{
			_panel = panel;
		}

		/// <summary>
		/// Creates the collection of the components held by a component.
		/// </summary>
		/// <param name="owner">The component that owns the collection.</param>
		public InputComponentCollection(InputComponent owner)
		{
			_ownerComponent = owner;
		}

		/// <summary>
		/// The panel the components of this collection are on, or null.
		/// </summary>
		private C1InputPanel Panel
		{
			get { return _ownerComponent != null ? _ownerComponent.InputPanel : _panel; }
		}

		/// <summary>
		/// The element list that holds the elements of this collection's components, or null
		/// when the owner places them itself.
		/// </summary>
		private ElementList Elements
		{
			get
			{
				if (_ownerComponent != null)
				{
					return _ownerComponent.GetElements();
				}
				return ((IInputComponent)_panel).GetElements();
			}
		}

		/// <summary>
		/// Gets the component at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the component.</param>
		public InputComponent this[int index]
		{
			get { return (InputComponent)InnerList[index]; }
		}

		/// <summary>
		/// Adds a component to the end of the collection.
		/// </summary>
		/// <param name="component">The component to add.</param>
		/// <returns>The index of the component in the collection.</returns>
		public int Add(InputComponent component)
		{
			return List.Add(component);
		}

		/// <summary>
		/// Inserts a component into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which the component is inserted.</param>
		/// <param name="component">The component to insert.</param>
		public void Insert(int index, InputComponent component)
		{
			List.Insert(index, component);
		}

		/// <summary>
		/// Removes a component from the collection.
		/// </summary>
		/// <param name="component">The component to remove.</param>
		public void Remove(InputComponent component)
		{
			if (InnerList.Contains(component))
			{
				List.Remove(component);
			}
		}

		/// <summary>
		/// Returns a value indicating whether the collection contains a component.
		/// </summary>
		/// <param name="component">The component to look for.</param>
		public bool Contains(InputComponent component)
		{
			return InnerList.Contains(component);
		}

		/// <summary>
		/// Returns the index of a component in the collection, or -1.
		/// </summary>
		/// <param name="component">The component to look for.</param>
		public int IndexOf(InputComponent component)
		{
			return InnerList.IndexOf(component);
		}

		/// <summary>
		/// Removes all components from the collection and, with dispose, disposes them.
		/// </summary>
		/// <param name="dispose">Whether the removed components are disposed.</param>
		public void Clear(bool dispose)
		{
			InputComponent[] removed = new InputComponent[Count];
			InnerList.CopyTo(removed);
			Clear();
			if (dispose)
			{
				foreach (InputComponent component in removed)
				{
					component.Dispose();
				}
			}
		}

		/// <summary>
		/// Called by the panel when its initialization ends: every component takes its style now
		/// that all settings are in place.
		/// </summary>
		internal void CreateInitializedComponents()
		{
			for (int i = 0; i < Count; i++)
			{
				InputComponent component = this[i];
				component.AttachToPanel(Panel);
				component.ApplyLayoutSettings();
				component.CompleteInitialization();
			}
		}

		/// <summary>
		/// Binds every component to its data and applies the panel's read-only state to it.
		/// </summary>
		internal void BindAndPopulate()
		{
			for (int i = 0; i < Count; i++)
			{
				InputComponent component = this[i];
				component.OnBindingContextChanged();
				ApplyReadOnly(component);
			}
		}

		private static void ApplyReadOnly(InputComponent component)
		{
			component.ApplyReadOnly();
			InputComponentCollection items = component.GetComponents();
			if (items != null)
			{
				for (int i = 0; i < items.Count; i++)
				{
					ApplyReadOnly(items[i]);
				}
			}
		}

		/// <summary>
		/// Accepts only components.
		/// </summary>
		protected override void OnValidate(object value)
		{
			if (!(value is InputComponent))
			{
				throw new ArgumentException("The value must be an InputComponent.", "value");
			}
		}

		/// <summary>
		/// Takes a component out of the collection it was in before it is added here.
		/// </summary>
		protected override void OnInsert(int index, object value)
		{
			InputComponent component = (InputComponent)value;
			if (component.Collection != null)
			{
				component.Collection.Remove(component);
			}
		}

		/// <summary>
		/// Joins an added component to the owner.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			InputComponent component = (InputComponent)value;
			component.SetCollection(this, _ownerComponent);
			ElementList elements = Elements;
			if (elements != null)
			{
				elements.Insert(Math.Min(index, elements.Count), component.XInputElement);
			}
			component.AttachToPanel(Panel);
			OnChanged();
		}

		/// <summary>
		/// Takes a removed component off the owner.
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			Detach((InputComponent)value);
			OnChanged();
		}

		/// <summary>
		/// Replaces a component by another at the same place.
		/// </summary>
		protected override void OnSet(int index, object oldValue, object newValue)
		{
			OnInsert(index, newValue);
		}

		/// <summary>
		/// Takes the replaced component off the owner and joins the new one.
		/// </summary>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			Detach((InputComponent)oldValue);
			OnInsertComplete(index, newValue);
		}

		/// <summary>
		/// Takes every component off the owner before the list is emptied.
		/// </summary>
		protected override void OnClear()
		{
			foreach (InputComponent component in InnerList)
			{
				Detach(component);
			}
		}

		/// <summary>
		/// Lays the owner out again after the list was emptied.
		/// </summary>
		protected override void OnClearComplete()
		{
			OnChanged();
		}

		private void Detach(InputComponent component)
		{
			ElementList elements = Elements;
			if (elements != null && elements.Contains(component.XInputElement))
			{
				elements.Remove(component.XInputElement);
				if (elements.Owner != null)
				{
					elements.Owner.SetDirty();
				}
			}
			component.SetCollection(null, null);
			component.AttachToPanel(null);
		}

		/// <summary>
		/// Tells the owner that its components changed, and lays the panel out again.
		/// </summary>
		private void OnChanged()
		{
			if (_ownerComponent != null)
			{
				_ownerComponent.OnItemsChanged();
			}
			else if (_panel != null)
			{
				_panel.RefreshLayout();
			}
		}
	}
}

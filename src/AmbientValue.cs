/*
 * Gives a control property an inherited, ambient value. Until SetValue is called, GetValue walks
 * up the parent chain and returns the first ancestor property with the same name whose value
 * converts to T, or the default if none does. SetValue, ResetValue and parent changes push a
 * notification down the whole child tree by reflection. A descendant's OnAmbientChanged<name>
 * method runs only when its ShouldSerialize<name> method returns false.
 */
using System;
using System.Windows.Forms;

internal class AmbientValue<T>
{
	#region Fields

	private string propertyName;
	private T value;
	private T defaultValue;
	private Control control;

	private bool isSet;

	// Allow access to internal, protected, and private members:
	private const System.Reflection.BindingFlags MemberFlags =
		System.Reflection.BindingFlags.Instance |
		System.Reflection.BindingFlags.Public |
		System.Reflection.BindingFlags.NonPublic;

	#endregion

	#region Constructor
	public AmbientValue(Control control, string propertyName, T ambientValue)
	{
		this.propertyName = propertyName;
		this.value = this.defaultValue = ambientValue;
		this.control = control;

		// Reparenting can change what the control inherits, so the control and its descendants are
		// notified again.
		control.ParentChanged += this.control_ParentChanged;
	}
	#endregion

	#region Private methods
	void control_ParentChanged(object sender, EventArgs e)
	{
		AmbientValue<T>.NotifyControl(this.control, this.propertyName);
	}
	#endregion

	#region Public methods

	public void SetValue(T value)
	{
		this.isSet = true;
		this.value = value;

		AmbientValue<T>.NotifyChildren(this.control, this.propertyName);
	}

	public T GetValue()
	{
		// An unset value is looked up again on every call rather than cached, so it follows
		// ancestor changes.
		if (!this.isSet)
			return AmbientValue<T>.GetAmbientValue(this.control, this.propertyName, this.defaultValue);

		return this.value;
	}

	public bool IsSet()
	{
		return this.isSet;
	}

	public void ResetValue()
	{
		this.isSet = false;
		this.value = AmbientValue<T>.GetAmbientValue(this.control, this.propertyName, this.defaultValue);

		AmbientValue<T>.NotifyChildren(this.control, this.propertyName);
	}

	#endregion

	#region Private static methods

	private static void NotifyChildren(Control control, string propertyName)
	{
		foreach (Control c in control.Controls)
			AmbientValue<T>.NotifyControl(c, propertyName);
	}

	private static void NotifyControl(Control control, string propertyName)
	{
		System.Reflection.PropertyInfo property = control.GetType().GetProperty(propertyName);
		if (property == null)
		{
			// if control doesn't have a property
			AmbientValue<T>.NotifyChildren(control, propertyName);
			return;
		}

		System.Reflection.MethodInfo method = control.GetType().GetMethod("ShouldSerialize" + propertyName, MemberFlags);
		// The change hook runs only if ShouldSerialize<name> exists, returns bool and yields
		// false.
		if ((method != null) && (method.ReturnType == typeof(bool)) && !(bool)method.Invoke(control, null))
		{
			method = control.GetType().GetMethod("OnAmbientChanged" + propertyName, MemberFlags);
			if (method != null)
				method.Invoke(control, null);
		}

		// Children are always visited, whether or not this control was notified.
		AmbientValue<T>.NotifyChildren(control, propertyName);
	}

	private static T GetAmbientValue(Control control, string propertyName, T defaultValue)
	{
		// Use reflection to see if any ancestor controls have the given
		// ambient property
		while ((control = control.Parent) != null)
		{
			System.Reflection.PropertyInfo propertyDescriptor =
				control.GetType().GetProperty(propertyName);

			T value;
			if ((propertyDescriptor != null) &&
				AmbientValue<T>.TryConvert(propertyDescriptor.GetValue(control, null), defaultValue, out value))
				return value;
		}

		return defaultValue;
	}

	private static bool TryConvert(object sender, T defaultValue, out T outValue)
	{
		outValue = defaultValue;

		if (sender != null && sender.GetType().IsEnum && typeof(T).IsEnum)
		{
			string strValue = sender.ToString();

			// Enums match by name only. A combined flags string such as "A, B" equals no single
			// name, so it returns false.
			foreach (string name in System.Enum.GetNames(typeof(T)))
			{
				if (strValue != name)
					continue;

				outValue = (T)Enum.Parse(typeof(T), strValue);
				return true;
			}

			return false;
		}

		try
		{
			// A failed cast is caught and yields false. For a value type T, a null source also
			// fails.
			outValue = (T)sender;
			return true;
		}
		catch
		{
		}

		return false;
	}

	#endregion
}

using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.InputPanel
{
	#region InputNavigatorErrorEventArgs
	/// <summary>
	/// InputNavigatorErrorEventArgs contains data relevant to the event <see cref="InputNavigator.Error"/>.
	/// </summary>
	public class InputNavigatorErrorEventArgs : EventArgs
    {
        private InputNavigatorButton _button;
        private Exception _exception;
        private bool _handled;

		/// <summary>
		/// Create an instance of the InputNavigatorErrorEventArgs class using the specified parameters.
		/// </summary>
		public InputNavigatorErrorEventArgs(InputNavigatorButton button, Exception exception)
        {
            _button = button;
            _exception = exception;
        }

        /// <summary>
        /// Gets the navigator button that was clicked.
        /// </summary>
        public InputNavigatorButton Button
        {
            get
            {
                return _button;
            }
        }

		/// <summary>
		/// Gets the exception where the error occurs.
		/// </summary>
		public Exception Exception
		{
			get
			{
				return _exception;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the event is handled.
		/// </summary>
		public bool Handled
		{
			get
			{
				return _handled;
			}
			set
			{
				_handled = value;
			}
		}
	}
	#endregion

	#region InputNavigatorEditingEventArgs
	/// <summary>
	/// InputNavigatorEditingEventArgs contains data relevant to the event <see cref="InputNavigator.Editing"/>
	/// and <see cref="InputNavigator.CancelingEdit"/>.
	/// </summary>
	public class InputNavigatorEditingEventArgs : EventArgs
	{
		private int _rowIndex;

		/// <summary>
		/// Create an instance of the InputNavigatorEditingEventArgs class using the specified parameters.
		/// </summary>
		public InputNavigatorEditingEventArgs(int rowIndex)
		{
            _rowIndex = rowIndex;
		}

        /// <summary>
        /// Gets the current row index.
        /// </summary>
        public int RowIndex
        {
            get
            {
                return _rowIndex;
            }
        }
    }
    #endregion

    #region InputNavigatorClickEventArgs
    /// <summary>
    /// Event data for a navigator button click. Setting Handled reports that the click was handled.
    /// </summary>
    public class InputNavigatorClickEventArgs : EventArgs
    {
        private InputNavigatorButton _button;
        private bool _handled;

        public InputNavigatorClickEventArgs(InputNavigatorButton button)
        {
            _button = button;
        }

        public InputNavigatorButton Button
        {
            get
            {
                return _button;
            }
        }

        public bool Handled
        {
            get
            {
                return _handled;
            }
            set
            {
                _handled = value;
            }
        }
    }
    #endregion

	#region ContextMenuShowingEventArgs
	/// <summary>
	/// ContextMenuShowingEventArgs contains data relevant to the event
	/// <see cref="InputComponent.ContextMenuShowing"/>.
	/// </summary>
	public class ContextMenuShowingEventArgs : EventArgs
	{
        private Point _location;
        private bool _handled;

		/// <summary>
		/// Create an instance of the ContextMenuShowingEventArgs class using the specified parameters.
		/// </summary>
		public ContextMenuShowingEventArgs(int x, int y)
		{
            _location = new Point(x, y);
		}

        /// <summary>
        /// Gets the location of context menu.
        /// </summary>
        public Point Location
        {
            get
            {
                return _location;
            }
        }

        /// <summary>
        /// Gets the X coordinate of context menu location.
        /// </summary>
        public int X
        {
            get
            {
                return _location.X;
            }
        }

        /// <summary>
        /// Gets the Y coordinate of context menu location.
        /// </summary>
        public int Y
        {
            get
            {
                return _location.Y;
            }
        }

		/// <summary>
		/// Gets or sets a value indicating whether the event is handled.
		/// </summary>
		public bool Handled
		{
			get
			{
				return _handled;
			}
			set
			{
                _handled = value;
			}
		}
    }
    #endregion

	#region LinkClickedEventArgs
	/// <summary>
	/// LinkClickedEventArgs contains data relevant to the event <see cref="XInputElement.LinkClicked"/>.
	/// </summary>
	public class LinkClickedEventArgs : EventArgs
    {
        private MouseButtons _button;
        private string _href;
        private string _target;
        private int _x;
        private int _y;

        /// <summary>
        /// Create an instance of the LinkClickedEventArgs class using the specified parameters.
        /// </summary>
        public LinkClickedEventArgs(MouseButtons button, Point location, string hRef, string target)
        {
            _button = button;
            _href = hRef;
            _target = target;
            _x = location.X;
            _y = location.Y;
        }

		/// <summary>
		/// Gets the mouse button that was clicked.
		/// </summary>
        public MouseButtons Button
		{
			get
			{
                return _button;
			}
		}

		/// <summary>
		/// Gets the location of click position.
		/// </summary>
		public Point Location
		{
			get
			{
				// A new Point is built on each read from the stored coordinates.
				return new Point(_x, _y);
			}
		}

		/// <summary>
		/// Gets the X coordinate of click position.
		/// </summary>
		public int X
		{
			get
			{
				return _x;
			}
		}

		/// <summary>
		/// Gets the Y coordinate of click position.
		/// </summary>
		public int Y
		{
			get
			{
				return _y;
			}
		}

		/// <summary>
		/// Gets the link text.
		/// </summary>
		public string HRef
		{
			get
			{
                return _href;
			}
		}

		/// <summary>
		/// Gets the link target string.
		/// </summary>
		public string Target
		{
			get
			{
				return _target;
			}
		}
	}
    #endregion

    #region DeserializeEventArgs

    /// <summary>
    /// ItemDeserializedEventArgs contains data relevant to the event 
    /// <see cref="InputComponent.DeserializedFromXmlNode"/>.
    /// </summary>
    public class ItemDeserializedEventArgs : EventArgs
    {
        private InputComponent _component;

        /// <summary>
        /// Create an instance of the ItemDeserializedEventArgs class using the specified parameters.
        /// </summary>
        /// <param name="component">Input component the event occurs on.</param>
        public ItemDeserializedEventArgs(InputComponent component)
        {
            _component = component;
        }

        /// <summary>
        /// Gets or sets the input component. The event occurs on.
        /// </summary>
        public InputComponent Component
        {
            get
            {
                return _component;
            }
            set
            {
                _component = value;
            }
        }
    }
    #endregion

    #region ControlHostFromXmlNodeEventArgs
    /// <summary>
    /// ControlHostFromXmlNodeEventArgs contains data relevant to the event 
    /// <see cref="InputComponent.ControlHostFromXmlNode"/>.
    /// </summary>
    public class ControlHostFromXmlNodeEventArgs : EventArgs
    {
        private XmlNode _node;
        private InputControlHost _host;

        /// <summary>
        /// Create an instance of the ControlHostFromXmlNodeEventArgs class using the specified parameters.
        /// </summary>
        public ControlHostFromXmlNodeEventArgs(XmlNode node)
        {
            _node = node;
        }

        /// <summary>
        /// Gets the node name.
        /// </summary>
        public string NodeName
        {
            get
            {
                // This throws if the event data was built with a null node.
                return _node.Name;
            }
        }

        /// <summary>
        /// Gets the Xml node.
        /// </summary>
        public XmlNode XmlNode
        {
            get
            {
                return _node;
            }
        }

        /// <summary>
        /// Gets or sets the input control host.
        /// </summary>
        public InputControlHost ControlHost
        {
            get
            {
                return _host;
            }
            set
            {
                _host = value;
            }
        }
    }
    #endregion
}

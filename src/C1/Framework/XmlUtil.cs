using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml;

namespace C1.Framework
{
	/// <summary>
	/// Reads and writes attribute values with a default: Write leaves out a value equal to its
	/// default, and Read gives the default back for a missing attribute, so a saved object loads
	/// back to the same state. Numbers and booleans are written culture-invariant.
	/// </summary>
	internal static class XmlUtil
	{
		#region Read

		/// <summary>
		/// Gets the text of the attribute, or null when the node has no such attribute.
		/// </summary>
		private static string GetAttribute(XmlNode node, string name)
		{
			XmlAttributeCollection attributes = node.Attributes;
			XmlAttribute attribute = attributes != null ? attributes[name] : null;
			return attribute != null ? attribute.Value : null;
		}

		/// <summary>
		/// Reads a string attribute, or returns the default when it is missing.
		/// </summary>
		public static string Read(XmlNode node, string name, string defaultValue)
		{
			string s = GetAttribute(node, name);
			return s != null ? s : defaultValue;
		}

		/// <summary>
		/// Reads an integer attribute, or returns the default when it is missing.
		/// </summary>
		public static int Read(XmlNode node, string name, int defaultValue)
		{
			string s = GetAttribute(node, name);
			return s != null ? int.Parse(s, NumberStyles.Integer, CultureInfo.InvariantCulture) : defaultValue;
		}

		/// <summary>
		/// Reads a floating point attribute, or returns the default when it is missing.
		/// </summary>
		public static double Read(XmlNode node, string name, double defaultValue)
		{
			string s = GetAttribute(node, name);
			return s != null ? double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture) : defaultValue;
		}

		/// <summary>
		/// Reads a boolean attribute ("true" or "false", in any case), or returns the default when
		/// it is missing.
		/// </summary>
		public static bool Read(XmlNode node, string name, bool defaultValue)
		{
			string s = GetAttribute(node, name);
			return s != null ? bool.Parse(s) : defaultValue;
		}

		/// <summary>
		/// Reads an image written by <see cref="WriteImage"/>, or returns null when the attribute is
		/// missing or empty.
		/// </summary>
		public static Image ReadImage(XmlNode node, string name)
		{
			string s = GetAttribute(node, name);
			if (string.IsNullOrEmpty(s))
			{
				return null;
			}
			// The stream stays open: an image read from a stream needs it for its whole life.
			return Image.FromStream(new MemoryStream(Convert.FromBase64String(s)));
		}

		#endregion

		#region Write

		/// <summary>
		/// Writes a string attribute unless the value equals the default.
		/// </summary>
		public static void Write(XmlWriter writer, string name, string value, string defaultValue)
		{
			if (value != defaultValue)
			{
				writer.WriteAttributeString(name, value);
			}
		}

		/// <summary>
		/// Writes an integer attribute unless the value equals the default.
		/// </summary>
		public static void Write(XmlWriter writer, string name, int value, int defaultValue)
		{
			if (value != defaultValue)
			{
				writer.WriteAttributeString(name, value.ToString(CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Writes a floating point attribute unless the value equals the default.
		/// </summary>
		public static void Write(XmlWriter writer, string name, double value, double defaultValue)
		{
			if (value != defaultValue)
			{
				writer.WriteAttributeString(name, value.ToString("R", CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Writes a boolean attribute, "true" or "false", unless the value equals the default.
		/// </summary>
		public static void Write(XmlWriter writer, string name, bool value, bool defaultValue)
		{
			if (value != defaultValue)
			{
				writer.WriteAttributeString(name, value ? "true" : "false");
			}
		}

		/// <summary>
		/// Writes an image as an attribute holding the base64 text of its PNG form; a null image
		/// writes nothing.
		/// </summary>
		public static void WriteImage(XmlWriter writer, string name, Image image)
		{
			if (image != null)
			{
				using (MemoryStream stream = new MemoryStream())
				{
					image.Save(stream, ImageFormat.Png);
					writer.WriteAttributeString(name, Convert.ToBase64String(stream.ToArray()));
				}
			}
		}

		#endregion
	}
}

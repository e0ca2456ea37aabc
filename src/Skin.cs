using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;


namespace EvroVio.UI
{
	/// <summary>
	/// Holds the color table and fonts of a docking skin.
	/// </summary>
	public class Skin
	{
		private ColorTable _ColorTable = null;
		private Font _DefaultFont = null;
		private Font _TabFont = null;
		private Font _DockTabFont = null;
		private Font _AutoHideTabFont = null;
		private Font _DockControlFont = null;
		
		public ColorTable ColorTable
		{
			get { return _ColorTable; }
			set 
			{ 
				if (_ColorTable != value)
				{
					_ColorTable = value; 
				}
			}
		}
		
		public Font DefaultFont
		{
			get { return _DefaultFont; }
			set 
			{ 
				if (_DefaultFont != value)
				{
					_DefaultFont = value; 
				}
			}
		}

		public Font TabFont
		{
			get { return _TabFont; }
			set 
			{ 
				if (_TabFont != value)
				{
					_TabFont = value; 
				}
			}
		}

		public Font DockTabFont
		{
			get { return _DockTabFont; }
			set 
			{ 
				if (_DockTabFont != value)
				{
					_DockTabFont = value; 
				}
			}
		}


		public Font AutoHideTabFont
		{
			get { return _AutoHideTabFont; }
			set 
			{ 
				if (_AutoHideTabFont != value)
				{
					_AutoHideTabFont = value; 
				}
			}
		}

		public Font DockControlFont
		{
			get { return _DockControlFont; }
			set 
			{ 
				if (_DockControlFont != value)
				{
					_DockControlFont = value; 
				}
			}
		}

		/// <summary>
		/// Returns null for a null reader, so the parameterless constructor can run through the
		/// same chain as the file and stream overloads.
		/// </summary>
		protected static XmlDocument DocumentFromReader(XmlReader reader)
		{
			if (reader != null)
			{
				XmlDocument document = new XmlDocument();
				document.Load(reader);
				return document;
			}
			return null;
		}

		/// <summary>
		/// Loads the file as a document and closes it again.
		/// </summary>
		protected static XmlDocument DocumentFromFile(string fileName)
		{
			using (Stream stream = File.Open(fileName, FileMode.Open, FileAccess.Read))
			{
				return Skin.DocumentFromReader(new XmlTextReader(stream));
			}
		}

		/// <summary>
		/// Every overload ends in the XmlDocument constructor: a file name becomes a read-only
		/// stream, a stream becomes a StreamReader, then an XmlTextReader, then a loaded document.
		/// </summary>
		public Skin() 
			: this((XmlReader)null)
		{
		}

		public Skin(string fileName)
			: this(Skin.DocumentFromFile(fileName))
		{
		}
		public Skin(Stream stream)
			: this(new StreamReader(stream))
		{
		}

		public Skin(StreamReader reader)
			: this(new XmlTextReader(reader))
		{
		}

		public Skin(XmlReader xreader)
			: this(Skin.DocumentFromReader(xreader))
		{
		}
		/// <summary>
		/// Reads a Skin root holding Color elements named by a SkinColors member, with a value
		/// ColorConverter reads, and Font elements named by one of the font properties, with a
		/// value FontConverter reads, e.g. &lt;Color Name="CaptionSelected" Value="Red" /&gt; and
		/// &lt;Font Name="DefaultFont" Value="Arial, 9pt" /&gt;. A null document gives an empty skin;
		/// an unknown colour or font name throws an ArgumentException.
		/// </summary>
		public Skin(XmlDocument xdoc)
		{
			if (xdoc == null)
				return;

			_ColorTable = new ColorTable();
			ColorConverter colorConverter = new ColorConverter();
			foreach (XmlElement element in xdoc.DocumentElement.SelectNodes("Color"))
			{
				SkinColors name = (SkinColors)Enum.Parse(typeof(SkinColors), element.GetAttribute("Name"));
				_ColorTable[name] = (Color)colorConverter.ConvertFromInvariantString(element.GetAttribute("Value"));
			}

			FontConverter fontConverter = new FontConverter();
			foreach (XmlElement element in xdoc.DocumentElement.SelectNodes("Font"))
			{
				PropertyInfo property = typeof(Skin).GetProperty(element.GetAttribute("Name"));
				if (property == null || property.PropertyType != typeof(Font))
					throw new ArgumentException("Unknown font: " + element.GetAttribute("Name"));
				property.SetValue(this, fontConverter.ConvertFromInvariantString(element.GetAttribute("Value")), null);
			}
		}
	}
}

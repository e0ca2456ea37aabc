/*
 * Type converter for CompactPosition that lets designers and property grids show and edit it. As
 * text, a position is the unsigned path value and the signed level, separated by the culture's
 * list separator. An InstanceDescriptor points at the (ulong, int) constructor for generated code,
 * and the expandable grid rebuilds a position from its Value and Level entries.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;

namespace EvroVio.UI.Docking.Layout
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CompactPositionConverter : TypeConverter
	{
		/// <summary>
		/// Strings are the only source type added here. The InstanceDescriptor target in
		/// CanConvertTo serves code generation.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return (sourceType == typeof(string)) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return (destinationType == typeof(InstanceDescriptor)) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string text = value as string;
			if (text == null)
			{
				return base.ConvertFrom(context, culture, value);
			}
			text = text.Trim();
			if (text.Length == 0)
			{
				return null;
			}
			if (culture == null)
			{
				culture = CultureInfo.CurrentCulture;
			}
			// Only the first character of the list separator is used to split, and exactly two
			// tokens are required. An empty or blank string gives null rather than an error.
			char separator = culture.TextInfo.ListSeparator[0];
			string[] tokens = text.Split(new char[] { separator } );
			TypeConverter converter = TypeDescriptor.GetConverter(typeof(ulong));
			if (tokens.Length != 2)
			{
				throw new ArgumentException("Text Parse Failed: Wrong Format");
			}
			// The value is an unsigned path and the level a signed int, so Self ("0, -1") parses.
			ulong path = (ulong)converter.ConvertFromString(context, culture, tokens[0]);
			int level = (int)TypeDescriptor.GetConverter(typeof(int)).ConvertFromString(context, culture, tokens[1]);
			return new CompactPosition(path, level);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException("destinationType");
			}
			if (value is CompactPosition)
			{
				if (destinationType == typeof(string))
				{
					CompactPosition position = (CompactPosition)value;
					if (culture == null)
					{
						culture = CultureInfo.CurrentCulture;
					}
					// Written as value, separator, space, level. With a comma separator, a
					// position of value 5 and level 2 becomes "5, 2".
					string sep = culture.TextInfo.ListSeparator + " ";
					TypeConverter converter = TypeDescriptor.GetConverter(typeof(ulong));
					string[] tokens = new string[2];
					int i = 0;
					tokens[i++] = converter.ConvertToString(context, culture, position.Value);
					tokens[i++] = converter.ConvertToString(context, culture, position.Level);
					return string.Join(sep, tokens);
				}
				if (destinationType == typeof(InstanceDescriptor))
				{
					CompactPosition position2 = (CompactPosition)value;
					// Without a matching constructor the call falls through to the base class.
					ConstructorInfo constructor = typeof(CompactPosition).GetConstructor(new Type[] { typeof(ulong), typeof(int) });
					if (constructor != null)
					{
						return new InstanceDescriptor(constructor, new object[] { position2.Value, position2.Level });
					}
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}		

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			if (propertyValues == null)
			{
				throw new ArgumentNullException("propertyValues");
			}
			object oValue = propertyValues["Value"];
			object oLevel = propertyValues["Level"];
			// Both entries must be present and already boxed as exactly ulong and int, so a Value
			// boxed as int is rejected.
			if ((oValue == null) || (oLevel == null) || !(oValue is ulong) || !(oLevel is int))
			{
				throw new ArgumentException("Property Value Invalid Type Entry");
			}
			return new CompactPosition((ulong)oValue, (int)oLevel);
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			// The sort fixes the grid order to Value, then Level.
			return TypeDescriptor.GetProperties(typeof(CompactPosition), attributes).Sort(new string[] { "Value", "Level" } );
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}

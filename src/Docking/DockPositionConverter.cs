using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using EvroVio.UI.Docking.Layout;

namespace EvroVio.UI.Docking
{
	/// <summary>
	/// Design-time converter for DockPosition: the same text form "Value, Level" as
	/// CompactPositionConverter, and code generation through the DockPosition(ulong, int) constructor.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DockPositionConverter : CompactPositionConverter
	{
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object position = base.ConvertFrom(context, culture, value);
			return (position is CompactPosition) ? new DockPosition((CompactPosition)position) : position;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			DockPosition position = value as DockPosition;
			if ((position != null) && (destinationType == typeof(InstanceDescriptor)))
			{
				return new InstanceDescriptor(typeof(DockPosition).GetConstructor(new Type[] { typeof(ulong), typeof(int) }),
					new object[] { position.Value, position.Level });
			}
			return base.ConvertTo(context, culture, (position != null) ? (object)position.GetPosition() : value, destinationType);
		}

		public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
		{
			return new DockPosition((CompactPosition)base.CreateInstance(context, propertyValues));
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return TypeDescriptor.GetProperties(typeof(DockPosition), attributes).Sort(new string[] { "Value", "Level" });
		}
	}
}

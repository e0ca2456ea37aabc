/*
 * IFormatter that writes an object graph as indented XML under a Graph root and reads it back.
 * Each value becomes one element. Null stands for null, and Value for primitives, strings and
 * enums. Ref marks a reference object already written; Array holds elements, and Object holds
 * either the type's serializable fields in order or, with info="true", the entries of a
 * SerializationInfo from a surrogate or ISerializable. Ids from ObjectIDGenerator tie each Ref to
 * the element that first wrote the object. The remoting overloads ignore headers and the header
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Messaging;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace EvroVio.Serialization.Formatters
{
	[ComVisible(true), EditorBrowsable(EditorBrowsableState.Never)]
	public class XmlFormatter : IRemotingFormatter, IFormatter
	{
		private ISurrogateSelector _Selector;
		private StreamingContext _Context;
		private SerializationBinder _Binder;

		public SerializationBinder Binder
		{
			get { return _Binder; }
			set 
			{ 
				if (_Binder != value)
				{
					_Binder = value; 
				}
			}
		}

		public StreamingContext Context
		{
			get { return _Context; }
			set 
			{ 
				if (!_Context.Equals(value))
				{
					_Context = value; 
				}
			}
		}

		public ISurrogateSelector SurrogateSelector
		{
			get { return _Selector; }
			set 
			{ 
				if (_Selector != value)
				{
					_Selector = value;
				}
			}
		}

		public XmlFormatter()
			: this(null, new StreamingContext(StreamingContextStates.All))
		{
		}

		public XmlFormatter(ISurrogateSelector selector, StreamingContext context)
		{
			_Selector = selector;
			_Context = context;
			_Binder = null;
		}

		/// <summary>
		/// Writes the graph as XML: primitives, strings and enums as values, other objects as their
		/// serializable members (FormatterServices under Context), through a surrogate from the
		/// SurrogateSelector or ISerializable.GetObjectData where there is one, arrays element by
		/// element, and an object met again as a reference to its id. A type that is not
		/// serializable throws SerializationException.
		/// </summary>
		public void Serialize(Stream stream, object graph)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			// CloseOutput false leaves the caller's stream open after the writer is disposed.
			settings.CloseOutput = false;
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				writer.WriteStartElement("Graph");
				WriteValue(writer, null, graph, new ObjectIDGenerator());
				writer.WriteEndElement();
			}
		}

		private void WriteValue(XmlWriter writer, string name, object value, ObjectIDGenerator ids)
		{
			if (value == null)
			{
				writer.WriteStartElement("Null");
				WriteName(writer, name);
				writer.WriteEndElement();
				return;
			}

			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string)
			{
				writer.WriteStartElement("Value");
				WriteName(writer, name);
				WriteType(writer, type.FullName, type.Assembly.FullName);
				if (type.IsEnum)
					value = Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture);
				IFormattable formattable = value as IFormattable;
				// Formattable values use the invariant culture so the text reads back under any
				// culture. Doubles and floats use the round-trip format R so no digits are lost.
				writer.WriteString((formattable != null) ? formattable.ToString((value is double || value is float) ? "R" : null, CultureInfo.InvariantCulture) : value.ToString());
				writer.WriteEndElement();
				return;
			}

			bool firstTime = true;
			// Value types get no id and are written in full each time. ObjectIDGenerator numbers
			// from 1, so an id of 0 marks them. Example: a list referenced twice is written as
			// Object id="1" the first time and Ref id="1" the second.
			long id = type.IsValueType ? 0 : ids.GetId(value, out firstTime);
			if (!firstTime)
			{
				writer.WriteStartElement("Ref");
				WriteName(writer, name);
				writer.WriteAttributeString("id", id.ToString(CultureInfo.InvariantCulture));
				writer.WriteEndElement();
				return;
			}

			writer.WriteStartElement(type.IsArray ? "Array" : "Object");
			WriteName(writer, name);
			if (id != 0)
				writer.WriteAttributeString("id", id.ToString(CultureInfo.InvariantCulture));

			ISurrogateSelector selector = null;
			ISerializationSurrogate surrogate = (_Selector != null) ? _Selector.GetSurrogate(type, _Context, out selector) : null;
			// Elements are written in order without names, and only rank-1 arrays are accepted.
			if (type.IsArray)
			{
				Array array = (Array)value;
				if (array.Rank != 1)
					throw new SerializationException("Only one-dimensional arrays can be serialized: " + type);
				WriteType(writer, type.FullName, type.Assembly.FullName);
				writer.WriteAttributeString("length", array.Length.ToString(CultureInfo.InvariantCulture));
				foreach (object item in array)
					WriteValue(writer, null, item, ids);
			}
			else if (surrogate != null || value is ISerializable)
			{
				// A surrogate takes precedence over ISerializable. The info's type name is the one
				// written, so GetObjectData can name a different type to rebuild.
				SerializationInfo info = new SerializationInfo(type, new FormatterConverter());
				InvokeCallbacks(value, typeof(OnSerializingAttribute));
				if (surrogate != null)
					surrogate.GetObjectData(value, info, _Context);
				else
					((ISerializable)value).GetObjectData(info, _Context);
				WriteType(writer, info.FullTypeName, info.AssemblyName);
				// info="true" tells the reader to rebuild through a SerializationInfo rather than
				// by field position.
				writer.WriteAttributeString("info", "true");
				foreach (SerializationEntry entry in info)
					WriteValue(writer, entry.Name, entry.Value, ids);
				InvokeCallbacks(value, typeof(OnSerializedAttribute));
			}
			else
			{
				if (!type.IsSerializable)
					throw new SerializationException("Type " + type.AssemblyQualifiedName + " is not marked as serializable.");
				InvokeCallbacks(value, typeof(OnSerializingAttribute));
				WriteType(writer, type.FullName, type.Assembly.FullName);
				// Fields are written with their names but read back by position. Both sides
				// therefore depend on GetSerializableMembers giving the same order for the type.
				MemberInfo[] members = FormatterServices.GetSerializableMembers(type, _Context);
				object[] data = FormatterServices.GetObjectData(value, members);
				for (int i = 0, c = data.Length; i < c; i++)
				{
					WriteValue(writer, members[i].Name, data[i], ids);
				}
				InvokeCallbacks(value, typeof(OnSerializedAttribute));
			}
			writer.WriteEndElement();
		}

		private static void WriteName(XmlWriter writer, string name)
		{
			if (name != null)
				writer.WriteAttributeString("name", name);
		}

		private static void WriteType(XmlWriter writer, string typeName, string assemblyName)
		{
			writer.WriteAttributeString("type", typeName);
			writer.WriteAttributeString("assembly", assemblyName);
		}

		/// <summary>
		/// Reads a graph written by Serialize: objects are made again through their deserialization
		/// constructor or surrogate, shared references come back shared, types are resolved through
		/// the Binder when one is set, and the deserialization callbacks run once the graph is
		/// complete.
		/// </summary>
		public object Deserialize(Stream stream)
		{
			XmlDocument document = new XmlDocument();
			// Preserved whitespace keeps string values exact. The whitespace nodes it also keeps
			// are why the child lists below are filtered to elements.
			document.PreserveWhitespace = true;
			document.Load(stream);

			Dictionary<string, object> objects = new Dictionary<string, object>();
			List<object> completed = new List<object>();
			object graph = null;
			foreach (XmlNode node in document.DocumentElement.ChildNodes)
			{
				if (node is XmlElement)
				{
					// Only the first element under the root is read.
					graph = ReadValue((XmlElement)node, objects, completed);
					break;
				}
			}

			// completed is filled as each object finishes, so callbacks run children first, after
			// every reference in the graph has been set.
			foreach (object obj in completed)
			{
				if (obj is IDeserializationCallback)
					((IDeserializationCallback)obj).OnDeserialization(null);
				InvokeCallbacks(obj, typeof(OnDeserializedAttribute));
			}
			return graph;
		}

		private object ReadValue(XmlElement element, Dictionary<string, object> objects, List<object> completed)
		{
			switch (element.Name)
			{
				case "Null":
					return null;
				case "Ref":
					// A Ref always follows the element that wrote its object, so the id is already
					// in the table.
					return objects[element.GetAttribute("id")];
				case "Value":
				{
					Type type = ResolveType(element);
					if (type.IsEnum)
						return Enum.ToObject(type, Convert.ChangeType(element.InnerText, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
					return (type == typeof(string)) ? element.InnerText : Convert.ChangeType(element.InnerText, type, CultureInfo.InvariantCulture);
				}
			}

			Type objectType = ResolveType(element);
			string id = element.GetAttribute("id");
			List<XmlElement> children = new List<XmlElement>();
			foreach (XmlNode node in element.ChildNodes)
			{
				if (node is XmlElement)
					children.Add((XmlElement)node);
			}

			if (element.Name == "Array")
			{
				Array array = Array.CreateInstance(objectType.GetElementType(), int.Parse(element.GetAttribute("length"), CultureInfo.InvariantCulture));
				// The array is registered before its elements are read, so an element referring
				// back to it resolves.
				if (id.Length > 0)
					objects[id] = array;
				for (int i = 0; i < children.Count; i++)
					array.SetValue(ReadValue(children[i], objects, completed), i);
				return array;
			}

			object obj = FormatterServices.GetUninitializedObject(objectType);
			// The object is registered before its members are read so that cycles back to it
			// resolve to this instance. It is registered again at the end because a surrogate or
			// IObjectReference may have replaced it.
			if (id.Length > 0)
				objects[id] = obj;
			InvokeCallbacks(obj, typeof(OnDeserializingAttribute));

			ISurrogateSelector selector = null;
			ISerializationSurrogate surrogate = (_Selector != null) ? _Selector.GetSurrogate(objectType, _Context, out selector) : null;
			if (element.GetAttribute("info") == "true")
			{
				SerializationInfo info = new SerializationInfo(objectType, new FormatterConverter());
				foreach (XmlElement child in children)
					info.AddValue(child.GetAttribute("name"), ReadValue(child, objects, completed));
				if (surrogate != null)
				{
					// A null result from the surrogate keeps the instance passed in.
					obj = surrogate.SetObjectData(obj, info, _Context, selector) ?? obj;
				}
				else
				{
					ConstructorInfo constructor = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
						new Type[] { typeof(SerializationInfo), typeof(StreamingContext) }, null);
					if (constructor == null)
						throw new SerializationException("Type " + objectType.AssemblyQualifiedName + " has no deserialization constructor.");
					// The constructor runs on the existing uninitialized instance rather than
					// allocating a new one.
					constructor.Invoke(obj, new object[] { info, _Context });
				}
				if (obj is IObjectReference)
					obj = ((IObjectReference)obj).GetRealObject(_Context);
			}
			else
			{
				MemberInfo[] members = FormatterServices.GetSerializableMembers(objectType, _Context);
				object[] data = new object[members.Length];
				// Children pair with members by position. Extra children are ignored, and members
				// without a child stay at their default.
				for (int i = 0; i < members.Length && i < children.Count; i++)
					data[i] = ReadValue(children[i], objects, completed);
				obj = FormatterServices.PopulateObjectMembers(obj, members, data);
			}

			if (id.Length > 0)
				objects[id] = obj;
			completed.Add(obj);
			return obj;
		}

		private Type ResolveType(XmlElement element)
		{
			string typeName = element.GetAttribute("type"), assemblyName = element.GetAttribute("assembly");
			// A binder result takes precedence. Otherwise the assembly-qualified name is tried,
			// and as a last step the assembly is loaded and GetType is asked to throw if the type
			// is missing.
			Type type = (_Binder != null) ? _Binder.BindToType(assemblyName, typeName) : null;
			if (type == null)
				type = Type.GetType(typeName + ", " + assemblyName, false) ?? Assembly.Load(assemblyName).GetType(typeName, true);
			return type;
		}

		/// <summary>
		/// Calls the methods of the object's types that carry the given serialization attribute.
		/// </summary>
		private void InvokeCallbacks(object obj, Type attribute)
		{
			// Walks from the object's type up through each base type. DeclaredOnly finds each
			// method once, at the level that declares it, so derived callbacks run before base
			// ones, each given Context.
			for (Type type = obj.GetType(); type != null; type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.IsDefined(attribute, false))
						method.Invoke(obj, new object[] { _Context });
				}
			}
		}

		public void Serialize(Stream stream, object graph, Header[] headers)
		{
			Serialize(stream, graph);
		}

		public object Deserialize(Stream stream, HeaderHandler handler)
		{
			return Deserialize(stream);
		}
	}
}

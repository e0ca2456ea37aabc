using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Messaging;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace EvroVio.Serialization.Formatters
{
	/// <summary>
	/// IFormatter and IRemotingFormatter over XML streams.
	/// </summary>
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

		/// <summary>
		/// No surrogate selector, and a context covering all streaming states.
		/// </summary>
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
		/// Members come from FormatterServices.GetSerializableMembers, so a type without
		/// [Serializable] throws SerializationException, and a null graph throws
		/// NullReferenceException at GetType.
		/// </summary>
		public void Serialize(Stream stream, object graph)
		{
			// Create the XmlWriter
			XmlWriter writer = XmlWriter.Create(stream);
			
			// Determine the object type's members
			MemberInfo[] members = FormatterServices.GetSerializableMembers(graph.GetType(), _Context);
			
			// Get the actual values of the members
			object[] data = FormatterServices.GetObjectData(graph, members);
			for (int i = 0, c = data.Length; i < c; i++)
			{
			}
		}
			
		public object Deserialize(Stream stream)
		{
			return null;
		}

		public void Serialize(Stream stream, object graph, Header[] headers)
		{
		}

		public object Deserialize(Stream stream, HeaderHandler handler)
		{
			return null;
		}
	}
}

/*
 * Contract for registering data and types by Guid or property names, plus a hidden format
 * enumeration.
 */
using System;
using System.ComponentModel;

namespace EvroVio.Base
{
	public interface IPersistData
	{
		void RegisterData( Guid guid, object data );
		void UnregisterData( Guid guid );
		void AssociateReference( object obj );
		void RegisterType( Type type, Array propertyNames );
	}

	[EditorBrowsable( EditorBrowsableState.Never )]
	public enum PersistDataFormat
	{
		Default = 0,
		Binary,
		Xml
	}
}

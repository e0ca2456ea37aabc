/*
 * Contract for a list that can be counted, indexed, searched, copied and enumerated but not
 * changed.
 */
using System.Collections;
using System.Collections.Generic;

namespace EvroVio.Collections
{
	public interface IReadOnlyList<T> : IEnumerable<T>
	{
		int Count { get; }
		T this[ int index ] { get; }
		bool Contains( T value );
		void CopyTo( T[] array, int index );
		int IndexOf( T item );
	}
}

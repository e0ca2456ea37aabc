/*
 * Wraps a List<T> and raises events after changes made through the add, insert, remove and clear
 * methods. Handlers run after the inner list has already changed. Adds report the item's new
 * index. Removals always report -1 as the index. Clear raises only ListCleared, with no per-item
 * removals. Setting the indexer, Sort and Reverse change the contents without raising any event.
 * The explicit IList<T>, ICollection<T> and IList members forward to the public methods, so
 * callers through any interface get the same events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvroVio.Base
{
	public class NotifyList<T> : IList<T>, IList
	{
		/// <summary>
		/// index is the item's position after an add; for removals it is always -1.
		/// </summary>
		public delegate void ItemEventHandler( int index, T item );

		private List<T> _InternalList;

		public event ItemEventHandler ItemAdded;

		public event ItemEventHandler ItemRemoved;

		public event EventHandler ListCleared;

		public NotifyList()
		{
			_InternalList = new List<T>();
		}

		public NotifyList( IEnumerable<T> collection )
		{
			_InternalList = new List<T>( collection );
		}

		public NotifyList( int capacity )
		{
			_InternalList = new List<T>( capacity );
		}

		protected void OnItemAdded( int index, T value )
		{
			if ( ItemAdded != null )
			{
				ItemAdded.Invoke( index, value );
			}
		}

		/// <summary>
		/// The removed item's former index is not passed on; handlers always receive -1.
		/// </summary>
		protected void OnItemRemoved( T value )
		{
			if ( ItemRemoved != null )
			{
				ItemRemoved.Invoke( -1, value );
			}
		}

		protected void OnListCleared()
		{
			if ( ListCleared != null )
			{
				ListCleared.Invoke( this, EventArgs.Empty );
			}
		}

		#region IList<T> Members

		public void Add( T item )
		{
			_InternalList.Add( item );

			OnItemAdded( _InternalList.Count - 1, item );
		}

		/// <summary>
		/// Count is read before the append, so the first new item's index is known. The collection
		/// is then enumerated a second time to raise one event per item. Example: with 3 items,
		/// adding two raises events with indexes 3 and 4.
		/// </summary>
		public void AddRange( IEnumerable<T> collection )
		{
			int index = _InternalList.Count;

			_InternalList.AddRange( collection );

			foreach ( T item in collection )
			{
				OnItemAdded( index, item );

				index++;
			}
		}

		public ReadOnlyCollection<T> AsReadOnly()
		{
			return _InternalList.AsReadOnly();
		}

		public int BinarySearch( T item, IComparer<T> comparer )
		{
			return _InternalList.BinarySearch( item, comparer );
		}

		public int Capacity
		{
			get
			{
				return _InternalList.Capacity;
			}
			set
			{
				_InternalList.Capacity = value;
			}
		}

		/// <summary>
		/// Removed items are not reported one by one; handlers get only ListCleared.
		/// </summary>
		public void Clear()
		{
			_InternalList.Clear();

			OnListCleared();
		}

		public bool Contains( T item )
		{
			return _InternalList.Contains( item );
		}

		public List<TOutput> ConvertAll<TOutput>( Converter<T, TOutput> converter )
		{
			return _InternalList.ConvertAll( converter );
		}

		public void CopyTo( T[] array, int arrayIndex )
		{
			_InternalList.CopyTo( array, arrayIndex );
		}

		public int Count
		{
			get
			{
				return _InternalList.Count;
			}
		}

		public bool Exists( Predicate<T> match )
		{
			return _InternalList.Exists( match );
		}

		public T Find( Predicate<T> match )
		{
			return _InternalList.Find( match );
		}

		public List<T> FindAll( Predicate<T> match )
		{
			return _InternalList.FindAll( match );
		}

		public int FindIndex( int startIndex, int count, Predicate<T> match )
		{
			return _InternalList.FindIndex( startIndex, count, match );
		}

		public T FindLast( Predicate<T> match )
		{
			return _InternalList.FindLast( match );
		}

		public int FindLastIndex( int startIndex, int count, Predicate<T> match )
		{
			return _InternalList.FindLastIndex( startIndex, count, match );
		}

		public void ForEach( Action<T> action )
		{
			_InternalList.ForEach( action );
		}

		/// <summary>
		/// Returns the inner list's struct enumerator. As with List&lt;T&gt;, changing the list
		/// during enumeration makes the enumerator throw.
		/// </summary>
		public List<T>.Enumerator GetEnumerator()
		{
			return _InternalList.GetEnumerator();
		}

		public List<T> GetRange( int index, int count )
		{
			return _InternalList.GetRange( index, count );
		}

		public int IndexOf( T item, int index, int count )
		{
			return _InternalList.IndexOf( item, index, count );
		}

		public void Insert( int index, T item )
		{
			_InternalList.Insert( index, item );

			OnItemAdded( index, item );
		}

		/// <summary>
		/// Each inserted item is reported with its own index, counting up from the insert position.
		/// </summary>
		public void InsertRange( int index, IEnumerable<T> collection )
		{
			_InternalList.InsertRange( index, collection );

			foreach ( T item in collection )
			{
				OnItemAdded( index, item );

				index++;
			}
		}

		public int LastIndexOf( T item, int index, int count )
		{
			return _InternalList.LastIndexOf( item, index, count );
		}

		public bool Remove( T item )
		{
			// Raises ItemRemoved only when the item was found and removed. Otherwise it returns
			// false with no event.
			if ( _InternalList.IndexOf( item ) > -1 && _InternalList.Remove( item ) )
			{
				OnItemRemoved( item );

				return true;
			}

			return false;
		}

		public int RemoveAll( Predicate<T> match )
		{
			// The matching items are collected before removal, so handlers receive each removed
			// item and the returned count matches them.
			List<T> itemToRemove = _InternalList.FindAll( match );

			if ( itemToRemove.Count > 0 )
			{
				_InternalList.RemoveAll( match );

				foreach ( T item in itemToRemove )
				{
					OnItemRemoved( item );
				}
			}

			return itemToRemove.Count;
		}

		public void RemoveAt( int index )
		{
			// An index at or beyond Count is ignored without an event. A negative index still
			// reaches the list and throws.
			if ( index < _InternalList.Count )
			{
				T value = _InternalList[ index ];

				_InternalList.RemoveAt( index );

				OnItemRemoved( value );
			}
		}

		public void RemoveRange( int index, int count )
		{
			// The range is copied before removal so each removed item can be reported afterwards.
			List<T> itemsToRemove = _InternalList.GetRange( index, count );

			_InternalList.RemoveRange( index, count );

			foreach ( T item in itemsToRemove )
			{
				OnItemRemoved( item );
			}
		}

		public void Reverse( int index, int count )
		{
			_InternalList.Reverse( index, count );
		}

		public void Sort( Comparison<T> comparison )
		{
			_InternalList.Sort( comparison );
		}

		public T[] ToArray()
		{
			return _InternalList.ToArray();
		}

		public void TrimExcess()
		{
			_InternalList.TrimExcess();
		}

		public bool TrueForAll( Predicate<T> match )
		{
			return _InternalList.TrueForAll( match );
		}

		#endregion

		#region IList<T> Members

		public T this[ int index ]
		{
			get
			{
				return _InternalList[ index ];
			}
			// Replaces the item without raising any event.
			set
			{
				_InternalList[ index ] = value;
			}
		}

		#endregion

		#region IList<T> Members

		int IList<T>.IndexOf( T item )
		{
			return this.IndexOf( item, 0, this.Count );
		}

		void IList<T>.Insert( int index, T item )
		{
			this.Insert( index, item );
		}

		void IList<T>.RemoveAt( int index )
		{
			this.RemoveAt( index );
		}

		T IList<T>.this[ int index ]
		{
			get
			{
				return this[ index ];
			}
			set
			{
				this[ index ] = value;
			}
		}

		#endregion

		#region ICollection<T> Members

		void ICollection<T>.Add( T item )
		{
			this.Add( item );
		}

		void ICollection<T>.Clear()
		{
			this.Clear();
		}

		bool ICollection<T>.Contains( T item )
		{
			return this.Contains( item );
		}

		void ICollection<T>.CopyTo( T[] array, int arrayIndex )
		{
			this.CopyTo( array, arrayIndex );
		}

		int ICollection<T>.Count
		{
			get
			{
				return this.Count;
			}
		}

		bool ICollection<T>.IsReadOnly
		{
			get
			{
				return false;
			}
		}

		bool ICollection<T>.Remove( T item )
		{
			return this.Remove( item );
		}

		#endregion

		#region IEnumerable<T> Members

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

		#region IList Members

		/// <summary>
		/// Returns Count - 1, the index the item was appended at. The cast throws for a value that
		/// is not a T.
		/// </summary>
		int IList.Add( object value )
		{
			this.Add( (T)value );

			return this.Count - 1;
		}

		void IList.Clear()
		{
			this.Clear();
		}

		bool IList.Contains( object value )
		{
			return this.Contains( (T)value );
		}

		int IList.IndexOf( object value )
		{
			return this.IndexOf( (T)value, 0, this.Count );
		}

		void IList.Insert( int index, object value )
		{
			this.Insert( index, (T)value );
		}

		bool IList.IsFixedSize
		{
			get
			{
				return false;
			}
		}

		bool IList.IsReadOnly
		{
			get
			{
				return false;
			}
		}

		void IList.Remove( object value )
		{
			this.Remove( (T)value );
		}

		void IList.RemoveAt( int index )
		{
			this.RemoveAt( index );
		}

		object IList.this[ int index ]
		{
			get
			{
				return this[ index ];
			}
			set
			{
				this[ index ] = (T)value;
			}
		}

		#endregion

		#region ICollection Members

		void ICollection.CopyTo( Array array, int index )
		{
			// The cast only works when the target array is a T[]; any other array type throws.
			this.CopyTo( (T[])array, index );
		}

		int ICollection.Count
		{
			get
			{
				return this.Count;
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return ((ICollection)this._InternalList).IsSynchronized;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				return ((ICollection)this._InternalList).SyncRoot;
			}
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion
	}
}

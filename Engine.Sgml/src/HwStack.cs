/*
 * Keeps reference objects in an array used as a stack whose slots keep their objects after Pop, so
 * a later Push returns the same instance instead of allocating one; the generator runs only when
 * the slot is still empty. The array starts empty and grows by the fixed step passed to the
 * constructor. Insert, RemoveAt, Move and Add allow positional editing, and each element placement
 * in them goes through the virtual OnInsertElement, OnMoveElement and OnRemoveElement hooks, which
 * subclasses can override to track positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Engine.Sgml
{
    [DebuggerNonUserCode]
    [DebuggerTypeProxy(typeof(CollectionDebugView<>))]
    [DebuggerDisplay("Count = {Count} Size = {items.Length}")]
    class HwStack<T> : IEnumerable<T>, ICollection
        where T : class
    {
		/// <summary>
		/// Slots from Count up to the array length may still hold popped objects kept for reuse by
		/// Push.
		/// </summary>
		protected T[] items;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private static T[] emptyArray = new T[0];
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int size;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int growthSize;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Func<T> constructor;

        public HwStack(int capacity, Func<T> generator)
        {
            Guard.ArgumentNotNull(generator, "generator");

            growthSize = capacity;
            items = emptyArray;

            constructor = generator;
        }
                
        public int Count
        {
            get
            {
				return this.size;
            }
        }

        /// <summary>
        /// Nulls every slot, not just the live ones, so objects kept after Pop are released and
        /// later pushes call the generator again.
        /// </summary>
        public void Clear()
        {
            for ( int i = 0; i < items.Length; ++i )
                items[i] = null;
            size = 0;
        }
		
		private T Construct(T node)
		{
            if (node == null)
                node = constructor();

			return node;
        }

        public int Capacity
        {
            get 
            {
                return items.Length;
            }
        }

        public T LastElement
        {
            get 
            {
                return this.Count == 0 ? null : this.items[this.Count - 1];
            }
        }

		public T FirstElement
		{
			get 
			{
				return this.Count == 0 ? null : this.items[0];
			}
		}
		
		/// <summary>
		/// Only lowers the count; the popped object stays in its slot so the next Push hands it
		/// back.
		/// </summary>
		public void Pop()
		{
			if ( this.size == 0 ) 
				return;

			this.size -= 1;
		}
		
		public T Push()
		{
            if ( size == this.items.Length )
                GrowthStack();

            // The slot may hold an object left by an earlier Pop, so callers can receive it with
            // its old state.
            T element = Construct(this.items[size]);
            OnInsertElement(element, size);
            ++size;
            
			return element;
		}
			
		public void Insert(T element, int index)
		{
			if ( index < 0 || index > size )
				throw new ArgumentOutOfRangeException("index", "The value must be more than or equal zero and less than count of elements.");
				
			if ( size + 1 > items.Length )
				GrowthStack();
			
			// Shifts from the top down so each element is copied before its slot is overwritten;
			// any object kept in slot size is replaced.
			for ( int i = size - 1; i >= index; i-- )
				OnMoveElement(items[i], i + 1);
            OnInsertElement(element, index);
            ++size;
		}


		public T RemoveAt(int index)
		{
            if ( index < 0 || index >= size )
                throw new ArgumentOutOfRangeException("index", "The value must be more than or equal zero and less than count of elements.");

            T removedElement = this.items[index];
            OnRemoveElement(removedElement, index);
            
            for ( int i = index + 1; i < this.size; i++ )
                OnMoveElement(items[i], i - 1);
            
            --size;
            // Clears the top slot, which now duplicates the element below it, so unlike Pop
            // nothing is kept there.
            this.items[size] = null;

            return removedElement;
		}
		
		public void Move(int itemIndex, int position)
		{
            if ( position < 0 || position >= this.Count )
                throw new ArgumentOutOfRangeException("position", "The value must be more than or equal zero and less than count of elements.");

            if ( itemIndex == position )
                return;
                
			T element = items[itemIndex];
                
            // For itemIndex 1 and position 3, the elements at 2 and 3 move down to 1 and 2, then
            // the saved element is placed at 3.
            if ( itemIndex < position )
            {
                for ( int i = itemIndex + 1; i <= position; i++ )
                    OnMoveElement(items[i], i - 1);
            }
            else
            {
                for ( int i = itemIndex - 1; i >= position; i-- )
                    OnMoveElement(items[i], i + 1);
            }

            OnInsertElement(element, position);
		}

		protected virtual void OnInsertElement(T element, int index)
		{
            items[index] = element;
		}

        protected virtual void OnMoveElement(T element, int index)
		{
            items[index] = element;
		}

		protected virtual void OnRemoveElement(T element, int index)
		{
            this.items[index] = null;		
        }

        public void Add(T item)
        {
            if ( size == this.items.Length )
                GrowthStack();

            OnInsertElement(item, size);
            ++size;
        }

        public T this[int index]
        {
            get
            {
                // Returns null instead of throwing when the index is outside the live range.
                return index < 0 || index >= this.Count ? null : this.items[index];
            }
        }
		
		internal T GetOrDefault(int index)
		{
			// Checks against the array length rather than Count, so it can return objects kept
			// above the top after Pop.
			if ( index >= 0 && index < items.Length )
				return items[index];
			return null;
		}
		
		private void GrowthStack()
        {
			GrowthStack(this.items.Length + this.growthSize);
        }

        private void GrowthStack(int newsize)
        {
            T[] newitems = new T[newsize];
			// Growth happens only when every slot is in use, so copying size elements copies the
			// whole old array.
			Array.Copy(this.items, newitems, this.size);
			this.items = newitems;
		}

        public IEnumerator<T> GetEnumerator()
        {
            // Yields from index 0 upward, the bottom of the stack first, and stops at Count.
            return items.Take(this.size).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void CopyTo(Array array, int index)
        {
            Array.Copy(items, 0, array, index, this.Count);
        }

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public object SyncRoot
        {
            get
            {
                return null;
            }
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Diagnostics;


namespace Engine.Sgml
{
	/// <summary>
	/// Supplies instances of the type T.
	/// </summary>
	/// <typeparam name="T">The type to instantiate.</typeparam>
	[DebuggerDisplay("{Count}")]
	internal class ObjectPool<T>
	{
		/// <summary>
		/// Initializes a new instance of the ObjectPool class with specified constructor.
		/// </summary>
		/// <param name="constructor">A function to construct instances.</param>
		public ObjectPool(Func<T> constructor)
		{
			// A null constructor would only fail later, inside Get.
			Guard.ArgumentNotNull(constructor, "constructor");
			this.constructor = constructor;
			objects = new ConcurrentBag<T>();
		}

		/// <summary>
		/// Gets the number of objects in the object pool.
		/// </summary>
		public int Count { get { return objects.Count; } }

		/// <summary>
		/// Gets an instance of the type T.
		/// </summary>
		/// <returns>An instance of the type T.</returns>
        public T Get()
        {
            T result;
            // Items come back in no set order and exactly as they were put. An empty pool
            // constructs a new one.
            if (objects.TryTake(out result))
                return result;
            return constructor.Invoke();
        }

		/// <summary>
		/// Puts an item back into the pool.
		/// </summary>
		/// <param name="item">An item to be placed in the pool.</param>
		public void Put(T item)
		{
			// The pool has no size limit.
			objects.Add(item);
		}

		private ConcurrentBag<T> objects;
		private Func<T> constructor;
	}
}

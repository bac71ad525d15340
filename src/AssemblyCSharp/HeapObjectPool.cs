namespace AssemblyCSharp
{
    /// <summary>
    /// Simple allocation pool that allocates new objects from the heap when the
    /// free list is empty.
    /// </summary>
    public class HeapObjectPool<ObjectType> : ObjectPool<ObjectType>, IObjectFactory<ObjectType>
        where ObjectType : class, new()
    {
        /// <summary>
        /// Only fixes the factory. All construction is delegated to HeapObjectFactory.
        /// </summary>
        public HeapObjectPool(int initialCapacity)
            : base(new HeapObjectFactory<ObjectType>(), initialCapacity)
        {
        }
    }
}

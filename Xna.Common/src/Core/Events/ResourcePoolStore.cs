using System;
using System.Collections.Generic;
using Xna.Common.Core.Interfaces;

namespace Xna.Common.Core.Events
{
    /// <summary>
    /// Pools by key. An item goes back to the pool under its IGameResource Id.
    /// </summary>
    public class ResourcePoolStore<T>
    {
        private readonly Dictionary<int, ResourcePool<T>> m_Pools = new Dictionary<int, ResourcePool<T>>();

        public void AddResourcePool(int key, Func<T> factory, int size)
        {
            m_Pools.Add(key, new ResourcePool<T>(factory, size));
        }

        public T RequestPoolItem(int key, bool increasePoolIfExhaused)
        {
            return m_Pools[key].RequestPoolItem(increasePoolIfExhaused);
        }

        public void ReturnPoolItem(T item)
        {
            m_Pools[((IGameResource)item).Id].ReturnPoolItem(item);
        }
    }
}

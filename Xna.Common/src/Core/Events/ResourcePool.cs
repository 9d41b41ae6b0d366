using System;
using System.Collections.Generic;

namespace Xna.Common.Core.Events
{
    /// <summary>
    /// A fixed set of items made up front by the factory. When every item is out, a request gives
    /// the default (null) unless it allows the pool to grow by one new item.
    /// </summary>
    public class ResourcePool<T>
    {
        private readonly Func<T> m_Factory;
        private readonly Stack<T> m_FreeItems = new Stack<T>();

        public ResourcePool(Func<T> factory, int size)
        {
            m_Factory = factory;
            for (int i = 0; i < size; i++)
            {
                m_FreeItems.Push(factory());
            }
        }

        public T RequestPoolItem(bool increasePoolIfExhaused)
        {
            if (m_FreeItems.Count > 0)
            {
                return m_FreeItems.Pop();
            }

            return increasePoolIfExhaused ? m_Factory() : default(T);
        }

        public void ReturnPoolItem(T item)
        {
            m_FreeItems.Push(item);
        }
    }
}

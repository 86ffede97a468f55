using System;

namespace Dorrevia.Toolbox.Util
{
    /// <summary>
    /// Fixed-size ring of the most recently put items. Peek() gives the newest item and
    /// Peek(T[]) copies the held items from oldest to newest.
    /// </summary>
    public class CircularBuffer<T>
    {
        private readonly T[] m_buffer;
        private readonly bool m_allowOverflow;
        private readonly object m_syncRoot;
        private int m_head;
        private int m_size;

        /// <summary>
        /// With allowOverflow a Put on a full buffer drops the oldest item, otherwise it throws.
        /// With synchronized every call takes a lock, so Put and Peek may run on different threads.
        /// </summary>
        public CircularBuffer(int capacity, bool allowOverflow, bool synchronized)
        {
            if (capacity <= 0)
            {
                throw new ArgumentOutOfRangeException("capacity");
            }
            m_buffer = new T[capacity];
            m_allowOverflow = allowOverflow;
            m_syncRoot = synchronized ? new object() : null;
        }

        public int Size
        {
            get
            {
                using (new BufferLock(m_syncRoot))
                {
                    return m_size;
                }
            }
        }

        public void Put(T item)
        {
            using (new BufferLock(m_syncRoot))
            {
                if (m_size == m_buffer.Length)
                {
                    if (!m_allowOverflow)
                    {
                        throw new InvalidOperationException("The buffer is full.");
                    }
                    // The oldest item sits right after the newest one and is overwritten.
                    m_head = (m_head + 1) % m_buffer.Length;
                    m_size--;
                }
                m_buffer[(m_head + m_size) % m_buffer.Length] = item;
                m_size++;
            }
        }

        /// <summary>
        /// The newest item; throws when the buffer is empty.
        /// </summary>
        public T Peek()
        {
            using (new BufferLock(m_syncRoot))
            {
                if (m_size == 0)
                {
                    throw new InvalidOperationException("The buffer is empty.");
                }
                return m_buffer[(m_head + m_size - 1) % m_buffer.Length];
            }
        }

        /// <summary>
        /// Copies up to destination.Length items, oldest first, and returns how many were copied.
        /// </summary>
        public int Peek(T[] destination)
        {
            using (new BufferLock(m_syncRoot))
            {
                int count = Math.Min(destination.Length, m_size);
                for (int i = 0; i < count; i++)
                {
                    destination[i] = m_buffer[(m_head + i) % m_buffer.Length];
                }
                return count;
            }
        }

        private struct BufferLock : IDisposable
        {
            private readonly object m_lockObject;

            public BufferLock(object lockObject)
            {
                m_lockObject = lockObject;
                if (m_lockObject != null)
                {
                    System.Threading.Monitor.Enter(m_lockObject);
                }
            }

            public void Dispose()
            {
                if (m_lockObject != null)
                {
                    System.Threading.Monitor.Exit(m_lockObject);
                }
            }
        }
    }
}

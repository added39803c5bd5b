/*
 * Wraps a List<T> so items can be read and removed by any integer index, which wraps around the
 * count in both directions; adding, removing by value and lookup go straight to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace MinoLix
{
    class CircleQueue<T>
    {
        private List<T> m_Queue = new List<T>();

        public int Count
        {
            get
            {
                return m_Queue.Count;
            }
        }

        public void AddItem( T item )
        {
            m_Queue.Add( item );
        }

        public void AddItemRange( IEnumerable<T> collection )
        {
            m_Queue.AddRange( collection );
        }

        public T GetItem( int index )
        {
            // The index wraps modulo Count and a negative remainder is shifted up by Count, e.g.
            // with 3 items index 7 gives 1 and index -1 gives 2; an empty queue returns default(T)
            // instead of throwing.
            if ( m_Queue.Count == 0 ) return default( T );

            int idx = (index % m_Queue.Count);
            if ( idx < 0 ) idx = m_Queue.Count + idx; //index maybe less than 0,so we need care

            return m_Queue[idx];
        }

        public void Remove( T item )
        {
            m_Queue.Remove( item );
        }

        public void RemoveAt( int index )
        {
            int idx = (index % m_Queue.Count);
            if ( idx < 0 ) idx = m_Queue.Count + idx;

            m_Queue.RemoveAt( idx );
        }

        public void Clear()
        {
            m_Queue.Clear();
        }

        /// <summary>
        /// Returns a new list, so changing it doesn't alter the queue.
        /// </summary>
        public List<T> ToList()
        {
            List<T> ret = new List<T>();
            ret.AddRange( m_Queue );
            return ret;
        }

        public int IndexOf( T item )
        {
            return m_Queue.IndexOf( item );
        }
    }
}

// Stand-in for UnityEngine.InputSystem: ReadOnlyArray<T>, the read-only view over an array that the Input System hands out.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] m_Array;
        readonly int m_StartIndex;
        readonly int m_Length;

        public ReadOnlyArray(TValue[] array)
        {
            m_Array = array;
            m_StartIndex = 0;
            m_Length = array?.Length ?? 0;
        }

        public ReadOnlyArray(TValue[] array, int index, int length)
        {
            m_Array = array;
            m_StartIndex = index;
            m_Length = length;
        }

        public int Count => m_Length;

        public TValue this[int index]
        {
            get
            {
                if (index < 0 || index >= m_Length)
                {
                    throw new ArgumentOutOfRangeException(nameof(index), $"Index {index} is out of range of a ReadOnlyArray of {m_Length}.");
                }
                return m_Array[m_StartIndex + index];
            }
        }

        public TValue[] ToArray()
        {
            TValue[] result = new TValue[m_Length];
            if (m_Length > 0)
            {
                Array.Copy(m_Array, m_StartIndex, result, 0, m_Length);
            }
            return result;
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            for (int i = 0; i < m_Length; i++)
            {
                yield return m_Array[m_StartIndex + i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static implicit operator ReadOnlyArray<TValue>(TValue[] array)
        {
            return new ReadOnlyArray<TValue>(array);
        }
    }
}

using System;

namespace VeldeTra.ProjectHolo.Collections
{
    public partial class EHPriorityQueue<T> where T : IComparable
    {
        private const int DefaultInitSize = 8;

        private const int SizeMultiple = 2;
        
        /// <summary>
        /// Array of data used for our structure.
        /// </summary>
        private T[] Arr;

        /// <summary>
        /// The last element we have inserted in our data array.
        /// </summary>
        private int Size;

        /// <summary>
        /// Is our priority queue a min heap, or a max heap.
        /// </summary>
        private readonly bool IsMinHeap;

        public EHPriorityQueue() : this(false, DefaultInitSize)
        {
        }

        public EHPriorityQueue(int InitSize) : this(false, InitSize)
        {
        }

        public EHPriorityQueue(bool IsMinHeap) : this(IsMinHeap, DefaultInitSize)
        {
        }

        public EHPriorityQueue(bool IsMinHeap, int InitSize)
        {
            this.IsMinHeap = IsMinHeap;
            Arr = new T[InitSize];
        }

        public bool IsEmpty()
        {
            return Size <= 0;
        }

        /// <summary>
        /// Add a new element to the priority queue. Priority gets determined by the binary heap.
        /// </summary>
        /// <param name="ElementToAdd"></param>
        public void Push(T ElementToAdd)
        {
            Size++;
            if (Size >= Arr.Length)
            {
                // Increase the size of our array
                var NewArray = new T[Arr.Length * SizeMultiple];
                for (int i = 0; i < Arr.Length; i++)
                {
                    NewArray[i] = Arr[i];
                }

                Arr = NewArray;
            }

            // Add our element to the array, then percolate upward depending on the priority value
            Arr[Size] = ElementToAdd;

            if (IsMinHeap)
            {
                Min_BubbleUp(Size);
            }
            else
            {
                Max_BubbleUp(Size);
            }
        }

        /// <summary>
        /// Returns the top priority element, and removes it from the binary heap.
        /// </summary>
        public T Pop()
        {
            if (IsEmpty())
            {
                return default;
            }

            var TopElement = Arr[1];

            Arr[1] = Arr[Size];
            Arr[Size] = default;
            Size--;

            if (IsMinHeap)
            {
                Min_Heapify(1);

                return TopElement;
            }

            Max_Heapify(1);

            return TopElement;
        }

        /// <summary>
        /// Returns the highest priority element in the queue.
        /// </summary>
        public T Peek()
        {
            if (IsEmpty()) return default;

            return Arr[1];
        }

        public void Clear()
        {
            for (var i = 0; i <= Size; i++)
            {
                Arr[i] = default;
            }

            Size = 0;
        }

        public T[] ToArray()
        {
            var Result = new T[Size];

            for (int i = 0; i < Size; i++)
            {
                Result[i] = Arr[i + 1];
            }

            return Result;
        }

        private void Swap(int Index1, int Index2)
        {
            var Temp = Arr[Index1];
            Arr[Index1] = Arr[Index2];
            Arr[Index2] = Temp;
        }
    }
}

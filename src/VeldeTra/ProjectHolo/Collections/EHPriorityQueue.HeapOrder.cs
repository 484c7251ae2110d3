using System;

namespace VeldeTra.ProjectHolo.Collections
{
    public partial class EHPriorityQueue<T> where T : IComparable
    {
        /// <summary>
        /// Moves the element at the given index up until its parent is not greater than it.
        /// </summary>
        private void Min_BubbleUp(int Index)
        {
            while (Index > 1 && Arr[Index].CompareTo(Arr[Index / 2]) < 0)
            {
                Swap(Index, Index / 2);
                Index /= 2;
            }
        }

        /// <summary>
        /// Moves the element at the given index up until its parent is not lesser than it.
        /// </summary>
        private void Max_BubbleUp(int Index)
        {
            while (Index > 1 && Arr[Index].CompareTo(Arr[Index / 2]) > 0)
            {
                Swap(Index, Index / 2);
                Index /= 2;
            }
        }

        /// <summary>
        /// Moves the element at the given index down until no child is lesser than it.
        /// </summary>
        private void Min_Heapify(int Index)
        {
            int Left = Index * 2;
            int Right = Left + 1;
            int Smallest = Index;

            if (Left <= Size && Arr[Left].CompareTo(Arr[Smallest]) < 0)
            {
                Smallest = Left;
            }

            if (Right <= Size && Arr[Right].CompareTo(Arr[Smallest]) < 0)
            {
                Smallest = Right;
            }

            if (Smallest != Index)
            {
                Swap(Index, Smallest);
                Min_Heapify(Smallest);
            }
        }

        /// <summary>
        /// Moves the element at the given index down until no child is greater than it.
        /// </summary>
        private void Max_Heapify(int Index)
        {
            int Left = Index * 2;
            int Right = Left + 1;
            int Largest = Index;

            if (Left <= Size && Arr[Left].CompareTo(Arr[Largest]) > 0)
            {
                Largest = Left;
            }

            if (Right <= Size && Arr[Right].CompareTo(Arr[Largest]) > 0)
            {
                Largest = Right;
            }

            if (Largest != Index)
            {
                Swap(Index, Largest);
                Max_Heapify(Largest);
            }
        }
    }
}

/*
 * A first-in, first-out queue of reference types, kept as a singly linked chain from Front to Back
 * with a running Size. Enqueue appends at Back and Dequeue takes from Front. RemoveElement can
 * unlink the first match from anywhere in the chain. Copy builds a new chain of nodes that hold
 * the same references. Front and Back are both null exactly when the queue is empty, and each
 * method updates them and Size together.
 */
using System;

namespace VeldeTra.ProjectHolo.Collections
{
    public class EHQueue<T> where T : class
    {
        private Node Front;
        private Node Back;
        public int Size { get; private set; }

        internal class Node
        {
            public readonly T data;
            public Node next;

            public Node(T data)
            {
                this.data = data;
            }
        }
        
        public EHQueue()
        {
            Front = Back = null;
        }

        /// <summary>
        /// Removes the given element from the queue.
        /// </summary>
        public bool RemoveElement(T data)
        {
            Node PreviousNode = null;
            var CurrentNode = Front;

            while (CurrentNode != null)
            {
                // Matching is by reference identity, because == on a class-constrained T compares
                // references; only the first match from the front is removed.
                if (CurrentNode.data == data)
                {
                    if (PreviousNode == null)
                    {
                        Front = CurrentNode.next;
                    }
                    else
                    {
                        PreviousNode.next = CurrentNode.next;
                    }

                    // If the removed node was the tail, Back moves to its predecessor, which is
                    // null when this was the only node, so Front and Back both end up null.
                    if (Back == CurrentNode)
                    {
                        Back = PreviousNode;
                    }

                    Size--;
                    return true;
                }

                PreviousNode = CurrentNode;
                CurrentNode = CurrentNode.next;
            }

            // We didn't find the element we wanted to delete
            return false;
        }
        
        
        /// <summary>
        /// Add an element to the queue
        /// </summary>
        public void Enqueue(T data)
        {
            var NewNode = new Node(data);
            
            // An empty queue has no tail to link from, so the new node becomes both Front and
            // Back.
            if (Back == null)
            {
                Front = Back = NewNode;
                Size++;
                return;
            }
            
            Back.next = NewNode;
            Back = NewNode;
            Size++;
        }

        /// <summary>
        /// Removes the first element in queue. Throws exception if queue is empty.
        /// </summary>
        public T Dequeue()
        {
            if (Front == null)
            {
                throw new InvalidOperationException();
            }

            var CachedData = Front;
            Front = Front.next;

            // Queue is empty, reset back
            if (Front == null)
            {
                Back = null;
            }
            
            Size--;

            return CachedData.data;
        }

        /// <summary>
        /// Use this function to create a deep copy of the queue.
        /// </summary>
        public EHQueue<T> Copy()
        {
            var Copy = new EHQueue<T>();
            if (Size == 0)
            {
                return Copy;
            }
            
            // Copy makes new nodes but stores the same T references, so the copy and the original
            // share their element objects while their chains change independently.
            Copy.Front = new Node(Front.data);
            Copy.Size = Size;
            
            if (Size == 1)
            {
                Copy.Back = Copy.Front;
                return Copy;
            }

            // Copy Nodes 
            var CurrentNode = Front;
            var CopyCurrentNode = Copy.Front;
            // Appends one new node per remaining source node; for example, three items give Front
            // plus two appended nodes, and the last one created becomes Back.
            while (CurrentNode.next != null)
            {
                CopyCurrentNode.next = new Node(CurrentNode.next.data);
                CurrentNode = CurrentNode.next;
                CopyCurrentNode = CopyCurrentNode.next;
            }

            Copy.Back = CopyCurrentNode;

            return Copy;
        }
    }
}

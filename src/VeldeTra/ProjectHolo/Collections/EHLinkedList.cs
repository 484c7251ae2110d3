/*
 * A doubly linked list tracked only by its head: values are added at the front, a node the caller
 * holds can be unlinked directly, and counting walks the whole chain.
 */
namespace VeldeTra.ProjectHolo.Collections
{
    public class EHLinkedListNode<T>
    {
        public EHLinkedListNode<T> Prev;
        public EHLinkedListNode<T> Next;
        
        public T Value;

        public EHLinkedListNode(T Value)
        {
            this.Value = Value;
        }
    }

    public class EHLinkedList<T>
    {
        public EHLinkedListNode<T> Head;

        public void AddNodeFirst(T NewValue)
        {
            var Node = new EHLinkedListNode<T>(NewValue);
            // On an empty list there is no old head to point back at the new node.
            if (Head != null)
            {
                Head.Prev = Node;
            }

            Node.Next = Head;
            Head = Node;
        }

        public void RemoveNode(EHLinkedListNode<T> Node)
        {
            if (Node == null)
            {
                return;
            }

            // Removing the head promotes its successor and clears that node's back link; for any
            // other node Prev must be set, so the node must belong to this list.
            if (Head == Node)
            {
                Head = Node.Next;
                if (Head != null)
                {
                    Head.Prev = null;
                }
                return;
            }
            
            Node.Prev.Next = Node.Next;
            if (Node.Next != null)
            {
                Node.Next.Prev = Node.Prev;
            }
            return;
        }


        /// <summary>
        /// Walks every node, so the cost grows with the list length; IsEmpty only checks the head.
        /// </summary>
        public int Count()
        {
            var NodeCount = 0;
            
            for (var It = Head; It != null; It = It.Next)
            {
                NodeCount++;
            }

            return NodeCount;
        }

        public bool IsEmpty()
        {
            return Head == null;
        }
    }
}

/*
 * Keeps per-frame snapshots of every registered rollback object so the game can rewind.
 * SaveGameState clones each object's state holder and pushes the set onto the front of a linked
 * list tagged with the current frame. ReloadSavedGameStateAtFrame drops objects registered at or
 * after that frame, hands the saved holders back by list index and discards that snapshot.
 */
using System;
using System.Collections.Generic;
using VeldeTra.ProjectHolo.Collections;
using UnityEngine;

namespace VeldeTra.ProjectHolo.Network
{
    public class EHGameSerializationManager : EHBaseGameManager
    {
        /// <summary>
        /// Holder i belongs to the object at index i of SerializedObjectList when the snapshot was
        /// saved.
        /// </summary>
        private struct FStateHolderFrame
        {
            public object[] StateHolderList;
            public int Frame;
        }

        /// <summary>
        /// DeleteSerializableAtFrame assumes FrameAdded does not decrease along this list.
        /// </summary>
        private List<FSerializableData> SerializedObjectList = new List<FSerializableData>();

        /// <summary>
        /// Newest snapshot sits at the head, since saves are added at the front.
        /// </summary>
        EHLinkedList<FStateHolderFrame> StateHolderLinkedList = new EHLinkedList<FStateHolderFrame>();

        public override void Initialize()
        {
            base.Initialize();
        }

        public void SaveGameState()
        {
            object[] StateHolders = new object[SerializedObjectList.Count];

            for (int i = 0; i < StateHolders.Length; ++i)
            {
                var StateHolder = SerializedObjectList[i].Serializable.SaveStateHolder();

                // The clone is stored rather than the holder itself, which the object keeps using.
                if (StateHolder != null)
                    StateHolders[i] = StateHolder.Clone();
                else
                    Debug.LogError("State Was NULL...This shouldn't happen: " + i);
            }

            FStateHolderFrame StateHolderFrame = new FStateHolderFrame()
            {
                Frame = EHGameInstance.Instance.GameState.r_CurrentFrame,
                StateHolderList = StateHolders
            };

            StateHolderLinkedList.AddNodeFirst(StateHolderFrame);
        }

        public void ReloadLastSavedGameState()
        {
            if (StateHolderLinkedList.IsEmpty()) return;

            // Head holds the most recent save.
            ReloadSavedGameStateAtFrame(StateHolderLinkedList.Head.Value.Frame);
        }


        public void ReloadSavedGameStateAtFrame(int Frame)
        {
            // Objects registered at or after the target frame are dropped first, even if no
            // snapshot for that frame is found.
            DeleteSerializableAtFrame(Frame);

            for (var Node = StateHolderLinkedList.Head; Node != null; Node = Node.Next)
            {
                if (Node.Value.Frame == Frame)
                {
                    FStateHolderFrame StateHolderFrame = Node.Value;

                    for (int i = 0; i < SerializedObjectList.Count; ++i)
                    {
                        // Objects beyond the snapshot's length receive null.
                        if (i < StateHolderFrame.StateHolderList.Length)
                            SerializedObjectList[i].Serializable.LoadStateHolder((EHStateHolder)StateHolderFrame.StateHolderList[i]);
                        else
                            SerializedObjectList[i].Serializable.LoadStateHolder(null);
                    }

                    // Only the first matching snapshot is loaded and then removed, so reloading
                    // the same frame again needs a new save.
                    StateHolderLinkedList.RemoveNode(Node);
                    break;
                }
            }
        }

        public void ClearStatesAtFrame(int Frame)
        {
            var CurrentNode = StateHolderLinkedList.Head;

            while (CurrentNode != null)
            {
                if (CurrentNode.Value.Frame == Frame)
                {
                    StateHolderLinkedList.RemoveNode(CurrentNode);
                    // Only the first, most recent, snapshot with this frame is removed.
                    break;
                }

                CurrentNode = CurrentNode.Next;
            }
        }

        public void AddSerializable(int Frame, ISerializable Serializable)
        {
            if (Serializable == null)
                return;

            SerializedObjectList.Add(new FSerializableData()
            {
                FrameAdded = Frame,
                Serializable = Serializable
            });
        }

        //Delete all the serializable objects added at or after the given frame
        public void DeleteSerializableAtFrame(int Frame)
        {
            // Example: FrameAdded 0, 0, 5, 7 with Frame 5 removes 7 and 5, then stops at the first
            // 0.
            for (int i = SerializedObjectList.Count - 1; i >= 0; --i)
            {
                if (SerializedObjectList[i].FrameAdded >= Frame)
                {
                    SerializedObjectList.RemoveAt(i);
                    continue;
                }

                break;
            }
        }

        public int DebugSerializedObjectCount()
        {
            return SerializedObjectList.Count;
        }
    }
}

using System.Collections.Generic;
using VeldeTra.ProjectHolo.Core;
using UnityEngine;

namespace VeldeTra.ProjectHolo.Physics
{
    public class EHPhysicsManager : EHBaseGameManager, ISerializable
    {
        /**Struct for saving our physics variables for rollback*/
        private class PhysicsManagerStateHolder : EHStateHolder
        {
            public HashSet<EHPhysics2D> PhysicsList;
            public List<EHBoxCollider2D> BoxColliderList;
        }

        //Physics list of all of the rects
        private HashSet<EHPhysics2D> PhysicsList = new HashSet<EHPhysics2D>();

        //Box collider list of all of the current box collider rects
        private List<EHBoxCollider2D> BoxColliderList = new List<EHBoxCollider2D>();

        private PhysicsManagerStateHolder physicsManagerStateHolder;
        private EHGameWorld CachedGameWorld;
        private const float HalfMaxDistance = 6.75f;

        public override void Initialize()
        {
            base.Initialize();

            if (EHGameInstance.Instance.GameMode == null ||
                EHGameInstance.Instance.GameMode is not EHLocalGameMode)
            {
                return;
            }

            CachedGameWorld = (EHGameInstance.Instance.GameMode as EHLocalGameMode).GameWorldSettings;
            physicsManagerStateHolder = new PhysicsManagerStateHolder();
        }

        public override void TickManager()
        {
            base.TickManager();

            GetMinMaxBoundsOfWorld(out float MinX, out float MaxX);

            foreach (var Phys2D in PhysicsList)
            {
                Phys2D.UpdatePhysics();
            }

            foreach (var BoxCollider in BoxColliderList)
            {
                BoxCollider.UpdateColliderSize();
            }

            foreach (var BoxCollider in BoxColliderList)
            {
                /**Value indicating if our collider was adjusted either by the floor or the wall*/
                bool Adjusted = false;

                //Lets assume our floor is always at Y = 0f
                if (BoxCollider.GetActorPosition().Y < 0f)
                {
                    BoxCollider.SetActorPosition(new FVector2(BoxCollider.GetActorPosition().X, 0f));
                    if (BoxCollider.CachedPhysics != null)
                        BoxCollider.CachedPhysics.r_Velocity = new FVector2(BoxCollider.CachedPhysics.r_Velocity.X, 0f);
                    Adjusted = true;
                }

                //If this rect is intersecting our boundaries set its position back to valid bounds
                if (!BoxCollider.IgnoreWallCollision)
                {
                    if (BoxCollider.r_BoxRect.MinBounds.X <= MinX)
                    {
                        BoxCollider.SetActorPosition(new FVector2(MinX + (BoxCollider.r_BoxRect.RectSize.X / 2f) - BoxCollider.ColliderPosition.X,
                            BoxCollider.GetActorPosition().Y));
                        if (BoxCollider.CachedPhysics != null)
                            BoxCollider.CachedPhysics.r_Velocity =
                            new FVector2(0f, BoxCollider.CachedPhysics.r_Velocity.Y);

                        Adjusted = true;
                        BoxCollider.SetWallCollisionState(EWallCollision.WallLeft);
                    }
                    //Right Collider
                    else if (BoxCollider.r_BoxRect.MaxBounds.X >= MaxX)
                    {
                        BoxCollider.SetActorPosition(new FVector2(MaxX - (BoxCollider.r_BoxRect.RectSize.X / 2f) - BoxCollider.ColliderPosition.X,
                            BoxCollider.GetActorPosition().Y));
                        if (BoxCollider.CachedPhysics != null)
                            BoxCollider.CachedPhysics.r_Velocity =
                            new FVector2(0f, BoxCollider.CachedPhysics.r_Velocity.Y);

                        Adjusted = true;
                        BoxCollider.SetWallCollisionState(EWallCollision.WallRight);
                    }
                    else
                    {
                        BoxCollider.SetWallCollisionState(EWallCollision.None);
                    }

                    if (Adjusted)
                    {
                        BoxCollider.UpdateColliderSize();
                    }
                }
            }

            //Loop through all of our boxcollider rects and check for collisions
            for (int i = 0; i < BoxColliderList.Count - 1; ++i)
            {
                for (int j = i + 1; j < BoxColliderList.Count; ++j)
                {
                    //Check if our collider layers cannot interact with each other
                    if (UnityEngine.Physics.GetIgnoreLayerCollision(BoxColliderList[i].AnimLayer, BoxColliderList[j].AnimLayer))
                        continue;

                    CalculateColliderSweeps(BoxColliderList[i], BoxColliderList[j]);
                }
            }

            for (int x = 0; x < BoxColliderList.Count; ++x)
            {
                BoxColliderList[x].PreviousAnimLayer = BoxColliderList[x].AnimLayer;
            }
        }

        //This calculates the overlap if one is present or updates the collider position based on a time step if a correction is needed.
        public void CalculateColliderSweeps(EHBoxCollider2D Collider1, EHBoxCollider2D Collider2)
        {
            //Prevent out of bounds collider from interfering with your collider
            if (!Collider1.IsIntersectingCollider(Collider2))
            {
                return;
            }

            if (Collider1.CachedPhysics == null || Collider2.CachedPhysics == null)
            {
                return;
            }

            //Calculate the distance one rect moved
            float Col1AdvancingDist = Collider1.CachedPhysics.r_Velocity.X * Collider1.ActorDeltaTime;
            float Col2AdvancingDist = Collider2.CachedPhysics.r_Velocity.X * Collider2.ActorDeltaTime;

            //Calculate the Final Position, that is the last position of both colliders
            float FinalPosition;
            if (Mathf.Sign(Col1AdvancingDist) == Mathf.Sign(Col2AdvancingDist))
                FinalPosition = Mathf.Sign(Col1AdvancingDist) *
                                Mathf.Max(Mathf.Abs(Col1AdvancingDist), Mathf.Abs(Col2AdvancingDist));
            else
                FinalPosition = Col1AdvancingDist + Col2AdvancingDist;

            //The tangible difference (overlap, time step) between the final position and where each collider would be at the end of their traveled distance
            float C1CorrectionDist = FinalPosition - Col1AdvancingDist;
            float C2CorrectionDist = FinalPosition - Col2AdvancingDist;

            //Correct both colliders to be in the right position at the end of the frame. Overlap is corrected here...
            Collider1.CachedPhysics.SetActorPosition(Collider1.CachedPhysics.GetActorPosition() +
                                                     new FVector2(C1CorrectionDist, 0f));
            Collider2.CachedPhysics.SetActorPosition(Collider2.CachedPhysics.GetActorPosition() +
                                                     new FVector2(C2CorrectionDist, 0f));

            Collider1.UpdateColliderSize();
            Collider2.UpdateColliderSize();

            //If either of our anim layers changed, we need to check the intersection of our colliders to validate if they pushed by the colliders beneath/to their side.
            //We check the previous anim layer because when getting hit by the enemy its already hit our controller, so the layers don't match here.
            PushOutHorizontally(Collider1, Collider2,
                Collider1.PreviousAnimLayer != Collider1.AnimLayer || Collider2.PreviousAnimLayer != Collider2.AnimLayer);
        }


        public void PushOutHorizontally(EHBoxCollider2D Collider1, EHBoxCollider2D Collider2, bool ForcePush = false)
        {
            //If both were pushed against the wall, push the lowest one first
            if (Collider1.r_WallCollisionState != EWallCollision.None &&
                Collider2.r_WallCollisionState != EWallCollision.None)
            {
                if (Collider1.GetActorPosition().Y > Collider2.GetActorPosition().Y)
                {
                    Collider2.PushColliderHorizontally(Collider1, Collider2.r_WallCollisionState);
                }
                else if (Collider1.r_WallCollisionFrame < Collider2.r_WallCollisionFrame)
                {
                    Collider1.PushColliderHorizontally(Collider2, Collider1.r_WallCollisionState);
                }
                else
                {
                    Collider2.PushColliderHorizontally(Collider1, Collider2.r_WallCollisionState);
                }

                return;
            }

            if (Collider1.r_WallCollisionState != EWallCollision.None)
            {
                Collider1.PushColliderHorizontally(Collider2);
                return;
            }

            if (Collider2.r_WallCollisionState != EWallCollision.None)
            {
                Collider2.PushColliderHorizontally(Collider1);
                return;
            }

            if (Collider1.GetActorPosition().Y > Collider2.GetActorPosition().Y)
            {
                Collider1.PushColliderHorizontally(Collider2);
                return;
            }

            if (Collider2.GetActorPosition().Y > Collider1.GetActorPosition().Y)
            {
                Collider2.PushColliderHorizontally(Collider1);
                return;
            }

            //Check if both colliders are offset/not overlapping, if that is the case we don't have to adjust them by pushing them horizontally
            if (Collider1.r_BoxRect.MaxBounds.X < Collider2.r_BoxRect.MinBounds.X)
            {
                return;
            }

            if (ForcePush)
            {
                Collider1.PushColliderHorizontally(Collider2, Collider1.r_WallCollisionState);
            }
        }

        /************************************************/
        /**************** Adding/Removing ***************/
        /************************************************/
        public void AddPhysicsComponent(EHPhysics2D PhysicsComponent)
        {
            if (PhysicsComponent == null)
            {
                Debug.LogWarning("Null or disabled physics component added to our physics manager");
                return;
            }

            bool bIsAdded = PhysicsList.Add(PhysicsComponent);

            if (!bIsAdded)
            {
                Debug.LogWarning("PhysicsComponent was already added to our list: " + PhysicsComponent.name);
            }
        }

        public void RemovePhysicsComponent(EHPhysics2D PhysicsComponent)
        {
            if (PhysicsComponent == null)
            {
                Debug.LogWarning("The physics component that was passed in was null");
            }

            bool bFound = PhysicsList.Remove(PhysicsComponent);

            if (!bFound)
            {
                Debug.LogWarning("The physics component was not found in our list, perhaps it was deleted/removed earlier");
            }
        }

        public void AddColliderComponent(EHBoxCollider2D BoxCollider)
        {
            if (BoxCollider == null)
            {
                Debug.LogWarning("Box Collider Was null");
                return;
            }

            if (BoxColliderList.Contains(BoxCollider))
            {
                Debug.LogWarning("Box Collider was already added to our list: " + BoxCollider.name);
                return;
            }

            BoxColliderList.Add(BoxCollider);
        }

        public void RemoveColliderComponent(EHBoxCollider2D BoxCollider)
        {
            if (BoxCollider == null)
            {
                Debug.Log("Box Collider Was Null");
                return;
            }

            if (!BoxColliderList.Contains(BoxCollider))
            {
                Debug.LogWarning(
                    "Box Collider was not found in our list. Perhaps it was removed earlier: " + BoxCollider.name);
                return;
            }

            BoxColliderList.Remove(BoxCollider);
        }

        private void GetMinMaxBoundsOfWorld(out float MinX, out float MaxX)
        {
            MinX = CachedGameWorld.MinBounds;
            MaxX = CachedGameWorld.MaxBounds;

            EHGameState State = EHGameInstance.Instance.GameState;

            //Return in splitscreen, we cant pre-determine the bounds for splitscreen because of vertical/horizontal scrolling
            if (State.PlayerControllers.Count < 2)
            {
                return;
            }

            float PlayerXPos1 = State.PlayerControllers[0].PossessedCharacter.GetLocation().X;
            float PlayerXPos2 = State.PlayerControllers[1].PossessedCharacter.GetLocation().X;

            float HalfwayXPos = (PlayerXPos1 + PlayerXPos2) * 0.5f;

            MaxX = Mathf.Min(HalfwayXPos + HalfMaxDistance, MaxX);
            MinX = Mathf.Max(HalfwayXPos - HalfMaxDistance, MinX);
        }

        public EHStateHolder SaveStateHolder()
        {
            physicsManagerStateHolder.PhysicsList = new HashSet<EHPhysics2D>(PhysicsList);
            physicsManagerStateHolder.BoxColliderList = new List<EHBoxCollider2D>(BoxColliderList);
            return physicsManagerStateHolder;
        }

        public void LoadStateHolder(EHStateHolder ReloadState)
        {
            physicsManagerStateHolder = ReloadState as PhysicsManagerStateHolder;

            PhysicsList = physicsManagerStateHolder.PhysicsList;
            BoxColliderList = physicsManagerStateHolder.BoxColliderList;
        }
    }
}

using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace VeldeTra.ProjectHolo.Physics
{
    public class EHBoxCollider2D : EHActorComponent, ISerializable
    {
        [System.Serializable]
        protected class EHBoxColliderState : EHStateHolder
        {
            [HideInInspector] public FRect2D BoxRect;
            [HideInInspector] public FRect2D PreviousRect;

            //Which wall, if any, our collider is pushed against
            public EWallCollision WallCollisionState;

            /** Frame when our collider touches a wall*/
            [FormerlySerializedAs("r_WallCollisionFrame")] public int WallCollisionFrame;

            public bool IsColliderEnabled;
        }

        public enum EColliderType : int
        {
            Static,
            Physics
        }

        /*How big our collider is*/
        public FVector2 ColliderSize = FVector2.One;

        //How far we offset our collider
        //We can use this for example, for grounded checks, the collider position will be 1 unit lower so its detected
        //With other obstacles/boundaries
        public FVector2 ColliderPosition = FVector2.Zero;

        /**Defines the layer of our collider. Can be controlled by our animator*/
        [Tooltip("Defines the layer of our collider. Can be controlled by our animator")]
        public int AnimLayer;

        //State Holder containing all of our variables that we need to roll back.
        private EHBoxColliderState BoxColliderStateHolder = new EHBoxColliderState();

        /**The box rect we want to keep cached. This will always be synced with ColliderPosition & ColliderSize.
           Reason for this is to save the data every frame so we can quickly check for overlaps.*/
        public FRect2D r_BoxRect
        {
            get { return BoxColliderStateHolder.BoxRect; }
            private set { BoxColliderStateHolder.BoxRect = value; }
        }

        /**Cached Box Rect from the last frame*/
        private FRect2D r_PreviousRect
        {
            get { return BoxColliderStateHolder.PreviousRect; }
            set { BoxColliderStateHolder.PreviousRect = value; }
        }

        /**Cached variable so we can detect if our animation has changed our animation layer*/
        public int PreviousAnimLayer { get; set; }


        /************************************************/
        /********** Wall Collider variables *************/
        /************************************************/
        /**Which wall this collider is positioned against */
        /*Use this to push our collider a lot easier by gameplay logic*/
        public EWallCollision r_WallCollisionState
        {
            get { return BoxColliderStateHolder.WallCollisionState; }
            private set { BoxColliderStateHolder.WallCollisionState = value; }
        }

        public int r_WallCollisionFrame
        {
            get { return BoxColliderStateHolder.WallCollisionFrame; }
            set { BoxColliderStateHolder.WallCollisionFrame = value; }
        }

        /**If true, box collider rect moved horizontally, therefore we should ignore the wall check all together */
        public bool IgnoreWallCollision;

        /************************************************/
        /********** Wall Collider variables *************/
        /************************************************/

        //Boundary rect we want to sweep our rect in.
        //We dont want any validation on overlapping rects, we want to assume we will checking against any rect in this rect
        private FRect2D PhysicsSweepRect;

        /*True if the collider is enabled and added to our physics list*/
        private bool r_IsColliderEnabled
        {
            get { return BoxColliderStateHolder.IsColliderEnabled; }
            set { BoxColliderStateHolder.IsColliderEnabled = value; }
        }

        /**If this is marked as physics, this collider actor is using a physics component*/
        public EColliderType ColliderType;

        /**If this is marked as a character collider, the origin will be found at the base of the collider */
        [Tooltip("If this is marked as a character collider, the origin will be found at the base of the collider")]
        public bool IsCharacterCollider;

        public EHPhysics2D CachedPhysics { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            UpdateColliderSize();
            r_PreviousRect = r_BoxRect;

            //Cache our physics component, if we have one
            CachedPhysics = GetComponent<EHPhysics2D>();

            InitializeColliderForTrainingMode();
            SetColliderActive(true);
        }

        public void SetColliderActive(bool IsEnabled)
        {
            if (IsEnabled == r_IsColliderEnabled)
            {
                return;
            }

            r_IsColliderEnabled = IsEnabled;

            if (IsEnabled)
            {
                EHGameInstance.Instance.PhysicsManager.AddColliderComponent(this);
            }
            else
            {
                EHGameInstance.Instance.PhysicsManager.RemoveColliderComponent(this);
            }
        }

        private void OnDrawGizmos()
        {
            DebugDrawBox2D();
        }

        /**Make sure our inspector is correctly set*/
        private void OnValidate()
        {
            if (GetComponent<EHPhysics2D>())
            {
                ColliderType = EColliderType.Physics;
            }
            else
            {
                ColliderType = EColliderType.Static;
            }
        }

        public void UpdateColliderSize()
        {
            r_PreviousRect = r_BoxRect;

            FVector2 MinCornerPoint = transform.position;
            MinCornerPoint += ColliderPosition;

            FVector2 FinalColliderSize = new FVector2(Mathf.Abs(transform.localScale.x), transform.localScale.y);
            FinalColliderSize *= ColliderSize;

            //Offset our Y, if this is a character collider, assume our collider origin is at the base of our size
            if (!IsCharacterCollider)
            {
                MinCornerPoint.Y -= FinalColliderSize.Y / 2f;
            }

            //Offset our X so for 2D Platform/Fighting games our collider encompasses the actors origin
            MinCornerPoint.X -= FinalColliderSize.X / 2f;

            r_BoxRect = new FRect2D()
            {
                RectPosition = MinCornerPoint,
                RectSize = FinalColliderSize
            };

            FVector2 PhysicsSweepMinCorner = new FVector2(
                Mathf.Min(r_PreviousRect.MinBounds.X + 0.01f,
                    r_BoxRect.MinBounds.X), Mathf.Min(r_PreviousRect.MinBounds.Y, r_BoxRect.MinBounds.Y));

            FVector2 PhysicsSweepMaxCorner = new FVector2(
                Mathf.Max(r_PreviousRect.MaxBounds.X - 0.01f,
                    r_BoxRect.MaxBounds.X), Mathf.Max(r_PreviousRect.MaxBounds.Y, r_BoxRect.MaxBounds.Y));

            PhysicsSweepRect = new FRect2D()
            {
                RectPosition = PhysicsSweepMinCorner,
                RectSize = PhysicsSweepMaxCorner - PhysicsSweepMinCorner
            };
        }

        public bool IsIntersectingCollider(EHBoxCollider2D OtherCollider)
        {
            return OtherCollider.PhysicsSweepRect.IsOverlappingRect(PhysicsSweepRect);
        }

        public void SetWallCollisionState(EWallCollision WallCollisionState)
        {
            if (WallCollisionState == r_WallCollisionState)
            {
                return;
            }

            r_WallCollisionState = WallCollisionState;

            r_WallCollisionFrame = (WallCollisionState == EWallCollision.None)
                ? int.MaxValue
                : EHGameInstance.Instance.GameState.r_CurrentFrame;
        }

        public FVector2 GetCenterPosition()
        {
            return r_BoxRect.GetCenterPoint();
        }

        public void PushColliderHorizontally(EHBoxCollider2D OtherCollider,
            EWallCollision ForcedCollisionPush = EWallCollision.None)
        {
            float PushableDistance = 0f;

            FVector2 OtherColliderCenter =
                (OtherCollider.r_BoxRect.MaxBounds + OtherCollider.r_BoxRect.MinBounds) / 2f;
            FVector2 CurrentColliderCenter = (r_BoxRect.MinBounds + r_BoxRect.MaxBounds) / 2f;

            if (ForcedCollisionPush == EWallCollision.None)
            {
                if (OtherColliderCenter.X < CurrentColliderCenter.X)
                {
                    PushableDistance = r_BoxRect.MinBounds.X - OtherCollider.r_BoxRect.MaxBounds.X;
                }
                else
                {
                    PushableDistance = r_BoxRect.MaxBounds.X - OtherCollider.r_BoxRect.MinBounds.X;
                }
            }
            else if (ForcedCollisionPush == EWallCollision.WallLeft)
            {
                PushableDistance = r_BoxRect.MaxBounds.X - OtherCollider.r_BoxRect.MinBounds.X;
            }
            else
            {
                PushableDistance = r_BoxRect.MinBounds.X - OtherCollider.r_BoxRect.MaxBounds.X;
            }

            if (PushableDistance != 0f)
            {
                OtherCollider.SetActorPosition(OtherCollider.GetActorPosition() + (FVector2.Right * PushableDistance));
            }
        }

        public EHStateHolder SaveStateHolder()
        {
            return BoxColliderStateHolder;
        }

        public void LoadStateHolder(EHStateHolder ReloadState)
        {
            BoxColliderStateHolder = (EHBoxColliderState)ReloadState;
        }

        /********************************************/
        /*************** Private ********************/
        /********************************************/

        /**Collider Gizmo Debug, draws a debug collider gizmo when set to true*/
        private void DebugDrawBox2D()
        {
            if (!Application.isPlaying)
            {
                UpdateColliderSize();
            }

            Color DebugRectColor = Color.green;
            EHDebug.DebugDrawBox2D(PhysicsSweepRect, Color.red, false);
            EHDebug.DebugDrawBox2D(r_BoxRect, DebugRectColor, false);
        }

        private void InitializeColliderForTrainingMode()
        {
            if (EHGameInstance.Instance.GameMode is not Training.EHTrainingGameMode TrainingGameMode)
            {
                return;
            }

            var TrainingCollider =
                Instantiate(TrainingGameMode.GetTrainingColliderSprite(), transform);
            TrainingCollider.InitializeTrainingCollider(this);

            bool IsActive = EHGameInstance.Instance.GetGameUserSettings().GetShowTrainingHitboxes();
            TrainingCollider.gameObject.SetActive(IsActive);
        }
    }
}

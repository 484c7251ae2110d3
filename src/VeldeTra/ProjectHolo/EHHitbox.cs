/*
 * Keeps an axis-aligned rectangle, tagged as a hitbox or a hurtbox, that follows this object's
 * transform. The box registers with the nearest parent EHHitboxComponent only while enabled. Awake
 * caches that component, OnEnable and OnDisable add and remove the box from it, and
 * OnHitboxEnabled reports the new state. The rectangle is stored, not computed on demand, so
 * UpdateHitbox must run before IsHitboxOverlapping or GetOverlappingPoint give current answers. In
 * the editor outside play mode, gizmo drawing refreshes the rectangle itself. When the game runs
 * in training mode, Awake also spawns a visual marker for the box.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VeldeTra.ProjectHolo
{
    public class EHHitbox : MonoBehaviour
    {
        public enum EHitboxType
        {
            Hitbox,
            Hurtbox,
            /// <summary>
            /// Size is a count of the real types, not a type: EHHitboxComponent loops up to it to
            /// create one set per type, so new types must go before it.
            /// </summary>
            Size
        }

        public UnityAction<bool> OnHitboxEnabled;

        [Tooltip("Indicates the type of hitbox we are using. This should not change after at runtime")]
        [SerializeField]
        private EHitboxType hitboxType = EHitboxType.Hitbox;
        public EHitboxType HitboxType { get { return hitboxType; } }
        public EHHitboxComponent CachedHitboxComponent { get; private set; }

        readonly Color HITBOX_COLOR = new Color(1f, 0, 0);
        readonly Color HURTBOX_COLOR = new Color(0, 0, 1f);

        private Transform CachedParentTransform;
        private FRect2D HitboxRect = new FRect2D();

        /// <summary>
        /// Unity runs Awake before this object's first OnEnable, so the parent component is already
        /// cached when registration happens.
        /// </summary>
        private void Awake()
        {
            CachedHitboxComponent = GetComponentInParent<EHHitboxComponent>();
            InitializeHitboxesForTraining();
        }

        private void OnDrawGizmos()
        {
            DebugDrawHitbox();
        }


        protected void OnEnable()
        {
            if (CachedHitboxComponent != null)
            {
                CachedHitboxComponent.AddHitbox(this);
            }

            OnHitboxEnabled?.Invoke(true);
        }

        private void OnDisable()
        {
            if (CachedHitboxComponent != null)
            {
                CachedHitboxComponent.RemoveHitbox(this);
            }

            OnHitboxEnabled?.Invoke(false);
        }

        public void UpdateHitbox()
        {
            FVector2 transformPosition = transform.position;
            // Scale is local scale times the root's local scale, skipping intermediate parents;
            // local (2,1) under a root of (-1,1) gives (-2,1).
            FVector2 transformScale = Vector3.Scale(transform.localScale, (transform != transform.root) ? transform.root.localScale : Vector3.one);

            // Position is the centre minus half the size: centre (5,0) with scale (2,4) gives a
            // rect starting at (4,-2) with size (2,4).
            HitboxRect = new FRect2D()
            {
                RectPosition = transformPosition - transformScale / 2f,
                RectSize = transformScale
            };
        }

        public bool IsHitboxOverlapping(EHHitbox OtherHitbox)
        {
            if (OtherHitbox == null)
            {
                Debug.LogWarning("Other Hitbox Is Null");
                return false;
            }

            // Compares the rectangles stored by the last UpdateHitbox on each box, so both need
            // refreshing first in the same tick.
            return OtherHitbox.HitboxRect.IsOverlappingRect(HitboxRect);
        }

        /// <summary>
        /// Returns the centre of the intersection rectangle; it is only meaningful after
        /// IsHitboxOverlapping returned true, and OtherHitbox must not be null here.
        /// </summary>
        public FVector2 GetOverlappingPoint(EHHitbox OtherHitbox)
        {
            return FRect2D.GetOverlappingRect(HitboxRect, OtherHitbox.HitboxRect).GetCenterPoint();
        }

        #region Debug

        private void DebugDrawHitbox()
        {
            // Outside play mode nothing else calls UpdateHitbox, so the gizmo recomputes the
            // rectangle to follow transform edits.
            if (!Application.isPlaying)
            {
                UpdateHitbox();
            }

            // White is the fallback for any type without a case below, such as Size.
            Color currentColor = Color.white;

            switch (HitboxType)
            {
                case EHitboxType.Hitbox:
                    currentColor = HITBOX_COLOR;
                    break;
                case EHitboxType.Hurtbox:
                    currentColor = HURTBOX_COLOR;
                    break;
            }

            EHDebug.DebugDrawBox2D(HitboxRect, currentColor, true);
        }
        #endregion

        #region Training
        private void InitializeHitboxesForTraining()
        {
            // Reads EHGameInstance.Instance during Awake, so the game instance and its game mode
            // must already exist when this box wakes.
            if (!(EHGameInstance.Instance.GameMode is Training.EHTrainingGameMode))
            {
                return;
            }
            // The training sprite is created under the same parent as this box, as a sibling, and
            // then bound to this box.
            var trainingBox = Instantiate((EHGameInstance.Instance.GameMode as Training.EHTrainingGameMode).GetTrainingHitboxSprite(), transform.parent);
            trainingBox.InitializeTrainingHitbox(this);
        }
        #endregion

    }
}

using VeldeTra.ProjectHolo.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;

namespace VeldeTra.ProjectHolo.CharacterComponent
{
    /// <summary>
    /// This is the component that handles basic movement for our characters. This can be used by Human and AI controllers.
    /// </summary>
    [RequireComponent(typeof(EHPlayableCharacter))]
    public class EHMovementComponent : EHCharacterComponent, ITickable, ISerializable
    {
        #region Properties
        #region AnimationProperty
        private static readonly int Anim_VerticalVelocity = Animator.StringToHash("VVelocity");

        private static readonly int Anim_Jump = Animator.StringToHash("Jump");

        private static readonly int Anim_IsInAir = Animator.StringToHash("IsInAir");

        private static readonly int Anim_DashForward = Animator.StringToHash("DashF");
        
        private static readonly int Anim_DashBackward = Animator.StringToHash("DashB");

        private static readonly int Anim_HorizontalInput = Animator.StringToHash("HInput");
        
        #endregion
        
        [SerializeField]
        private EHMovementStateHolder MovementStateHolder = new EHMovementStateHolder();
        
        #region Ground Movement
        /// <summary>
        /// This will be the speed for our default velocity
        /// </summary>
        [SerializeField, Header("Ground Movement")]
        protected float MaxWalkSpeed = 5f;

        /// <summary>
        /// This will be the speed for our back velocity
        /// </summary>
        [SerializeField]
        protected float MaxBackWalkSpeed = 3f;

        [SerializeField]
        protected float MaxDashSpeed = 10f;

        [SerializeField]
        protected float MaxBackDashSpeed = 8f;
        #endregion
        
        #region Air Movement
        
        [SerializeField, Header("Air Movement")]
        protected float MaxAirDashSpeed = 10f;

        [SerializeField]
        protected float MaxBackAirDashSpeed = 8f;
        
        /// <summary>
        /// If this value is greater than 0, we have additional air dashes before touching the ground. 
        /// </summary>
        [SerializeField]
        protected byte MaxAirDashes = 1;

        [HideInInspector]
        public float AnimHorizontalSpeed;

        [HideInInspector]
        public float AnimVerticalSpeed;

        [HideInInspector]
        public EMovementState AnimMovementState;

        [HideInInspector]
        public bool AnimCanChangeDirections;

        [HideInInspector]
        public bool AnimIgnoreMovementUpdate;

        public bool r_IsFacingLeft
        {
            get => MovementStateHolder.IsFacingLeft;
            set => MovementStateHolder.IsFacingLeft = value;
        }

        private byte r_CurrentDoubleJumpCount
        {
            get => MovementStateHolder.CurrentDoubleJumpCount;
            set => MovementStateHolder.CurrentDoubleJumpCount = value;
        }
        
        private byte r_AirDashCount
        {
            get => MovementStateHolder.AirDashCount;
            set => MovementStateHolder.AirDashCount = value;
        }

        private FVector2Int r_PlayerInput
        {
            get => MovementStateHolder.PlayerInput;
            set => MovementStateHolder.PlayerInput = value;
        }
        private FVector2Int r_RawPlayerInput
        {
            get => MovementStateHolder.RawPlayerInput;
            set => MovementStateHolder.RawPlayerInput = value;
        }

        public bool r_IsInAir
        {
            get => MovementStateHolder.IsInAir;
            private set => MovementStateHolder.IsInAir = value;
        }

        private float r_MaxCustomSpeed
        {
            get => MovementStateHolder.MaxCustomSpeed;
            set => MovementStateHolder.MaxCustomSpeed = value;
        }
        
        /// <summary>
        /// The horizontal acceleration of the object
        /// </summary>
        [SerializeField]
        private float HorizontalAcceleration = 25f;
            
        #endregion
        
        #region Jump Variables
        [SerializeField, Header("Jump Variables")]
        protected float JumpHeight = 1f;
        [SerializeField]
        protected float JumpApexTime = 1f;
        [SerializeField]
        protected float HorizontalJumpSpeed = 5f;

        /// <summary>
        /// This value shows you what upwards velocity my actor will have when the actor has jumped.
        /// </summary>
        [SerializeField, HideInInspector]
        private float JumpVelocity = 1f;

        /// <summary>
        /// Determines how fast my object will move, and should be calculated from our physics values.
        /// </summary>
        [SerializeField, HideInInspector]
        private float JumpAcceleration = 1f;

        /// <summary>
        /// If the value is greater than 0, we have additioanl jumps before touching the ground. 
        /// </summary>
        [SerializeField]
        protected byte MaxDoubleJumps = 1;

        #endregion
        
        #region Tech Variable

        /// <summary>
        /// The direction that our character will be pushed when performing a tech
        /// </summary>
        [SerializeField, Header("Tech Variables"), Tooltip("The direction that our character will be pushed when performing a tech")]
        private FVector2 TechVelocity = new FVector2(10, 10);

        [SerializeField]
        private FVector2 BackTechVelocity = new FVector2(10, 10);

        [SerializeField]
        private EHEffect DashForwardEffect;

        [SerializeField]
        private EHEffect DashBackEffect;
        
        private EHPhysics2D CachedPhysics;
        
        #endregion

        public enum EMovementState
        {
            Walking,
            BackWalk,
            DashForward,
            DashBack,
            AirDashForward,
            AirDashBack,
            Custom
        }

        /// <summary>
        /// A class that holds all of the movement properties that we have on our character, so that they can be saved
        /// and reloaded.
        /// </summary>
        private class EHMovementStateHolder : EHStateHolder
        {
            public bool IsFacingLeft;
            public byte CurrentDoubleJumpCount;
            public byte AirDashCount;
            public FVector2Int PlayerInput;
            public FVector2Int RawPlayerInput;
            public bool IsInAir;
            public float MaxCustomSpeed;
        }
        
        #endregion

        private void Start()
        {
            CachedPhysics = AssociatedCharacter.ActorPhysics;
            SetIsFacingLeft(r_IsFacingLeft, true);
        }

        private void OnValidate()
        {
            if (Application.isPlaying)
            {
                return;
            }
            
            if (CachedPhysics == null)
            {
                CachedPhysics = GetComponent<EHPhysics2D>();
            }
            
            AdjustGravityBasedOnJumpValues();
        }

        /// <summary>
        /// Main loop that will be called each frame.
        /// </summary>
        public void Tick()
        {
            // Determine if we are in the air. Should move this to a better solution
            if (r_IsInAir != GetActorPosition().Y > 0f)
            {
                r_IsInAir = GetActorPosition().Y > 0;
                if (!r_IsInAir)
                {
                    r_CurrentDoubleJumpCount = 0;
                    r_AirDashCount = 0;
                }

                AssociatedCharacter.ActorStateMachine.SetBool(Anim_IsInAir, r_IsInAir);
                AssociatedActor.ActorStateMachine.ResetTrigger(Anim_Jump);
            }
            
            SetPlayerInput();

            if (!AnimIgnoreMovementUpdate)
            {
                UpdateMovement();
            }

            AssociatedCharacter.ActorStateMachine.SetFloat(Anim_VerticalVelocity, CachedPhysics.r_Velocity.Y);
        }

        MonoBehaviour ITickable.BaseBehaviour => this;
        
        /// <summary>
        /// Saves our current movement component
        /// </summary>
        public EHStateHolder SaveStateHolder()
        {
            return MovementStateHolder;
        }

        /// <summary>
        /// Loads our movement from a previous frame.
        /// </summary>
        /// <param name="ReloadedState"></param>
        public void LoadStateHolder(EHStateHolder ReloadedState)
        {
            MovementStateHolder = ReloadedState as EHMovementStateHolder;
        }

        /// <summary>
        /// Handles movement logic, such as moving towards and handling variables around what to do while we are falling.
        /// </summary>
        private void UpdateMovement()
        {
            if (r_IsInAir && AnimMovementState == EMovementState.Walking)
            {
                return;
            }

            var CurrentSpeed = CachedPhysics.r_Velocity.X;
            CurrentSpeed = Mathf.MoveTowards(CurrentSpeed, GetGoalSpeedFromMovementState() *
                                                           AnimHorizontalSpeed *
                                                           (r_IsFacingLeft ? -1 : 1),
                ActorDeltaTime * HorizontalAcceleration);

            CachedPhysics.r_Velocity = new FVector2(CurrentSpeed, CachedPhysics.r_Velocity.Y);
        }

        /// <summary>
        /// Updates logic for our inputs.
        /// </summary>
        private void SetPlayerInput()
        {
            var HorizontalAxis = AssociatedCharacter.CharacterController.GetHorizontalAxis();
            var VerticalAxis = AssociatedCharacter.CharacterController.GetVerticalAxis();
            r_RawPlayerInput = new FVector2Int(HorizontalAxis, VerticalAxis);

            var HorizontalInputFixed = r_RawPlayerInput.X * (r_IsFacingLeft ? -1 : 1);
            // Adjust Facing Value so our animations know what direction the player is holding
            if (r_PlayerInput.X != HorizontalInputFixed)
            {
                r_PlayerInput = new FVector2Int(HorizontalInputFixed, r_PlayerInput.Y);
            }

            if (r_PlayerInput.Y == r_RawPlayerInput.Y)
            {
                return;
            }

            r_PlayerInput = new FVector2Int(r_PlayerInput.X, r_RawPlayerInput.Y);

            // If the player is holding up press, lets have our actor fly while we are holding it
            if (r_PlayerInput.Y > 0 && CanDoubleJump())
            {
                AssociatedCharacter.ActorStateMachine.SetTrigger(Anim_Jump, EHCharacterInputComponent.BufferedInputFrames);
            }
        }
        
        // ReSharper disable once InconsistentNaming
        public void OnJump()
        {
            // Spawn our HitFX for visuals
            if (!r_IsInAir)
            {
                AssociatedActor.SpawnActor<EHHitFX>(EHGameInstance.Instance.VisualFX, GetActorPosition())
                    ?.StartHitFX(EHitFXType.JumpEffect, !r_IsFacingLeft);
            }
            if (r_IsInAir)
            {
                r_CurrentDoubleJumpCount++;
            }

            var HorizontalVelocity = r_RawPlayerInput.X * HorizontalJumpSpeed;
            
            if (r_RawPlayerInput.X != 0)
            {
                var SignX = Mathf.Sign(r_RawPlayerInput.X);
                if (SignX * CachedPhysics.r_Velocity.X > SignX * HorizontalVelocity)
                {
                    HorizontalVelocity = CachedPhysics.r_Velocity.X;
                }
            }

            CachedPhysics.r_Velocity = new FVector2(HorizontalVelocity, JumpVelocity);
            AssociatedCharacter.ActorStateMachine.ResetTrigger(Anim_Jump);
        }

        // ReSharper disable once InconsistentNaming
        public virtual void OnStandingForwardDash()
        {
            AssociatedActor.EffectManagerComponent.RemoveEffectByType(EEffectType.Knockback);
            SetAdjustedDirectionalVelocity(new FVector2(MaxDashSpeed, 0));
        }
        
        // ReSharper disable once InconsistentNaming
        public void OnStandingBackDash()
        {
            AssociatedActor.EffectManagerComponent.RemoveEffectByType(EEffectType.Knockback);
            SetAdjustedDirectionalVelocity(new FVector2(-MaxBackDashSpeed, 0));
        }
        
        // ReSharper disable once InconsistentNaming
        public void OnAirDashForward()
        {
            var DashEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect<EHEffect>(DashForwardEffect);
            GetAssociatedActor().EffectManagerComponent.ApplyEffect(DashEffect);
            r_AirDashCount++;
            AssociatedActor.SpawnActor<EHHitFX>(EHGameInstance.Instance.VisualFX, GetActorPosition() + FVector2.Up * 2f)
                .StartHitFX(EHitFXType.Dash, !r_IsFacingLeft);
        }
        
        // ReSharper disable once InconsistentNaming
        public void OnAirDashBack()
        {
            var DashEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect<EHEffect>(DashBackEffect);
            GetAssociatedActor().EffectManagerComponent.ApplyEffect(DashEffect);
            r_AirDashCount++;
            AssociatedActor.SpawnActor<EHHitFX>(EHGameInstance.Instance.VisualFX, GetActorPosition() + FVector2.Up * 2f)
                .StartHitFX(EHitFXType.Dash, r_IsFacingLeft);
        }
        
        // ReSharper disable once InconsistentNaming
        public void OnBeginDashForward()
        {
            SetAdjustedDirectionalVelocity(new FVector2(MaxDashSpeed, 0));
        }
        
        
        // ReSharper disable once InconsistentNaming
        public void OnBeginDashBack()
        {
            SetAdjustedDirectionalVelocity(new FVector2(-MaxBackDashSpeed, 0));
        }

        // ReSharper disable once InconsistentNaming
        public void OnBeginWalkForward()
        {
            SetAdjustedDirectionalVelocity(new FVector2(MaxWalkSpeed, 0));
        }

        // ReSharper disable once InconsistentNaming
        public void OnWalkBack()
        {
            SetAdjustedDirectionalVelocity(new FVector2(-MaxBackWalkSpeed, 0));
        }
        
        /// <summary>
        /// Called when we are dashing forward or back, but we would want to stop. This is used to stop our air dashes
        /// when we are tapping back or up. 
        /// </summary>
        public void OnAirStopMovement()
        {
            SetAdjustedDirectionalVelocity(FVector2.Zero);
            AssociatedActor.EffectManagerComponent.RemoveEffectByType(EEffectType.Dash);
        }
        
        // ReSharper disable once InconsistentNaming
        public void OnCharacterTech()
        {
            FVector2 PreferredVelocity = r_PlayerInput.X > 0 ? TechVelocity : BackTechVelocity;
            if (r_PlayerInput.X == 0)
            {
                PreferredVelocity.X = 0;
                if (r_IsInAir)
                {
                    PreferredVelocity.Y = 0;
                }
            }
            else
            {
                PreferredVelocity.X *= Mathf.Sign(r_RawPlayerInput.X);
            }
            

            CachedPhysics.r_Velocity = PreferredVelocity;
            
            AssociatedActor.SpawnActor<EHHitFX>(EHGameInstance.Instance.VisualFX, GetActorPosition())
                ?.StartHitFX(EHitFXType.TechEffect, false);
        }

        // ReSharper disable once InconsistentNaming
        public void OnCharacterEndTech()
        {
            
        }

        private void SetAdjustedDirectionalVelocity(FVector2 DesiredVelocity)
        {
            DesiredVelocity.X = (r_IsFacingLeft ? -1 : 1) * DesiredVelocity.X;
            CachedPhysics.r_Velocity = DesiredVelocity;
        }

        #region Movement Logic
        
        /// <summary>
        /// Determines if we have the ability to double jump.
        /// </summary>
        private bool CanDoubleJump()
        {
            return r_CurrentDoubleJumpCount < MaxDoubleJumps;
        }

        /// <summary>
        /// Attempt to dash, but depending on the current Dash Rules, we may or may not dash
        /// </summary>
        /// <param name="IsBackDash"></param>
        /// <param name="DashBuffer"></param>
        public void AttemptDash(bool IsBackDash, int DashBuffer)
        {
            if (r_IsInAir && r_AirDashCount >= MaxAirDashes)
            {
                return;
            }
            
            AssociatedCharacter.ActorStateMachine.SetTrigger(IsBackDash ? Anim_DashBackward : Anim_DashForward, DashBuffer);
        }

        /// <summary>
        /// Updates states depending on the facing direction of the character
        /// </summary>
        /// <param name="IsFacingLeft"></param>
        public void SetIsFacingLeft(bool IsFacingLeft, bool ChangeImmediately = false)
        {
            if (!ChangeImmediately && !AnimCanChangeDirections)
            {
                return;
            }
            
            r_IsFacingLeft = IsFacingLeft;
            
            var CurrentScale = GetActorLocalScale();
            SetActorLocalScale(new FVector2(Mathf.Abs(CurrentScale.X) * (IsFacingLeft ? -1 : 1), CurrentScale.Y));
            
            // Adjust Facing Value so our animations know what direction the player is holding
            AssociatedCharacter.ActorStateMachine.SetInteger(Anim_HorizontalInput, 
                (IsFacingLeft ? -1 : 1) * AssociatedCharacter.CharacterController.GetHorizontalAxis());
        }
            
        #endregion

        /// <summary>
        /// Called on change of inspector values. Calculates our jump velocity and gravity from our jump values.
        /// </summary>
        private void AdjustGravityBasedOnJumpValues()
        {
            if (!CachedPhysics)
            {
                Debug.LogWarning("Cached Physics was null. We cannot adjust gravity value...");
                return;
            }
            
            var GravityValue = 2 * JumpHeight / Mathf.Pow(JumpApexTime, 2);

            JumpVelocity = Mathf.Abs(GravityValue * JumpApexTime);
            JumpAcceleration = GravityValue / 9.8f;
            CachedPhysics.GravityScale = JumpAcceleration;
        }

        protected virtual float GetGoalSpeedFromMovementState()
        {
            switch (AnimMovementState)
            {
                case EMovementState.Walking:
                    return MaxWalkSpeed;
                case EMovementState.BackWalk:
                    return MaxBackWalkSpeed;
                case EMovementState.DashForward:
                    return MaxDashSpeed;
                case EMovementState.DashBack:
                    return MaxBackDashSpeed;
                case EMovementState.AirDashForward:
                    return MaxAirDashSpeed;
                case EMovementState.AirDashBack:
                    return MaxBackAirDashSpeed;
                case EMovementState.Custom:
                    return r_MaxCustomSpeed;
                default:
                    return MaxWalkSpeed;
            }
        }

        public void SetMaxCustomSpeed(float MaxCustomSpeed)
        {
            r_MaxCustomSpeed = MaxCustomSpeed;
        }

        /// <summary>
        /// Used by animations to set the current speed of the character. This is when our animation is dictating speed over
        /// the component
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public void OnSetVelocityImmediate()
        {
            var UpdatedSpeed = GetGoalSpeedFromMovementState();

            UpdatedSpeed *= AnimHorizontalSpeed * (r_IsFacingLeft ? -1f : 1f);

            CachedPhysics.r_Velocity = new FVector2(UpdatedSpeed, CachedPhysics.r_Velocity.Y);
        }
    }
}

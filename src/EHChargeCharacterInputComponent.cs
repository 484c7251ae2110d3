/*
 * Detects charge motions and half-circle motions from direction-button press and release events,
 * and fires animator triggers when one completes. Presses and releases record two frames for each
 * charge axis: when the charge direction was first held and when it was let go. The vertical axis
 * is charged downward and the horizontal axis backward. A later press toward the opposite side
 * passes those frames to ValidateChargeInput. Half-circle sequences are added to the base
 * directional input tree and answered in PerformDirectionalInputEvent once the base class declines
 * the event. The r_ frame properties read through chargeStateHolder, so they only work after Awake
 * or LoadStateHolder has set it.
 */
using AYellowpaper.SerializedCollections;
using System;
using UnityEngine;


public class EHChargeCharacterInputComponent : EHCharacterInputComponent, ISerializable
{
    // Charge DirectionalInputEvent
    private const byte HalfCircleEvent = 8;

    /// <summary>
    /// Minimum number of frames between the last hold and the last release of a charge direction
    /// for ValidateChargeInput to accept the charge.
    /// </summary>
    [SerializeField]
    private int RequiredChargeFrames = 60;
    /// <summary>
    /// Maximum number of frames allowed between releasing the charge direction and pressing the
    /// opposite direction.
    /// </summary>
    [SerializeField]
    private int ChargeInputBuffer = 8;


    // Charge DirectionalInput
    private readonly EDirectionalInput[] Input_HalfCF = new EDirectionalInput[]
    {
        EDirectionalInput.Back,
        EDirectionalInput.DownBack,
        EDirectionalInput.Down,
        EDirectionalInput.DownForward,
        EDirectionalInput.Forward
    };

    // Alt HCF
    private readonly EDirectionalInput[] Input_HalfCFAlt = new EDirectionalInput[]
    {
        EDirectionalInput.Back,
        EDirectionalInput.DownBack,
        EDirectionalInput.Down,
        EDirectionalInput.Forward
    };

    // Alt 2 HCF
    private readonly EDirectionalInput[] Input_HalfCFAlt2 = new EDirectionalInput[]
    {
        EDirectionalInput.Back,
        EDirectionalInput.Down,
        EDirectionalInput.DownForward,
        EDirectionalInput.Forward
    };

    /// <summary>
    /// Per-axis frame records; a hold frame later than its release frame means that direction is
    /// still being held.
    /// </summary>
    private class ChargeInputStateHolder : CharacterInputStateHolder
    {
        public int HorizontalChargeLastHoldFrame;
        public int HorizontalChargeLastReleaseFrame;
        public int VerticalChargeLastHoldFrame;
        public int VerticalChargeLastReleaseFrame;
    }
    /// <summary>
    /// Typed view of the base class's holder, cached so the r_ properties avoid a cast on every
    /// access.
    /// </summary>
    private ChargeInputStateHolder chargeStateHolder;


    /// <summary>
    /// These accessors forward straight to chargeStateHolder, so every read and write lands in
    /// whichever holder is current.
    /// </summary>
    private int r_HorizontalChargeLastHoldFrame
    {
        get
        {
            return chargeStateHolder.HorizontalChargeLastHoldFrame;
        }
        set
        {
            chargeStateHolder.HorizontalChargeLastHoldFrame = value;
        }
    }

    private int r_HorizontalChargeLastReleaseFrame
    {
        get
        {
            return chargeStateHolder.HorizontalChargeLastReleaseFrame;
        }
        set
        {
            chargeStateHolder.HorizontalChargeLastReleaseFrame = value;
        }
    }


    private int r_VerticalChargeLastHoldFrame
    {
        get
        {
            return chargeStateHolder.VerticalChargeLastHoldFrame;
        }
        set
        {
            chargeStateHolder.VerticalChargeLastHoldFrame = value;
        }
    }

    private int r_VerticalChargeLastReleaseFrame
    {
        get
        {
            return chargeStateHolder.VerticalChargeLastReleaseFrame;
        }
        set
        {
            chargeStateHolder.VerticalChargeLastReleaseFrame = value;
        }
    }



    // Charge Animation Variables
    private static readonly int Anim_ChargeHorizontal = Animator.StringToHash("ChargeH");
    private static readonly int Anim_ChargeVertical = Animator.StringToHash("ChargeV");

    // Charge DirectionalInput
    private static readonly int Anim_HCF = Animator.StringToHash("HCF");

    protected override void Awake()
    {
        base.Awake();

        // Uses `as`, so this is null unless the base holder is a ChargeInputStateHolder; the
        // InitializeInputStateHolder override below supplies one.
        chargeStateHolder = characterInputStateHolder as ChargeInputStateHolder;
    }

    /// <summary>
    /// Overridden so the base class creates a holder that carries the four charge frame fields.
    /// </summary>
    protected override CharacterInputStateHolder InitializeInputStateHolder()
    {
        return new ChargeInputStateHolder();
    }

    public override void OnPressedInputEvent(EHBaseController.EButtonInput DeltaButtonInput)
    {
        base.OnPressedInputEvent(DeltaButtonInput);

        // We use this to check if we should even bother with running the logic
        if ((DeltaButtonInput & EHBaseController.EButtonInput.DirectionButtons) == 0)
        {
            // Non-direction buttons cannot start or finish a charge, so they leave the frame
            // records untouched.
            return;
        }

        // A hold frame is only restarted when the last release is at or after it; while the
        // direction stays held the first frame is kept. For example, downward held at 100 and
        // another downward value pressed at 130 with no release between keeps 100.
        int currentFrame = EHGameInstance.Instance.GameState.r_CurrentFrame;
        // The code treats values below 3 as downward, 6 and above as upward, remainder 0 as back
        // and remainder 2 as forward, so one press can update both axes (value 0 meets both the
        // first and third test).
        byte inputValue = (byte)ButtonInputToDirectionalInput(DeltaButtonInput);
        
        // Check for downwards charge buffer
        if (inputValue < 3)
        {
            // It we release the button AFTER we've already pressed the charge buffer again, override it
            r_VerticalChargeLastHoldFrame = (r_VerticalChargeLastReleaseFrame < r_VerticalChargeLastHoldFrame) ? r_VerticalChargeLastHoldFrame : currentFrame;
        }

        // Check for vertical charge consumption (Active when moving up)
        else if (inputValue >= 6)
        {
            // We execute a charge attack if we hold the charge buffer(down) prior to pressing the actual charge input(up)
            if (ValidateChargeInput(r_VerticalChargeLastHoldFrame, r_VerticalChargeLastReleaseFrame, currentFrame))
            {
                // Fires only when the earlier downward hold and release pass ValidateChargeInput;
                // upward presses never write the vertical hold frame.
                CachedAnimator.SetTrigger(Anim_ChargeVertical, BufferedInputFrames);
            }
        }

        // Check for Horizontal Charge Buffer (Active when moving towards either vertical direction) (0 and 6 are divisible by 3)
        if (inputValue % 3 == 0)
        {
            // It we release the button AFTER we've already pressed the charge buffer again, override it
            r_HorizontalChargeLastHoldFrame = (r_HorizontalChargeLastReleaseFrame < r_HorizontalChargeLastHoldFrame) ? r_HorizontalChargeLastHoldFrame : currentFrame;
        }

        // Check for horizontal charge execution
        else if (inputValue % 3 == 2)
        {
            // We execute a charge attack if we hold the charge buffer(back) prior to pressing the actual charge input(forward)
            if (ValidateChargeInput(r_HorizontalChargeLastHoldFrame, r_HorizontalChargeLastReleaseFrame, currentFrame))
            {
                // Forward presses consume the back charge the same way; a value with remainder 1
                // touches neither horizontal record.
                CachedAnimator.SetTrigger(Anim_ChargeHorizontal, BufferedInputFrames);
            }
        }
    }

    public override void OnReleaseInputEvent(EHBaseController.EButtonInput DeltaButtonInput)
    {
        base.OnReleaseInputEvent(DeltaButtonInput);

        // We use this to check if we should even bother with running the logic
        if ((DeltaButtonInput & EHBaseController.EButtonInput.DirectionButtons) == 0)
        {
            return;
        }

        int currentFrame = EHGameInstance.Instance.GameState.r_CurrentFrame;
        // A release frame is only written on the first release after a hold. If it is already
        // later than the hold frame it stays, so the measured release is the one nearest the hold.
        // For example, hold 100, release 170, then another release at 175 with no new hold keeps
        // 170.
        EDirectionalInput inputValue = ButtonInputToDirectionalInput(DeltaButtonInput);

        // Check for downwards charge buffer
        if ((byte)inputValue <= 2)
        {
            // Releases only record frames and never fire an attack; upward and forward releases
            // have no branch because those directions never start a charge.
            r_VerticalChargeLastReleaseFrame = (r_VerticalChargeLastHoldFrame < r_VerticalChargeLastReleaseFrame) ? r_VerticalChargeLastReleaseFrame : currentFrame;
        }

        // Check for Horizontal Charge Buffer (Active when moving towards either vertical direction) (0 and 6 are divisible by 3)
        if ((byte)inputValue % 3 == 0)
        {
            // It we release the button AFTER we've already pressed the charge buffer again, override it
            r_HorizontalChargeLastReleaseFrame = (r_HorizontalChargeLastHoldFrame < r_HorizontalChargeLastReleaseFrame) ? r_HorizontalChargeLastReleaseFrame : currentFrame;
        }
    }

    protected override void GenerateDirectionalInputTree()
    {
        base.GenerateDirectionalInputTree();

        // All three sequences raise the same HalfCircleEvent: the full half circle, one skipping
        // DownBack, and one skipping DownForward.
        DirectionalInputTree.AddDirectionalCommand(HalfCircleEvent, Input_HalfCF);
        DirectionalInputTree.AddDirectionalCommand(HalfCircleEvent, Input_HalfCFAlt);
        DirectionalInputTree.AddDirectionalCommand(HalfCircleEvent, Input_HalfCFAlt2);
    }

    /// <summary>
    /// The base class handles the event first; only ids it rejects reach the half-circle check, and
    /// any other id returns false.
    /// </summary>
    protected override bool PerformDirectionalInputEvent(byte DirectionalInputEvent)
    {
        // Return true if the base already handled the event
        if (base.PerformDirectionalInputEvent(DirectionalInputEvent))
        {
            return true;
        }

        if (DirectionalInputEvent == HalfCircleEvent)
        {
            CachedAnimator.SetTrigger(Anim_HCF, BufferedInputFrames);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Accepts a charge held at least RequiredChargeFrames frames and released no more than
    /// ChargeInputBuffer frames ago. With the defaults, hold 100, release 170 and press 175 gives
    /// 70 ≥ 60 and 5 ≤ 8, so true; pressing at 180 gives 10 &gt; 8, so false. While still held,
    /// release minus hold is negative and the check fails.
    /// </summary>
    private bool ValidateChargeInput(int LastHeldFrame, int LastReleasedFrame, int CurrentFrame)
    {
        // We want to hold the charge(down) for at least this number of frames
        if (LastReleasedFrame - LastHeldFrame < RequiredChargeFrames)
        {
            return false;
        }
        // We can wait as many frames as we want as long as we press the charge button immediately
        else if (CurrentFrame - LastReleasedFrame > ChargeInputBuffer)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// With every frame at 0 the held time is 0, so no charge validates until a fresh hold and
    /// release are recorded.
    /// </summary>
    public override void ResetCharacterInput()
    {
        r_HorizontalChargeLastHoldFrame = 0;
        r_HorizontalChargeLastReleaseFrame = 0;
        r_VerticalChargeLastHoldFrame = 0;
        r_VerticalChargeLastReleaseFrame = 0;
    }

    public override void LoadStateHolder(EHStateHolder ReloadState)
    {
        base.LoadStateHolder(ReloadState);
        // The r_ properties read through this field, so it must point at the reloaded holder or
        // writes would go to the old one.
        chargeStateHolder = ReloadState as ChargeInputStateHolder;
    }
}

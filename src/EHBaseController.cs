/*
 * Stores one byte of button flags per game frame in a ring buffer and turns frame-to-frame changes
 * into press and release events. Reads go through the current game frame. The "True" accessors
 * shift by the shared InputButtonDelay, so input written through them takes effect that many
 * frames later. Further helpers rewrite or verify stored frames from byte arrays and derive axes
 * and recent-press checks from the buffer.
 */
using System;
using UnityEngine;

public class EHBaseController : MonoBehaviour, ITickable
{
    /// <summary>
    /// Each button is one bit of a byte, so combinations are bitwise ORs; the last four members are
    /// masks, not single buttons.
    /// </summary>
    [Flags]
    public enum EButtonInput : byte
    {
        None            = 0 << 0,
        Up		        = 1 << 0,
        Down		    = 1 << 1,
        Left		    = 1 << 2,
        Right		    = 1 << 3,
        Light		    = 1 << 4,
        Medium		    = 1 << 5,
        Heavy		    = 1 << 6,
        Special         = 1 << 7,

        DirectionButtons    = Up | Down | Left | Right,
        FaceButtons         = Light | Medium | Heavy | Special,
        All                 = FaceButtons | DirectionButtons,
        Block               = Medium | Heavy,
    }
    
    public EHPlayableCharacter PossessedCharacter { get; set; }
    public EHPlayerState PlayerState { get; set; }

    public UnityEngine.Events.UnityAction<EButtonInput> OnButtonPressedEvent;
    public UnityEngine.Events.UnityAction<EButtonInput> OnButtonReleasedEvent;

    /// <summary>
    /// Frames index the buffer through EHMath.Mod, so frame 10000 reuses frame 0's slot.
    /// </summary>
    protected const int InputHistorySize = 10000;
    /// <summary>
    /// Static, so one delay applies to every controller at once.
    /// </summary>
    public static int InputButtonDelay = EHBaseController.DefaultInputButtonDelay;
    public const int OnlineInputButtonDelay   = 5;
    public const int DefaultInputButtonDelay  = 3;

    protected EButtonInput[] InputHistory = new EButtonInput[InputHistorySize];

    protected int CurrentFrame
    {
        get
        {
                return EHGameInstance.Instance.GameState.r_CurrentFrame;
        }
    }

    public EButtonInput CurrentInput
    {
        get
        {
            return InputHistory[EHMath.Mod(CurrentFrame, InputHistorySize)];
        }
    }

    public EButtonInput PreviousInput
    {
        get
        {
            
            return InputHistory[EHMath.Mod(CurrentFrame - 1, InputHistorySize)];
        }
    }

    public byte PlayerNum { get; set; }

    protected virtual void Awake()
    {
    }

    public virtual void Tick()
    {
        UpdateControllerState();
    }

    MonoBehaviour ITickable.BaseBehaviour { get => this; }

    public virtual void TickInput()
    {
        AssignTrueButtonInputAtFrame(CurrentFrame, GetCurrentInputState());
    }

    

    public virtual void OnCharacterWasPossessed()
    {
        
    }

    protected void UpdateControllerState()
    {
        // XOR finds the changed bits. Example: previous Left|Light and current Left|Medium give
        // Light|Medium. ANDed with the current input that leaves Medium pressed; ANDed with its
        // complement it leaves Light released.
        EButtonInput DifferentInputs = CurrentInput ^ PreviousInput;

        if (DifferentInputs != 0)
        {
            EButtonInput FrameButtonPressed = DifferentInputs & CurrentInput;
            if (FrameButtonPressed != 0)
            {
                OnButtonPressedEvent?.Invoke(FrameButtonPressed);
            }

            EButtonInput FrameButtonReleased = DifferentInputs & ~CurrentInput;
            if (FrameButtonReleased != 0)
            {
                OnButtonReleasedEvent?.Invoke(FrameButtonReleased);
            }
        }
    }

    public EButtonInput GetButtonInputAtFrame(int GameFrame)
    {
        return InputHistory[EHMath.Mod(GameFrame, InputHistorySize)];
    }

    public void AssignButtonInputAtFrame(int GameFrame, EButtonInput ButtonInput)
    {
        InputHistory[EHMath.Mod(GameFrame, InputHistory.Length)] = ButtonInput;
    }

    protected virtual EButtonInput GetCurrentInputState()
    {
        return GetTrueButtonInputAtFrame(CurrentFrame);
    }

    public EButtonInput GetTrueButtonInputAtFrame(int GameFrame)
    {
        return InputHistory[EHMath.Mod(GameFrame + InputButtonDelay, InputHistory.Length)];
    }

    public void AssignTrueButtonInputAtFrame(int GameFrame, EButtonInput ButtonInput)
    {
        InputHistory[EHMath.Mod(GameFrame + InputButtonDelay, InputHistory.Length)] = ButtonInput;
    }

    public bool GetButtonHeld(EButtonInput ButtonInput)
    {
        return (CurrentInput & ButtonInput) != 0;
    }

    public int GetHorizontalAxis()
    {
        // Left and Right held together cancel to 0.
        return (GetButtonHeld(EButtonInput.Left) ? -1 : 0) + (GetButtonHeld(EButtonInput.Right) ? 1 : 0);
    }

    public int GetVerticalAxis()
    {
        // Up wins when Up and Down are both held.
        return GetButtonHeld(EButtonInput.Up) ? 1 : GetButtonHeld(EButtonInput.Down) ? -1 : 0;
    }

    public void RewriteInputHistory(UInt16 EndFrame, byte[] Inputs)
    {
        for(int i = 0; i < Inputs.Length; i++)
        {
            // Inputs[0] belongs to EndFrame, and later entries step backward one frame each.
            InputHistory[EHMath.Mod(EndFrame - i, InputHistory.Length)] = (EButtonInput)Inputs[i];
        }
    }

    public void ResetController()
    {
        // Replaces the buffer with one whose slots are all None.
        InputHistory = new EButtonInput[InputHistorySize];
    }

    public EHBaseController GetOpponentController()
    {
        return EHGameInstance.Instance.GameState.GetOpponentController(this);
    }

    public bool WasInputPressedWithinFrames(EButtonInput ButtonInput, int FramesAhead)
    {
        // Returns false if the button was held on the previous frame. Otherwise it returns true if
        // the button appears on the current frame or on frames 2 to FramesAhead-1 back. With
        // FramesAhead of 0 the result is false.
        if ((GetButtonInputAtFrame(CurrentFrame - 1) & ButtonInput) != 0) { return false; }

        for (int i = 0; i < FramesAhead; i++)
        {
            if ((GetButtonInputAtFrame(CurrentFrame - i) & ButtonInput) != 0) { return true; }
        }

        return false;
    }

    public void DebugPrintInputs()
    {
        string DebugString = "";
        // Starts no earlier than frame 0 and stops before the current frame.
        for (int i = Math.Max(0, CurrentFrame - InputHistorySize); i < CurrentFrame; i++)
        {
            DebugString += String.Format("Frame {0} Input {1}\n", i, (int)GetButtonInputAtFrame(i));
        }

        Debug.Log(DebugString);
    }

    public bool VerifyControllerInput(int StartFrame, byte[] Inputs, out int ConflictFrame)
    {
        ConflictFrame = -1;
        for(int i = 0; i < Inputs.Length; i++)
        {
            // Compares against the delayed slots. ConflictFrame is the first mismatching frame, or
            // -1 when all match, which includes an empty array.
            if (Inputs[i] != (byte)GetTrueButtonInputAtFrame(StartFrame + i))
            {
                ConflictFrame = StartFrame + i;
                return false;
            }
        }

        return true;
    }
}

/*
 * Turns controller press and release events into animator triggers, bools and direction integers
 * for one character, and detects motion commands and button pairs that start dashes, grabs and
 * bursts. Start subscribes OnPressedInputEvent and OnReleaseInputEvent to the character's
 * controller. Each event first refreshes the directional state and then the face-button state.
 * Directional detection walks the last 20 frames of controller history newest first and collapses
 * repeats into a list of directions. That list is looked up in an InputTree built once in Awake
 * from the command arrays. Event callbacks are copied into and out of a CharacterInputStateHolder
 * so they survive save and reload.
 */
using System.Collections.Generic;
using VeldeTra.ProjectHolo;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(EHPlayableCharacter)), RequireComponent(typeof(EHStateMachine))]
public class EHCharacterInputComponent : EHCharacterComponent, ISerializable
{
	/// <summary>
	/// Snapshot handed out by SaveStateHolder and read back by LoadStateHolder; subclasses may
	/// return a derived holder from InitializeInputStateHolder.
	/// </summary>
	protected class CharacterInputStateHolder : EHStateHolder
	{
		public UnityAction<EHBaseController.EButtonInput, bool> OnButtonInputPressed;
	}
	
	#region Static Variables

	private const EHBaseController.EButtonInput ValidateDirectionalInput = EHBaseController.EButtonInput.DirectionButtons;
	
	//FrameData
	public const int BufferedInputFrames = 12;
	private const int GrabBufferInputFrames = 3;
	/// <summary>
	/// Number of past frames CheckDirectionalInputs scans, so a whole motion command must fit
	/// inside this window.
	/// </summary>
	private const int DirectionalInputBuffer = 20;
	
	//InputEvents
	private const byte DoubleForwardEvent = 1;
	/// <summary>
	/// Like DoubleForwardEvent above, these ids are stored in the InputTree, where 0 means no
	/// match, so every id must be nonzero.
	/// </summary>
	private const byte DoubleBackEvent = 2;
	private const byte DoubleDownEvent = 3;
	private const byte QuarterCircleForwardEvent = 4;
	private const byte QuarterCircleBackEvent = 5;
	private const byte DoubleQuarterCircleForwardEvent = 6;
	
	private const EHBaseController.EButtonInput DirectionalInputCheck = EHBaseController.EButtonInput.DirectionButtons;
	
	public const EHBaseController.EButtonInput AttackInputCheck = EHBaseController.EButtonInput.FaceButtons;

	#region Debugging

	/// <summary>
	/// Raised from UpdateButtonInputsForAnimator once per face button in a change, with true for a
	/// press and false for a release; kept across reloads through the state holder.
	/// </summary>
	public UnityAction<EHBaseController.EButtonInput, bool> OnButtonInputPressed;
	#endregion
	#endregion
	#region Variables

	//Window in which two face buttons count as pressed together, eg. grab or dash
	private const int ComboButtonBuffer = 2;
	
	//References
	private EHBaseController CachedController;
	protected EHStateMachine CachedAnimator;

	//Inputs
	protected InputTree DirectionalInputTree;

	protected CharacterInputStateHolder characterInputStateHolder;
	#endregion
	#region Directional Input Configurations
	
	/// <summary>
	/// Command arrays list directions oldest first, in the order they are entered;
	/// AddDirectionalCommand stores them reversed so matching can start from the newest input.
	/// </summary>
	private readonly EDirectionalInput[] Input_DoubleF =
	{
		EDirectionalInput.Neutral, EDirectionalInput.Forward, EDirectionalInput.Neutral, EDirectionalInput.Forward
	};
	
	private readonly EDirectionalInput[] Input_DoubleFAlt =
	{
		EDirectionalInput.Neutral, EDirectionalInput.UpForward, EDirectionalInput.Neutral, EDirectionalInput.Forward
	};
	
	/// <summary>
	/// Accepts the stick passing through UpForward and then Forward before the neutral gap, which
	/// the plain variants would reject.
	/// </summary>
	private readonly EDirectionalInput[] Input_DoubleFAlt2 =
	{
		EDirectionalInput.Neutral, EDirectionalInput.UpForward, EDirectionalInput.Forward, EDirectionalInput.Neutral, EDirectionalInput.Forward
	};
	
	private readonly EDirectionalInput[] Input_DoubleB =
	{
		EDirectionalInput.Neutral, EDirectionalInput.Back, EDirectionalInput.Neutral, EDirectionalInput.Back
	};
	
	private readonly EDirectionalInput[] Input_DoubleBAlt =
	{
		EDirectionalInput.Neutral, EDirectionalInput.UpBack, EDirectionalInput.Neutral, EDirectionalInput.Back
	};
	
	private readonly EDirectionalInput[] Input_DoubleBAlt2 =
	{
		EDirectionalInput.Neutral, EDirectionalInput.UpBack, EDirectionalInput.Back, EDirectionalInput.Neutral, EDirectionalInput.Back
	};
	
	private readonly EDirectionalInput[] Input_DoubleD =
	{
		EDirectionalInput.Neutral, EDirectionalInput.Down, EDirectionalInput.Neutral, EDirectionalInput.Down
	};
	
	private readonly EDirectionalInput[] Input_QCF =
	{
		EDirectionalInput.Down, EDirectionalInput.DownForward, EDirectionalInput.Forward
	};
	
	/// <summary>
	/// Lets the diagonal be skipped: the buffer records only changes, so moving straight from Down
	/// to Forward yields just these two entries.
	/// </summary>
	private readonly EDirectionalInput[] Input_QCFAlt =
	{
		EDirectionalInput.Down, EDirectionalInput.Forward
	};
	
	private readonly EDirectionalInput[] Input_QCB =
	{
		EDirectionalInput.Down, EDirectionalInput.DownBack, EDirectionalInput.Back
	};
	
	private readonly EDirectionalInput[] Input_QCBAlt =
	{
		EDirectionalInput.Down, EDirectionalInput.Back
	};
	
	/// <summary>
	/// Read newest first, its first three steps are the same path as Input_QCF, so
	/// ValidateDirectionalInput first finds the QCF id and then replaces it with this one at the
	/// seventh step.
	/// </summary>
	private readonly EDirectionalInput[] Input_DoubleQCF =
	{
		EDirectionalInput.Down, EDirectionalInput.DownForward, EDirectionalInput.Forward,
		EDirectionalInput.Neutral,
		EDirectionalInput.Down, EDirectionalInput.DownForward, EDirectionalInput.Forward
	};
	
	private readonly EDirectionalInput[] Input_DoubleQCFAlt =
	{
		EDirectionalInput.Down, EDirectionalInput.DownForward, EDirectionalInput.Forward,
		EDirectionalInput.Down, EDirectionalInput.DownForward, EDirectionalInput.Forward
	};
	
	private readonly EDirectionalInput[] Input_DoubleQCFAlt2 =
	{
		EDirectionalInput.Down, EDirectionalInput.DownForward, EDirectionalInput.Forward,
		EDirectionalInput.DownForward, EDirectionalInput.Down, EDirectionalInput.DownForward, EDirectionalInput.Forward
	};
	#endregion
	#region Animator References

	//Defined references that are quickest for Unity animator to reference
	private static readonly int Anim_LightAttackPress = Animator.StringToHash("LightPress");
	private static readonly int Anim_LightAttack = Animator.StringToHash("Light");
	private static readonly int Anim_LightAttackRelease = Animator.StringToHash("LightRelease");
	private static readonly int Anim_MediumAttackPress = Animator.StringToHash("MediumPress");
	private static readonly int Anim_MediumAttack = Animator.StringToHash("Medium");
	private static readonly int Anim_MediumAttackRelease = Animator.StringToHash("MediumRelease");
	private static readonly int Anim_HeavyAttackPress = Animator.StringToHash("HeavyPress");
	private static readonly int Anim_HeavyAttack = Animator.StringToHash("Heavy");
	private static readonly int Anim_HeavyAttackRelease = Animator.StringToHash("HeavyRelease");
	private static readonly int Anim_SpecialAttackPress = Animator.StringToHash("SpecialPress");
	private static readonly int Anim_SpecialAttack = Animator.StringToHash("Special");
	private static readonly int Anim_SpecialAttackRelease = Animator.StringToHash("SpecialRelease");
	
	private static readonly int Anim_GrabInputPress = Animator.StringToHash("Grab");
	private static readonly int Anim_AnyAttack = Animator.StringToHash("AnyAttack");

	private static readonly int Anim_QCF = Animator.StringToHash("QCF");
	private static readonly int Anim_QCB = Animator.StringToHash("QCB");

	private static readonly int Anim_DoubleQCF = Animator.StringToHash("DoubleQCF");
	private static readonly int Anim_DoubleD = Animator.StringToHash("DoubleD");
	private static readonly int Anim_Burst = Animator.StringToHash("Burst");
	
	/// <summary>
	/// Set from the current direction's position in the 3x3 EDirectionalInput grid, each in -1..1.
	/// </summary>
	private static readonly int Anim_VerticalInput = Animator.StringToHash("VInput");
	private static readonly int Anim_HorizontalInput = Animator.StringToHash("HInput");
	#endregion
	#region Unity Functions

	/// <summary>
	/// The tree is built here, before Start, so it exists before any controller event can arrive;
	/// the holder comes from the virtual factory so subclasses can change its type.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		GenerateDirectionalInputTree();

		characterInputStateHolder = InitializeInputStateHolder();
	}

	protected virtual CharacterInputStateHolder InitializeInputStateHolder()
	{
		return new CharacterInputStateHolder();
	}

	/// <summary>
	/// The input handlers read CachedController and CachedAnimator without null checks, so they
	/// rely on this having run; GetInputDirection is the only member that checks.
	/// </summary>
	public void Start()
	{
		CachedController = AssociatedCharacter.CharacterController;
		CachedController.OnButtonPressedEvent += OnPressedInputEvent;
		CachedController.OnButtonReleasedEvent += OnReleaseInputEvent;

		CachedAnimator = AssociatedCharacter.ActorStateMachine;
	}
	#endregion
	#region Input Functions
	
	/// <summary>
	/// Directional triggers such as QCF are set before the attack triggers from the same change.
	/// AnyAttack is buffered only when the change includes one of the four face buttons.
	/// </summary>
	public virtual void OnPressedInputEvent(EHBaseController.EButtonInput DeltaButtonInput)
	{
		UpdateDirectionalInput(DeltaButtonInput);

		if (UpdateButtonInputsForAnimator(DeltaButtonInput, true))
		{
			//Buffer the button input pressed for next animation
			AssociatedActor.ActorStateMachine.SetTrigger(Anim_AnyAttack, BufferedInputFrames);
		}
		
		CheckForBurstInput(DeltaButtonInput);
	}

	public virtual void ResetCharacterInput()
	{
	}

	public virtual void OnReleaseInputEvent(EHBaseController.EButtonInput DeltaButtonInput)
	{
		UpdateDirectionalInput(DeltaButtonInput);
		UpdateButtonInputsForAnimator(DeltaButtonInput, false);
	}

	#region Directional Inputs
	
	private void UpdateDirectionalInput(EHBaseController.EButtonInput DeltaButtonInput)
	{
		// Changes that touch no direction bit leave the directional state and command detection
		// alone.
		if((DeltaButtonInput & EHBaseController.EButtonInput.DirectionButtons) == 0)
			return;
		
		int CurrentFrame = EHGameInstance.Instance.GameState.r_CurrentFrame;
		// Reads the controller's recorded input for the current frame rather than the delta, so
		// the full held direction is used, not just the bit that changed.
		EHBaseController.EButtonInput LastButtonInput = CachedController.GetButtonInputAtFrame(CurrentFrame) &
		                                                EHBaseController.EButtonInput.DirectionButtons;
		
		EDirectionalInput LastDirectionalInput = ButtonInputToDirectionalInput(LastButtonInput);

		// Enum values form a 3x3 grid: value / 3 is the row (down, neutral, up) and value % 3 the
		// column (back, neutral, forward). UpForward = 8 gives VInput 8/3-1 = 1 and HInput 8%3-1 =
		// 1; DownBack = 0 gives -1 and -1.
		int DirectionGridIndex = (byte) LastDirectionalInput;
		CachedAnimator.SetInteger(Anim_VerticalInput, DirectionGridIndex / 3 - 1);
		CachedAnimator.SetInteger(Anim_HorizontalInput, DirectionGridIndex % 3 - 1);
		
		//Figure out if the directional input pressed
		CheckDirectionalInputs(LastButtonInput, LastDirectionalInput);
	}

	private void CheckDirectionalInputs(EHBaseController.EButtonInput LastButtonInput, EDirectionalInput LastDirectionalInput)
	{
		int CurrentFrame = EHGameInstance.Instance.GameState.r_CurrentFrame;
		
		// Clamped at frame 0, so early in a match fewer frames are scanned.
		int SmallestFrame = Mathf.Max(CurrentFrame - DirectionalInputBuffer, 0);
		
		// The buffer is newest first and starts with the current direction. A frame is added only
		// when its direction bits differ from the last recorded frame, so holding a direction
		// counts once. The first pass at CurrentFrame always matches and adds nothing.
		List<EDirectionalInput> DirectionalBuffer = new List<EDirectionalInput>{LastDirectionalInput};
		for (int i = CurrentFrame; i > SmallestFrame; --i)
		{
			EHBaseController.EButtonInput DirectionButtonInput =
				CachedController.GetButtonInputAtFrame(i) & EHBaseController.EButtonInput.DirectionButtons;
			
			if (DirectionButtonInput != LastButtonInput)
			{
				DirectionalBuffer.Add(ButtonInputToDirectionalInput(DirectionButtonInput));
				LastButtonInput = DirectionButtonInput;
			}
		}
		
		// Returns the id of the longest registered command that ends at the newest input, or 0.
		byte DirectionalInputEvent = DirectionalInputTree.ValidateDirectionalInput(DirectionalBuffer);
		
		if(DirectionalInputEvent != 0)
			PerformDirectionalInputEvent(DirectionalInputEvent);
	}

	/// <summary>
	/// Returns true when the id was handled, so an override can call the base first and handle its
	/// own ids only on false. The dash flag is true for the back command and false for forward.
	/// </summary>
	protected virtual bool PerformDirectionalInputEvent(byte DirectionalInputEvent)
	{
		if(DirectionalInputEvent == DoubleForwardEvent)
		{
			AssociatedCharacter.MovementComponent.AttemptDash(false, EHCharacterInputComponent.BufferedInputFrames);
			return true;
		}

		if(DirectionalInputEvent == DoubleBackEvent)
		{
			AssociatedCharacter.MovementComponent.AttemptDash(true, EHCharacterInputComponent.BufferedInputFrames);
			return true;
		}

		if(DirectionalInputEvent == DoubleDownEvent)
		{
			CachedAnimator.SetTrigger(Anim_DoubleD, BufferedInputFrames);
			return true;
		}

		if(DirectionalInputEvent == QuarterCircleBackEvent)
		{
			CachedAnimator.SetTrigger(Anim_QCB, BufferedInputFrames);
			return true;
		}

		if(DirectionalInputEvent == QuarterCircleForwardEvent)
		{
			CachedAnimator.SetTrigger(Anim_QCF, BufferedInputFrames);
			return true;
		}

		if(DirectionalInputEvent == DoubleQuarterCircleForwardEvent)
		{
			CachedAnimator.SetTrigger(Anim_DoubleQCF, BufferedInputFrames);
			return true;
		}

		return false;
	}

	protected EDirectionalInput ButtonInputToDirectionalInput(EHBaseController.EButtonInput ButtonInput)
	{
		// Bit 1 adds 3 and bit 2 subtracts 3, moving one grid row. Bits 8 and 4 add and subtract
		// one column, multiplied by the sign of the x scale so the column flips with facing. The
		// result stays within 0..8. With bits 1 and 8 and a positive scale it is 4+3+1 = 8
		// (UpForward); with a negative scale it is 4+3-1 = 6 (UpBack). Opposing bits cancel.
		int UpCalc = (1 & (byte) ButtonInput) != 0 ? 3 : 0;
		int DownCalc = (2 & (byte) ButtonInput) != 0 ? 3 : 0;
		int RightCalc = ((8 & (byte) ButtonInput) == 0 ? 0 : 1);
		int LeftCalc = (4 & (byte) ButtonInput) == 0 ? 0 : 1;
		EDirectionalInput DirectionBias = (EDirectionalInput) (byte)(4 + UpCalc - DownCalc +
		                                                            RightCalc * (int) Mathf.Sign(transform.localScale.x) -
		                                                            LeftCalc * (int) Mathf.Sign(transform.localScale.x));
		return DirectionBias;
	}

	#endregion

	public bool IsButtonHeld(EHBaseController.EButtonInput Input)
	{
		return CachedController.GetButtonHeld(Input);
	}
	
	/// <summary>
	/// Each face-button bit in the change yields a press or release trigger, buffered for
	/// BufferedInputFrames, and sets that button's bool to the pressed state. Several buttons can
	/// arrive in one change, so both lists are filled first and then applied: all triggers, then
	/// all bools. Returns true if any face button was present, which gates AnyAttack.
	/// </summary>
	private bool UpdateButtonInputsForAnimator(EHBaseController.EButtonInput ButtonInput, bool PressedEvent)
	{
		List<int> AnimEventsToExecute = new(8);
		List<int> AnimBooleanEvents = new(8);

		if((ButtonInput & EHBaseController.EButtonInput.Light) != 0)
		{
			AnimEventsToExecute.Add(PressedEvent ? Anim_LightAttackPress : Anim_LightAttackRelease);
			AnimBooleanEvents.Add(Anim_LightAttack);
			
			OnButtonInputPressed?.Invoke(EHBaseController.EButtonInput.Light, PressedEvent);
			if (PressedEvent)
				OnLightButtonPressed();
		}

		if((ButtonInput & EHBaseController.EButtonInput.Medium) != 0)
		{
			AnimEventsToExecute.Add(PressedEvent ? Anim_MediumAttackPress : Anim_MediumAttackRelease);
			AnimBooleanEvents.Add(Anim_MediumAttack);
			
			OnButtonInputPressed?.Invoke(EHBaseController.EButtonInput.Medium, PressedEvent);
			if (PressedEvent)
				OnMediumButtonPressed();
		}

		if((ButtonInput & EHBaseController.EButtonInput.Heavy) != 0)
		{
			AnimEventsToExecute.Add(PressedEvent ? Anim_HeavyAttackPress : Anim_HeavyAttackRelease);
			AnimBooleanEvents.Add(Anim_HeavyAttack);
			
			OnButtonInputPressed?.Invoke(EHBaseController.EButtonInput.Heavy, PressedEvent);
			if (PressedEvent)
				OnHeavyButtonPressed();
		}

		if((ButtonInput & EHBaseController.EButtonInput.Special) != 0)
		{
			AnimEventsToExecute.Add(PressedEvent ? Anim_SpecialAttackPress : Anim_SpecialAttackRelease);
			AnimBooleanEvents.Add(Anim_SpecialAttack);
			
			OnButtonInputPressed?.Invoke(EHBaseController.EButtonInput.Special, PressedEvent);
			if (PressedEvent)
				OnSpecialButtonPressed();
		}

		foreach (int AnimEvent in AnimEventsToExecute)
		{
			AssociatedCharacter.ActorStateMachine.SetTrigger(AnimEvent, BufferedInputFrames);
		}
		
		foreach (int BooleanEvent in AnimBooleanEvents)
		{
			AssociatedActor.ActorStateMachine.SetBool(BooleanEvent, PressedEvent);
		}

		return AnimBooleanEvents.Count > 0;
	}

	protected virtual void OnSpecialButtonPressed()
	{
		// A grab fires on whichever of Light and Special comes second within ComboButtonBuffer
		// frames. When Special is second, the trigger is kept for only 3 frames; when Light is
		// second, it is kept for BufferedInputFrames.
		if (CachedController.WasInputPressedWithinFrames(EHBaseController.EButtonInput.Light, ComboButtonBuffer))
		{
			AssociatedActor.ActorStateMachine.SetTrigger(Anim_GrabInputPress, GrabBufferInputFrames);
		}
	}

	protected virtual void OnLightButtonPressed()
	{
		if (CachedController.WasInputPressedWithinFrames(EHBaseController.EButtonInput.Special, ComboButtonBuffer))
		{
			AssociatedActor.ActorStateMachine.SetTrigger(Anim_GrabInputPress, BufferedInputFrames);
		}
	}

	protected virtual void OnMediumButtonPressed()
	{
		if (CachedController.WasInputPressedWithinFrames(EHBaseController.EButtonInput.Heavy, ComboButtonBuffer))
		{
			// The axis is made relative to facing, so when facing left a positive axis becomes
			// negative. A negative result requests the same dash as the double-back command. Any
			// other value, including no horizontal input, requests the forward dash. Facing left
			// with axis +1 gives -1, a back dash.
			int HorizontalInput = CachedController.GetHorizontalAxis();
			bool IsFacingLeft = AssociatedCharacter.MovementComponent.r_IsFacingLeft;
			
			HorizontalInput *= IsFacingLeft ? -1 : 1;
			
			AssociatedCharacter.MovementComponent.AttemptDash(HorizontalInput < 0, BufferedInputFrames);
		}
	}
	
	protected virtual void OnHeavyButtonPressed()
	{
		// Mirror of OnMediumButtonPressed, so Medium and Heavy together dash in either order.
		if (CachedController.WasInputPressedWithinFrames(EHBaseController.EButtonInput.Medium, ComboButtonBuffer))
		{
			int HorizontalInput = CachedController.GetHorizontalAxis();
			bool IsFacingLeft = AssociatedCharacter.MovementComponent.r_IsFacingLeft;
			
			HorizontalInput *= IsFacingLeft ? -1 : 1;
			
			AssociatedCharacter.MovementComponent.AttemptDash(HorizontalInput < 0, BufferedInputFrames);
		}
	}

	protected virtual void OnSpecialButtonReleased()
	{
	} 
	#endregion
	#region Helper Functions

	/// <summary>
	/// Ids must be nonzero and handled in PerformDirectionalInputEvent; adding a sequence whose
	/// reversed path ends at an existing node replaces that node's id.
	/// </summary>
	protected virtual void GenerateDirectionalInputTree()
	{
		DirectionalInputTree = new InputTree();
		
		//QCF Input
		DirectionalInputTree.AddDirectionalCommand(QuarterCircleForwardEvent, Input_QCF);
		DirectionalInputTree.AddDirectionalCommand(QuarterCircleForwardEvent, Input_QCFAlt);
		DirectionalInputTree.AddDirectionalCommand(QuarterCircleBackEvent, Input_QCB);
		DirectionalInputTree.AddDirectionalCommand(QuarterCircleBackEvent, Input_QCBAlt);
		
		//Double Forward
		DirectionalInputTree.AddDirectionalCommand(DoubleForwardEvent, Input_DoubleF);
		DirectionalInputTree.AddDirectionalCommand(DoubleForwardEvent, Input_DoubleFAlt);
		DirectionalInputTree.AddDirectionalCommand(DoubleForwardEvent, Input_DoubleFAlt2);
		
		//Double Back
		DirectionalInputTree.AddDirectionalCommand(DoubleBackEvent, Input_DoubleB);
		DirectionalInputTree.AddDirectionalCommand(DoubleBackEvent, Input_DoubleBAlt);
		DirectionalInputTree.AddDirectionalCommand(DoubleBackEvent, Input_DoubleBAlt2);
		
		//Double Down
		DirectionalInputTree.AddDirectionalCommand(DoubleDownEvent, Input_DoubleD);
		
		//Double QCF
		DirectionalInputTree.AddDirectionalCommand(DoubleQuarterCircleForwardEvent, Input_DoubleQCF);
		DirectionalInputTree.AddDirectionalCommand(DoubleQuarterCircleForwardEvent, Input_DoubleQCFAlt);
		DirectionalInputTree.AddDirectionalCommand(DoubleQuarterCircleForwardEvent, Input_DoubleQCFAlt2);
	}

	private void CheckForBurstInput(EHBaseController.EButtonInput DeltaInput)
	{
		// Only face-button changes can start a burst. The check needs every bit of
		// AttackInputCheck held on the current frame, so a burst fires when the last of them goes
		// down, if CanCharacterBurst allows it.
		if((DeltaInput & AttackInputCheck) == 0)
			return;

		if ((GetCurrentInput() & AttackInputCheck) == AttackInputCheck && AssociatedCharacter.CanCharacterBurst())
		{
			AssociatedActor.ActorStateMachine.SetTrigger(Anim_Burst, BufferedInputFrames);
		}
	}
	
	public FVector2Int GetInputDirection()
	{
		// Before Start has cached the controller, this returns zero instead of throwing.
		if (CachedController == null)
		{
			return FVector2Int.Zero;
		}
		
		return new FVector2Int(CachedController.GetHorizontalAxis(), CachedController.GetVerticalAxis());
	}
	
	private EHBaseController.EButtonInput GetCurrentInput()
	{
		EHGameState GameState = EHGameInstance.Instance.GameState;
		return CachedController.GetButtonInputAtFrame(GameState.r_CurrentFrame);
	}

	public EHStateHolder SaveStateHolder()
	{
		// Stores the current callback in the component's own holder and returns that object
		// itself, not a copy.
		characterInputStateHolder.OnButtonInputPressed = OnButtonInputPressed;
		return characterInputStateHolder;
	}

	public virtual void LoadStateHolder(EHStateHolder ReloadState)
	{
		// ReloadState must be a CharacterInputStateHolder or a subclass; anything else makes the
		// cast null, and the next line throws.
		characterInputStateHolder = ReloadState as CharacterInputStateHolder;
		OnButtonInputPressed = characterInputStateHolder.OnButtonInputPressed;
	}

	#endregion

	#region Inner Class

	/// <summary>
	/// A 3x3 grid: row = value / 3 (down, neutral, up), column = value % 3 (back, neutral,
	/// forward). Size gives the length of each node's branch array.
	/// </summary>
	protected enum EDirectionalInput : byte
	{
		DownBack = 0,
		Down = 1, 
		DownForward = 2,
		Back = 3,
		Neutral = 4,
		Forward = 5,
		UpBack = 6,
		Up = 7,
		UpForward = 8,
		Size = 9
	}
	
	/// <summary>
	/// A trie keyed by direction, walked from the newest input back to older ones.
	/// </summary>
	protected class InputTree
	{
		/// <summary>
		/// Inserts the sequence from its last element back to its first, reusing existing nodes,
		/// and tags the final node with the id. Input_QCF (Down, DownForward, Forward) becomes the
		/// path Forward, DownForward, Down.
		/// </summary>
		public void AddDirectionalCommand(byte DirectionalInputId, EDirectionalInput[] DirectionalInputArray)
		{
			InputNode CurrentHead = HeadNode;
			for (int i = DirectionalInputArray.Length - 1; i >= 0; --i)
			{
				if (CurrentHead.NodeBranches[(byte) DirectionalInputArray[i]] == null)
				{
					InputNode NewNode = new InputNode();

					CurrentHead.NodeBranches[(byte) DirectionalInputArray[i]] = NewNode;
					CurrentHead = NewNode;
				}
				else
				{
					CurrentHead = CurrentHead.NodeBranches[(byte) DirectionalInputArray[i]];
				}
			}

			CurrentHead.DirectionalEventId = DirectionalInputId;
		}

		/// <summary>
		/// Follows the newest-first list through the trie and remembers the deepest tagged node
		/// passed, so the longest matching command wins. It stops at the first missing branch. An
		/// empty list or no match returns 0.
		/// </summary>
		public byte ValidateDirectionalInput(List<EDirectionalInput> DirectionalInputList)
		{
			InputNode CurrentHead = HeadNode;
			byte LatestEventId = 0;
			for (int i = 0; i < DirectionalInputList.Count; ++i)
			{
				CurrentHead = CurrentHead.NodeBranches[(byte) DirectionalInputList[i]];

				if (CurrentHead == null)
					return LatestEventId;

				if (CurrentHead.DirectionalEventId != 0)
					LatestEventId = CurrentHead.DirectionalEventId;
			}

			return LatestEventId;
		}

		private class InputNode
		{
			/// <summary>
			/// 0 means no command ends at this node.
			/// </summary>
			public byte DirectionalEventId;
			public InputNode[] NodeBranches = new InputNode[(byte)EDirectionalInput.Size];
		}

		//Tree hierarchy
		private InputNode HeadNode = new InputNode();
	}
	#endregion
}

using System;
using System.Collections;
using VeldeTra.ProjectHolo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class EHUIController : MonoBehaviour
{
	#region UISystem
	public float DelayBeforeRepeat = 0.5f;
	public float TimeBetweenRepeat = 0.2f;

	/**
	 * This plays a role Similar to Player Index
	 * If the index is -2, then the UI controller is not in use
	 * If the Index is -1, then the UI controller is Global, and any controller Can Use it
	 * Otherwise should be a number from 0 to the Max player Num.
	 */
	public int Index {get; set;}
	public InputDevice LastUsedDevice {get; private set;} = null;

	private const string MoveActionName = "Move";
	private const string SubmitActionName = "Submit";
	private const string CancelActionName = "Cancel";
	private const string ConfirmActionName = "Confirm";
	private const string RebindActionName = "Rebind";
	private const string ResetDefaultsActionName = "ResetDefaults";

	private const float Joystick_Deadzone = 0.55f;

	public enum EUIButtonInput
	{
		Submit,
		Cancel,
		Confirm,
		Rebind,
		Credits,
		ResetDefaults,

		Size
	}

	[Serializable]
	private struct FUIButtonInput
	{
		public EUIButtonInput ButtonInput;
		public KeyCode PlayerKey;
	}

	public UnityAction<FVector2Int, int> OnDirectionalEvent;
	public UnityAction<EUIButtonInput,int> OnButtonPressedEvent;
	public UnityAction<EUIButtonInput,int> OnButtonReleasedEvent;

	private PlayerInput AssociatedPlayerInput;
	private InputAction JoystickAction;
	private Vector2Int CachedDirectionalInput = Vector2Int.zero;

	#region UnityFunctions
	private void Awake()
    {
        AssociatedPlayerInput = GetComponent<PlayerInput>();
    }

	private void Update()
    {
        UpdateJoystickDirection();
    }
    #endregion UnityFunctions

	#region PlayerInput

	public bool InitializePlayerInput(params InputDevice[] PlayerDevices)
	{
		if(PlayerDevices == null)
		{
			// Only here to make testing a little easier
			return false;
		}
		bool Success =AssociatedPlayerInput.SwitchCurrentControlScheme(PlayerDevices);

		InputAction SubmitAction = AssociatedPlayerInput.actions[SubmitActionName];
		SubmitAction.started += OnSubmitAction;
		SubmitAction.canceled += OnSubmitAction;

		InputAction CancelAction = AssociatedPlayerInput.actions[CancelActionName];
		CancelAction.started += OnCancelAction;
		CancelAction.canceled += OnCancelAction;

		InputAction ConfirmAction = AssociatedPlayerInput.actions[ConfirmActionName];
		ConfirmAction.started += OnConfirmAction;
		ConfirmAction.canceled += OnConfirmAction;

		InputAction RebindAction = AssociatedPlayerInput.actions[RebindActionName];
		RebindAction.started += OnRebindAction;
		RebindAction.canceled += OnRebindAction;
		
		InputAction ResetDefaultsAction = AssociatedPlayerInput.actions[ResetDefaultsActionName];
		ResetDefaultsAction.started += OnResetDefaultsAction;
		ResetDefaultsAction.canceled += OnResetDefaultsAction;

		InputAction CreditsAction = AssociatedPlayerInput.actions["Credits"];
		CreditsAction.started += OnCreditsAction;
		CreditsAction.canceled += OnCreditsAction;

		JoystickAction = AssociatedPlayerInput.actions[MoveActionName];

		enabled = true;

		// Returning this boolean is all related to the function above,this.AssociatedPlayerInput.SwitchCurrentControlScheme(PlayerDevices);
		// the reason it is done above 'Actions' is because we don't want to add subscriptions to a non-switched input scheme
		return Success;
	}

	public void UninitializePlayerInput()
	{
		CachedDirectionalInput = Vector2Int.zero;

		InputAction SubmitAction = AssociatedPlayerInput.actions[SubmitActionName];
		SubmitAction.started -= OnSubmitAction;
		SubmitAction.canceled -= OnSubmitAction;

		InputAction CancelAction = AssociatedPlayerInput.actions[CancelActionName];
		CancelAction.started -= OnCancelAction;
		CancelAction.canceled -= OnCancelAction;

		InputAction ConfirmAction = AssociatedPlayerInput.actions[ConfirmActionName];
		ConfirmAction.started -= OnConfirmAction;
		ConfirmAction.canceled -= OnConfirmAction;

		InputAction RebindAction = AssociatedPlayerInput.actions[RebindActionName];
		RebindAction.started -= OnRebindAction;
		RebindAction.canceled -= OnRebindAction;

		InputAction ResetDefaultsAction = AssociatedPlayerInput.actions[ResetDefaultsActionName];
		ResetDefaultsAction.started -= OnResetDefaultsAction;
		ResetDefaultsAction.canceled -= OnResetDefaultsAction;
		
		InputAction CreditsAction = AssociatedPlayerInput.actions["Credits"];
		CreditsAction.started -= OnCreditsAction;
		CreditsAction.canceled -= OnCreditsAction;

		JoystickAction = null;

		enabled = false;
	}

	private void UpdateJoystickDirection()
	{
		Vector2 JoystickValue = JoystickAction.ReadValue<Vector2>();
		Vector2Int NewDirectionalInput =
		new Vector2Int((int) Mathf.Sign(JoystickValue.x) * (Mathf.Abs(JoystickValue.x) > Joystick_Deadzone ? 1 : 0),
		(int) Mathf.Sign(JoystickValue.y) *(Mathf.Abs(JoystickValue.y) > Joystick_Deadzone ? 1 : 0));
		
		if(CachedDirectionalInput == NewDirectionalInput)
		{
		return;
		}
		Vector2Int InitialJoystickInput = CachedDirectionalInput;
		CachedDirectionalInput = NewDirectionalInput;


		// Only if we have been Idle, we restart our coroutine. This'll allow us to see if the player is holding the joystick
		if(InitialJoystickInput == Vector2Int.zero)
		{
			StartCoroutine(OnJoystickHeldCoroutine());
		}
	}

	public float GetXDirection()
	{
		return CachedDirectionalInput.x;
	}

	public float GetYDirection()
	{
		return CachedDirectionalInput.y;
	}

	public FVector2 GetDirectionalInput()
	{
		return new FVector2(CachedDirectionalInput.x, CachedDirectionalInput.y);
	}

	#endregion PlayerInput

	#region InputActions
	private void OnSubmitAction(InputAction.CallbackContext Context)
	{
		LastUsedDevice = Context.control.device;
		if(Context.ReadValueAsButton())
		{
			OnButtonPressedEvent?.Invoke(EUIButtonInput.Submit, Index);
		}
		else
		{
			OnButtonReleasedEvent?.Invoke(EUIButtonInput.Submit, Index);
		}
	}

	private void OnCancelAction(InputAction.CallbackContext Context)
	{
		LastUsedDevice = Context.control.device;
		if(Context.ReadValueAsButton())
		{
			OnButtonPressedEvent?.Invoke(EUIButtonInput.Cancel, Index);
		}
		else
		{
			OnButtonReleasedEvent?.Invoke(EUIButtonInput.Cancel, Index);
		}
	}

	private void OnConfirmAction(InputAction.CallbackContext Context)
	{
		LastUsedDevice = Context.control.device;
		if(Context.ReadValueAsButton())
		{
			OnButtonPressedEvent?.Invoke(EUIButtonInput.Confirm, Index);
		}
		else
		{
			OnButtonReleasedEvent?.Invoke(EUIButtonInput.Confirm, Index);
		}
	}

	private void OnRebindAction(InputAction.CallbackContext Context)
	{
		LastUsedDevice = Context.control.device;
		if(Context.ReadValueAsButton())
		{
			OnButtonPressedEvent?.Invoke(EUIButtonInput.Rebind, Index);
		}
		else
		{
			OnButtonReleasedEvent?.Invoke(EUIButtonInput.Rebind, Index);
		}
	}
	
	private void OnResetDefaultsAction(InputAction.CallbackContext Context)
	{
		LastUsedDevice = Context.control.device;
		if(Context.ReadValueAsButton())
		{
			OnButtonPressedEvent?.Invoke(EUIButtonInput.ResetDefaults, Index);
		}
		else
		{
			OnButtonReleasedEvent?.Invoke(EUIButtonInput.ResetDefaults, Index);
		}
	}

	private void OnCreditsAction(InputAction.CallbackContext Context)
	{
		LastUsedDevice = Context.control.device;
		if(Context.ReadValueAsButton())
		{
			OnButtonPressedEvent?.Invoke(EUIButtonInput.Credits, Index);
		}
		else
		{
			OnButtonReleasedEvent?.Invoke(EUIButtonInput.Credits, Index);
		}
	}

	#endregion InputActions

	private IEnumerator OnJoystickHeldCoroutine()
	{
		Vector2Int InitialInput = CachedDirectionalInput;
		OnDirectionalEvent?.Invoke(CachedDirectionalInput, Index);

		yield return null;

		float TimeThatHasPassed = 0;
		// First Input check, We want to check if the user is holding that directional button
		while(InitialInput == CachedDirectionalInput
		&& TimeThatHasPassed < DelayBeforeRepeat)
		{
			yield return null;
			TimeThatHasPassed += Time.deltaTime;
		}

		if(InitialInput == CachedDirectionalInput)
		{
			OnDirectionalEvent?.Invoke(CachedDirectionalInput, Index);
		}

		TimeThatHasPassed -= DelayBeforeRepeat;
		// Secondary Input Check, We want to ensure that as long as the player is holding the directional button in the current direction.
		// The OnDirectional Event is being invokved.
		while(InitialInput == CachedDirectionalInput)
		{
			if(TimeThatHasPassed >= TimeBetweenRepeat)
			{
				//Fire first then decrement, we want to prioritise responsiveness
				TimeThatHasPassed -= TimeBetweenRepeat;
				OnDirectionalEvent?.Invoke(CachedDirectionalInput, Index);
			}

			TimeThatHasPassed += Time.deltaTime;
			yield return null;
		}


		// If we are still holding our Joystick for UI controls we want to recheck our state
		if(CachedDirectionalInput != Vector2Int.zero)
		{
			StartCoroutine(OnJoystickHeldCoroutine());
		}
		else
		{
			//Else we want to fire off one last input to confirm that the joystick is no longer being held.
			OnDirectionalEvent?.Invoke(FVector2Int.Zero, Index);
		}
	}

	#endregion
}

/*
 * Runs a two-slot character select screen. Controllers fed from the game instance's stored input
 * devices raise directional and button events, and these move each slot's cursor over the
 * character icons, cycle its color palette, and step the slot through NotSelected, ColorSelection
 * and Confirmed, or into a rebind screen. Per-slot state lives in the CurrentCharacterSelection
 * array. SetPlayerSelectionState is the only place that recounts SelectedCount, which confirm,
 * cancel and the transition coroutine all read. Showing the scene resets both slots and wires the
 * controllers one frame later; once two slots are confirmed, a delayed coroutine writes the match
 * config, returns the devices to the HUD and pushes the stage select scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VeldeTra.ProjectHolo.Interaction;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace VeldeTra.ProjectHolo.UI
{
	public class EHCharacterSelectScene : EHBaseScene
	{
		[Header("UI Elements")]
		[SerializeField] private Canvas CharacterInfoCanvas;
		[SerializeField] private SceneField OnBackLevelToLoad;
		[SerializeField] private TMP_Text TitleText;
		
		[SerializeField] private List<EHUIController> PlayerControllers;
		[SerializeField] private TMP_Text TimeRemainingText;
		[SerializeField] private EHFadeInUI FadeInUI;
		
		private enum ECharacterSelectState
		{
			Selecting,
			Ready
		}
		/// <summary>
		/// Starts as Selecting, the enum's default, so the Selecting call in Awake returns early;
		/// only entering Ready has an effect.
		/// </summary>
		ECharacterSelectState CurrentState;

		public enum EPlayerSelectionState
		{
			NotSelected,
			ColorSelection,
			Confirmed,
			ControllerRebinding
		}

		/// <summary>
		/// One slot's selection. Because this is a struct, code that copies an element must write
		/// it back into the array, as SetPlayerSelectionState and SetColorSelection do; assigning a
		/// field through the array index changes it in place.
		/// </summary>
		struct FCharacterSelectState
		{
			public int               CharacterIndex;
			public byte              ColorIndex;
			public EPlayerSelectionState PlayerSelectionState;
		    /// <summary>
		    /// Last directional input seen for this slot, compared with the next one so that
		    /// holding a direction moves the cursor only once.
		    /// </summary>
		    public FVector2Int       PreviousControllerInput;
		}
		/// <summary>
		/// Fixed at two slots; each index matches the same index in PlayerControllers and
		/// CharacterInfoList.
		/// </summary>
		FCharacterSelectState[] CurrentCharacterSelection = new FCharacterSelectState[2];
		
		[SerializeField] List<EHCharacterSelectInfo> CharacterInfoList = new List<EHCharacterSelectInfo>();

		// Player 1 will be Single Player as default
		int          PlayerCount;
		InputDevice PrimaryPlayerInput;
		/// <summary>
		/// Number of slots in the Confirmed state, rebuilt from the array on every
		/// SetPlayerSelectionState call.
		/// </summary>
		int          SelectedCount;
		/// <summary>
		/// Controller that holds the lone device in the one-player setup; its Index is repointed
		/// between slots so one device picks both characters.
		/// </summary>
		int          SinglePlayerIndex;

		// Override
		protected override void Awake()
		{
			base.Awake();
			
			SetCharacterSelectionState(ECharacterSelectState.Selecting);
			FadeInUI.FadeOut(1);

            // Each preview found in the scene is bound to the info panel at its PlayerIndex;
            // previews with an index outside CharacterInfoList are ignored.
            var playerPreviews = FindObjectsOfType<EHCharacterPreview>();
            foreach (var preview in playerPreviews)
            {
                if (preview.PlayerIndex >= 0 && preview.PlayerIndex < CharacterInfoList.Count)
                {
                    CharacterInfoList[preview.PlayerIndex].SetPreviewCharacter(preview);
                }
            }
		}

		protected override void Start()
		{
			base.Start();
			
			GetComponentInParent<Canvas>().worldCamera = Camera.main;
			
			// Unparent the canvas
			CharacterInfoCanvas.transform.SetParent(null);

			CharacterInfoCanvas.renderMode = RenderMode.ScreenSpaceOverlay;

			var scalerComponent = CharacterInfoCanvas.GetComponent<CanvasScaler>();
			scalerComponent.uiScaleMode    = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			scalerComponent.referenceResolution = new Vector2(1920, 1080);
		}

		void OnDestroy()
		{
			// Resets each controller's Index to its own slot, since the one-player flow may have
			// repointed it, and releases its input.
			for (int i = 0; i < PlayerControllers.Count; i++)
			{
				var uiController = PlayerControllers[i];
				uiController.Index = i;
				uiController.UninitializePlayerInput();
			}
		}
		
		// Initialization
		void InitializeControllers()
		{
			// Takes the devices back from the HUD before the controllers claim them; the
			// transition coroutine hands them back through InitializePlayerDevices.
			AssociatedHUD.UninitializeAllPlayerDevices();
			
			for (int i = 0; i < PlayerControllers.Count; i++)
			{
				var uiController = PlayerControllers[i];
				uiController.Index = i;
				// These handlers are removed again in TransitionFromSelectToGameCoroutine.
				uiController.OnDirectionalEvent += OnJoystickEvent;
				uiController.OnButtonPressedEvent += OnButtonEvent;
				
				// Index -1 with no rollover stays out of range, so both slots start with no
				// highlighted icon and an info panel fed from a null id.
				SelectCharacterIndex(-1, i, false);
				CurrentCharacterSelection[i].PreviousControllerInput = FVector2Int.Zero;
			}

			// Stays 1 unless both stored devices exist; the one-player branches below also record
			// which controller holds the device.
			PlayerCount = 1;

			// Both players exist
			if (EHGameInstance.Instance.Player1InputDevice != null && EHGameInstance.Instance.Player2InputDevice != null)
			{
				PlayerControllers[0].InitializePlayerInput(EHGameInstance.Instance.Player1InputDevice);
				PlayerControllers[1].InitializePlayerInput(EHGameInstance.Instance.Player2InputDevice);
				
				PlayerCount = 2;


				// Both slots start on the first icon.
				SelectCharacterIndex(0, 0, true);
				SelectCharacterIndex(0, 1, true);
			}
			// Only Player 1 joins, this becomes the 1 player configuration.
			else if (EHGameInstance.Instance.Player1InputDevice != null)
			{
				PrimaryPlayerInput = EHGameInstance.Instance.Player1InputDevice;
			    PlayerControllers[0].InitializePlayerInput(PrimaryPlayerInput);
				SelectCharacterIndex(0, 0, true);
				
				SinglePlayerIndex = 0;
			}
			// Player 2 joins as Single Player
			else if (EHGameInstance.Instance.Player2InputDevice != null)
			{
				PrimaryPlayerInput = EHGameInstance.Instance.Player2InputDevice;
			    PlayerControllers[1].InitializePlayerInput(PrimaryPlayerInput);
			    SelectCharacterIndex(0, 1, true);
			    
			    SinglePlayerIndex = 1;
			}
			else
			{
				PrimaryPlayerInput = null;
			    // With no stored device, controller 0 is still initialized, with a null device.
			    PlayerControllers[0].InitializePlayerInput(PrimaryPlayerInput);		
			}
		}

		// Selection
		protected void SelectCharacterIndex(int CharacterIndex, int PlayerIndex, bool AllowRollover = true)
		{
			// Clears this slot's highlight from the icon it was on, when that index is in range.
			int currentCharacterIndex = CurrentCharacterSelection[PlayerIndex].CharacterIndex;

			if (currentCharacterIndex >= 0 && currentCharacterIndex < SelectableUIList.Count)
			{
				((EHCharacterIcon)SelectableUIList[currentCharacterIndex]).OnCharacterDeselectPlayerIndex(PlayerIndex);
			}

			if (AllowRollover)
			{
				// Wraps the index through EHMath.Mod; for example, with 8 icons an index of 8
				// becomes 0. Without rollover an out-of-range index is kept as is.
				CharacterIndex = EHMath.Mod(CharacterIndex, SelectableUIList.Count);
			}
			
			string characterId = null;
			EHCharacterIcon characterIcon = null;

			CurrentCharacterSelection[PlayerIndex].CharacterIndex = CharacterIndex;
			// An out-of-range index leaves characterId null; the lookup still runs with null and
			// its result is passed to the slot's info panel.
			if (CharacterIndex >= 0 && CharacterIndex < SelectableUIList.Count)
			{
				characterIcon = ((EHCharacterIcon)SelectableUIList[CharacterIndex]);
				characterId = characterIcon.CharacterId;
			}

			var characterData = EHGameInstance.Instance.DataTableManager.GetCharacterDataById(characterId);
			CharacterInfoList[PlayerIndex].UpdateFromCharacterData(characterData);
			
			characterIcon?.OnCharacterSelectPlayerIndex(PlayerIndex);
		}

		// Selection
		protected void ConfirmCharacterSelect(int PlayerIndex)
		{
			int characterIndex = CurrentCharacterSelection[PlayerIndex].CharacterIndex;
            var PlayerSelection = CurrentCharacterSelection[PlayerIndex];

            // The slot's index must be in range here, because the icon list is indexed directly.
            var selectionIcon         = ((EHCharacterIcon)SelectableUIList[characterIndex]);
            var selectionCharacterId = selectionIcon.CharacterId;
            // Icons with no character id cannot be confirmed.
            if (string.IsNullOrEmpty(selectionCharacterId))
            {
                return;
            }

            if (PlayerSelection.PlayerSelectionState == EPlayerSelectionState.Confirmed) return;

            EHCharacterData characterData = EHGameInstance.Instance.DataTableManager.GetCharacterDataById(selectionCharacterId);

			// Set Character Data
			switch (PlayerSelection.PlayerSelectionState)
			{
				default: break;
				case EPlayerSelectionState.NotSelected:
					CurrentCharacterSelection[PlayerIndex].ColorIndex     = 0;
					// With the color reset to 0 and offset 0, this returns 0. It returns 1
					// (wrapped by the palette count) only when the opponent has the same character
					// on palette 0 and is past NotSelected.
					byte newColorIndex = GetNextAvailableColorSelectionIndex(PlayerIndex, 0);
					SetColorSelection(PlayerIndex, newColorIndex);

					// Locked characters play the error sound and the slot stays NotSelected,
					// except in Training mode; the palette set just above is kept.
					if (characterData.IsLocked && !EHGameInstance.Instance.IsGameModeTypeSelected(EGameModeType.Training))
					{
						AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Error);
						break;
					}
					
					SetPlayerSelectionState(PlayerIndex, EPlayerSelectionState.ColorSelection);
					AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Submit);
					// Removes the cursor highlight once the slot moves to palette choice;
					// cancelling back restores it.
					selectionIcon.OnCharacterDeselectPlayerIndex(PlayerIndex);
					break;
				case EPlayerSelectionState.ColorSelection:
					SetPlayerSelectionState(PlayerIndex, EPlayerSelectionState.Confirmed);
					AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Submit);
					// 2 Player Configuration
					if (SelectedCount >= 2)
					{
						SetCharacterSelectionState(ECharacterSelectState.Ready);
					}
					// Player wants to join, come as single player.
					else foreach (var selection in CurrentCharacterSelection)
					{
						// In the one-player setup, the other slot's cursor goes to the first icon
						// and the lone controller's Index is repointed to that slot, so the same
						// device picks the second character. PlayerSelection is the copy read
						// before this slot became Confirmed.
						if (PlayerSelection.PlayerSelectionState != EPlayerSelectionState.Confirmed && PlayerCount == 1)
						{
							// With two controllers, slot 0 maps to 1 and slot 1 maps to 0.
							int otherPlayerIndex = (PlayerIndex + 1) % PlayerControllers.Count;
							SelectCharacterIndex(0, otherPlayerIndex, true);
							PlayerControllers[SinglePlayerIndex].Index = otherPlayerIndex;
						}
					}
					break;
			}
		}

		
		protected void OnRebindKeyPressed(int PlayerIndex)
		{
			var PlayerSelection = CurrentCharacterSelection[PlayerIndex];
			
			// Rebinding can only start from NotSelected, and only for a slot whose stored input
			// device exists.
			if (PlayerSelection.PlayerSelectionState != EPlayerSelectionState.NotSelected) return;

			var inputDevice = EHGameInstance.Instance.GetPlayerInputDeviceByIndex(PlayerIndex);
			if (inputDevice == null) return;
			
			var controller = PlayerControllers[PlayerIndex];
			if (controller != null)
			{
				CharacterInfoList[PlayerIndex].OpenPlayerRebindScreen(controller);
				
				// Callback
				var rebindScreen = CharacterInfoList[PlayerIndex].GetControllerRebindScreen();
				// OnControllerRebindScreenClosed removes this handler again, so each rebind leaves
				// at most one subscription.
				rebindScreen.OnRebindScreenClosed += OnControllerRebindScreenClosed;
				
				// While the slot is in ControllerRebinding, its joystick, submit and cancel
				// handling falls to default cases and does nothing.
				SetPlayerSelectionState(PlayerIndex, EPlayerSelectionState.ControllerRebinding);
			}
		}
		
		string GetCharacterIdBySelectionIndex(int CharacterIndex)
		{
			// Returns null for any index outside the icon list.
			if (CharacterIndex < 0 || CharacterIndex >= SelectableUIList.Count) return null;

			return ((EHCharacterIcon)SelectableUIList[CharacterIndex]).CharacterId;
		}

		protected void CancelCharacterSelect(int PlayerIndex)
		{
			var currentSelection = CurrentCharacterSelection[PlayerIndex];
			var SelectionIcon = ((EHCharacterIcon)SelectableUIList[currentSelection.CharacterIndex]);
			
			switch (currentSelection.PlayerSelectionState)
			{
				default: break;
				case EPlayerSelectionState.NotSelected:
				{
					// From NotSelected, cancel leaves the scene if there are two players or
					// nothing is confirmed yet.
					if (PlayerCount > 1 || SelectedCount <= 0)
					{
						EHGameInstance.Instance.LoadLevel(OnBackLevelToLoad);
					}
					else if (PlayerCount == 1)
					{
						// One-player undo: control returns to the other slot. This slot's cursor
						// is cleared with -1, the other slot is reselected at its kept index, and
						// both go back to NotSelected, which undoes the earlier confirmation and
						// lowers SelectedCount.
						int otherPlayerIndex = (PlayerIndex + 1) % PlayerControllers.Count;
						PlayerControllers[SinglePlayerIndex].Index = otherPlayerIndex;

						SelectCharacterIndex(-1, PlayerIndex, false);
						int characterIndex = CurrentCharacterSelection[otherPlayerIndex].CharacterIndex;
						SelectCharacterIndex(characterIndex, otherPlayerIndex, true);

						SetPlayerSelectionState(PlayerIndex, EPlayerSelectionState.NotSelected);
						SetPlayerSelectionState(otherPlayerIndex, EPlayerSelectionState.NotSelected);
						AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Cancel);
					}
					break;
				}
				case EPlayerSelectionState.ColorSelection:
				{
					SetPlayerSelectionState(PlayerIndex, EPlayerSelectionState.NotSelected);
					// Reselecting the same index restores the icon highlight and the info panel
					// that confirming had cleared.
					SelectCharacterIndex(currentSelection.CharacterIndex, PlayerIndex, true);
					AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Cancel);
					break;
				}
				case EPlayerSelectionState.Confirmed:
				{
					// Confirmed drops back to palette choice: the panel is notified and the icon
					// highlight is restored.
					CharacterInfoList[PlayerIndex].OnCharacterSelectionCancelled();
					SelectionIcon.OnCharacterSelectPlayerIndex(PlayerIndex);
					SetPlayerSelectionState(PlayerIndex, EPlayerSelectionState.ColorSelection);
					AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Cancel);
					break;
				}
			}
		}

		// Mutators
		void SetPlayerSelectionState(int PlayerIndex, EPlayerSelectionState PlayerSelectionState, bool ForceUpdate = false)
		{
			var CurrentSelection = CurrentCharacterSelection[PlayerIndex];
			// Edits a copy and then writes it back, because the array holds structs.
			CurrentSelection.PlayerSelectionState = PlayerSelectionState;
			
			CurrentCharacterSelection[PlayerIndex] = CurrentSelection;
			
			CharacterInfoList[PlayerIndex].UpdatePlayerSelectionState(PlayerIndex, PlayerSelectionState);

			// Recount, for example both slots Confirmed gives 2, one Confirmed and one in
			// ColorSelection gives 1.
			SelectedCount = 0;
			for (int i = 0; i < CurrentCharacterSelection.Length; ++i)
			{
				if (CurrentCharacterSelection[i].PlayerSelectionState == EPlayerSelectionState.Confirmed)
				{
					SelectedCount++;
				}
			}
			
		}
		
		// Accessors
		EPlayerSelectionState GetPlayerSelectionState(int PlayerIndex)
        {
            return CurrentCharacterSelection[PlayerIndex].PlayerSelectionState;
        }

		// Input Events
		void OnJoystickEvent(FVector2Int ControllerInput, int PlayerIndex)
		{
            EPlayerSelectionState playerState = GetPlayerSelectionState(PlayerIndex);
            // The previous input is stored before the Confirmed early return, so edge tracking
            // stays current while the slot is locked.
            FVector2Int PreviousInput = CurrentCharacterSelection[PlayerIndex].PreviousControllerInput;
            CurrentCharacterSelection[PlayerIndex].PreviousControllerInput = ControllerInput;
			if (playerState == EPlayerSelectionState.Confirmed) return;
			
			switch (playerState)
			{
				default: 
					break;
				case EPlayerSelectionState.NotSelected:
				{
                    // Moves only when vertical input changes to a new nonzero value; holding up
                    // yields one step.
                    if (ControllerInput.Y == 0 || ControllerInput.Y == PreviousInput.Y) break;

                    // Moving "Up" should make the index decrease because the UI is organized sequentially.
                    int NewCharacterIndex = CurrentCharacterSelection[PlayerIndex].CharacterIndex - ControllerInput.Y;
					// Moving the cursor resets the palette. Up (Y = 1) from index 3 gives index 2,
					// and the default rollover then wraps past either end.
					CurrentCharacterSelection[PlayerIndex].ColorIndex     = 0;
					SelectCharacterIndex(NewCharacterIndex, PlayerIndex);
					// Sound Effect
					AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Select);
					break;
				}
				case EPlayerSelectionState.ColorSelection:
				{

                    // Unlike vertical movement, horizontal input is not compared with the previous
                    // input; each event with nonzero X steps the palette.
                    if (ControllerInput.X == 0) break;

					byte colorIndex = GetNextAvailableColorSelectionIndex(PlayerIndex, ControllerInput.X);

					SetColorSelection(PlayerIndex, colorIndex);
					AssociatedHUD.PlayAudio(EHBaseHUD.EAudioType.Select);
					break;
				}
			}
		}
		
		byte GetNextAvailableColorSelectionIndex(int PlayerIndex, int InputOffset)
		{
			var PlayerSelection   = CurrentCharacterSelection[PlayerIndex];
			var OpponentSelection = CurrentCharacterSelection[GetOpponentPlayerIndex(PlayerIndex)];
			
			string characterId = GetCharacterIdBySelectionIndex(PlayerSelection.CharacterIndex);
			
			EHCharacterData characterData = EHGameInstance.Instance.DataTableManager.GetCharacterDataById(characterId);
			// Falls back to palette 0 when the slot's character has no data, including when its
			// index is out of range.
			if (characterData == null) return 0;
			
			// Steps and wraps within the character's palettes; for example, 4 palettes, current 3,
			// offset +1 gives 0.
			int newColorIndex = EHMath.Mod(PlayerSelection.ColorIndex + InputOffset, characterData.ColorPalettes.Count);
			// Reduces the offset to a one-step direction for the skip below.
			InputOffset = InputOffset >= 0 ? 1 : -1;
			
			// Check if both sides have the same selection, skip
			if (OpponentSelection.CharacterIndex == PlayerSelection.CharacterIndex && 
			    OpponentSelection.ColorIndex == newColorIndex && 
			    OpponentSelection.PlayerSelectionState != EPlayerSelectionState.NotSelected)
			{
				// Skips a palette the opponent already holds on the same character, once, in the
				// same direction. For example, opponent on 0 and player pressing right from 3
				// gives 0, then 1. An opponent still in NotSelected does not block.
				newColorIndex = EHMath.Mod(newColorIndex + InputOffset, characterData.ColorPalettes.Count);
			}

			return (byte)newColorIndex;
		}
		
		void SetColorSelection(int PlayerIndex, byte ColorIndex)
		{
			// Writes the struct copy back before updating the panel's color display.
			var PlayerSelection = CurrentCharacterSelection[PlayerIndex];
			PlayerSelection.ColorIndex   = ColorIndex;
			CurrentCharacterSelection[PlayerIndex] = PlayerSelection;

			CharacterInfoList[PlayerIndex].UpdateCharacterColorSelection(ColorIndex);

		}
		
		int GetOpponentPlayerIndex(int PlayerIndex)
		{
			// Always pairs slots 0 and 1, whatever the controller count.
			return EHMath.Mod(PlayerIndex + 1, 2);
		}
		
		void OnButtonEvent(EHUIController.EUIButtonInput ButtonInput, int PlayerIndex)
		{
			switch (ButtonInput)
			{
				default: break;
				case EHUIController.EUIButtonInput.Submit:
				{
					ConfirmCharacterSelect(PlayerIndex);
					break;
				}
				case EHUIController.EUIButtonInput.Cancel:
				{
					CancelCharacterSelect(PlayerIndex);
					break;
				}
				case EHUIController.EUIButtonInput.Rebind:
				{
					OnRebindKeyPressed(PlayerIndex);
					break;
				}
			}
		}
        
        public override void OnShowScene()
        {
            base.OnShowScene();

            for (int i = 0; i < CurrentCharacterSelection.Length; i++)
            {
                // Resets both slots to NotSelected, which also zeroes SelectedCount before the
                // controllers are wired.
                SetPlayerSelectionState(i, EPlayerSelectionState.NotSelected, true);
            }
            
            SetCharacterSelectionState(ECharacterSelectState.Selecting);

			// Controller setup runs one frame after the scene is shown, through
			// DelayEventOneFrame.
			StartCoroutine(DelayEventOneFrame(InitializeControllers));

			TitleText.gameObject.SetActive(true);
        }

        public override void OnHideScene()
        {
	        base.OnHideScene();
	        
	        TitleText.gameObject.SetActive(false);
        }

        void SetCharacterSelectionState(ECharacterSelectState State)
        {
	        // Repeated requests for the current state do nothing, so the transition coroutine
	        // starts once per entry into Ready.
	        if (CurrentState == State) return;

	        CurrentState = State;
	        switch (State)
	        {
		        default: break;

		        case ECharacterSelectState.Ready:
			        StartCoroutine(TransitionFromSelectToGameCoroutine());
			        break;
	        }
        }
        
        IEnumerator TransitionFromSelectToGameCoroutine()
        {
            // After the delay, SelectedCount is checked again, so a cancel during the wait returns
            // to Selecting instead of starting the match.
            yield return new WaitForSeconds(0.6f);

            if (SelectedCount < 2)
            {
                SetCharacterSelectionState(ECharacterSelectState.Selecting);
                yield break;
            }

            List<FPlayerMatchConfig> PlayerMatchConfigs = new List<FPlayerMatchConfig>();
            EHMatchConfig gameConfig = EHGameInstance.Instance.GameConfig;

            int i = 0;
            foreach (var selection in CurrentCharacterSelection)
            {
                // Each slot's index must be valid here, because the icon list is indexed directly.
                var selectionCharacterIcon = (EHCharacterIcon)SelectableUIList[selection.CharacterIndex];
                FPlayerMatchConfig playerConfig = new FPlayerMatchConfig
                {
                    CharacterId      = selectionCharacterIcon.CharacterId,
                    ColorPalette     = selection.ColorIndex,
                };

                // A slot whose stored device exists gets the player controller; otherwise it gets
                // the AI controller, as the second pick in the one-player flow does. && binds
                // tighter than ||, so each device is tested only with its own slot.
                if (i == 0 && EHGameInstance.Instance.Player1InputDevice != null
                    || i == 1 && EHGameInstance.Instance.Player2InputDevice != null)
                {
                    playerConfig.CharacterController = EHGameInstance.Instance.ControllerCollection.PlayerController;
                }
                else
                {
                    playerConfig.CharacterController = EHGameInstance.Instance.ControllerCollection.OldAIController;
                }
                
                i++;
                PlayerMatchConfigs.Add(playerConfig);
            }
            
            // Clear Character Data
            foreach (var characterInfo in CharacterInfoList)
            {
	            // Clears both info panels by passing null data.
	            characterInfo.UpdateFromCharacterData(null);
            }

            gameConfig.PlayerConfigs = PlayerMatchConfigs.ToArray();

            // Releases the input and detaches the handlers added in InitializeControllers, so the
            // next showing wires them afresh.
            foreach (var controller in PlayerControllers)
            {
                controller.UninitializePlayerInput();
                controller.OnButtonPressedEvent -= OnButtonEvent;
                controller.OnDirectionalEvent -= OnJoystickEvent;
            }
            
            // Initialize any player - controllers with InputDevices linked to them here
            var inputDevices = new List<InputDevice>();
            // Hands the devices back in order, Player 1 then Player 2, skipping any that are
            // missing.
            if (EHGameInstance.Instance.Player1InputDevice != null) inputDevices.Add(EHGameInstance.Instance.Player1InputDevice);
            if (EHGameInstance.Instance.Player2InputDevice != null) inputDevices.Add(EHGameInstance.Instance.Player2InputDevice);
            AssociatedHUD.InitializePlayerDevices(inputDevices.ToArray());
            
            AssociatedHUD.PushScene("StageSelect");
        }

        public override void OnBackButtonPressed(bool IsDown, int Index)
        {
	        // Acts only on the press; it leaves the scene whatever the slots' states.
	        if (!IsDown) return;
	        
	        EHGameInstance.Instance.LoadLevel(OnBackLevelToLoad);
        }

        void OnControllerRebindScreenClosed(int PlayerIndex)
        {
	        // Returns the slot to NotSelected and removes the handler, so the next rebind
	        // subscribes exactly once.
	        SetPlayerSelectionState(PlayerIndex, EPlayerSelectionState.NotSelected);
	        var rebindScreen = CharacterInfoList[PlayerIndex].GetControllerRebindScreen();
	        rebindScreen.OnRebindScreenClosed -= OnControllerRebindScreenClosed;
        }
        
        IEnumerator DelayEventOneFrame(Action Action)
        {
			// Waits one frame before calling the action.
			yield return null;
			
			Action.Invoke();
        }
	}
}

/*
 * Player panel for the in-match HUD. SetupCharacterUI fills the portrait, name and health bar from
 * the character's data row and binds the combo counter, event notice and meter to the character;
 * round wins reported by the player state drive the round icons. The IsFlipped option mirrors the
 * panel horizontally.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace VeldeTra.ProjectHolo.UI
{
    public class EHPlayerUI : MonoBehaviour
    {
		[Header("UI References")]
		[SerializeField] private Image CharacterPortrait;
		[SerializeField] private EHLocalizedTextComponent CharacterName;
		[SerializeField] private TMP_Text CharacterNameTextComponent;
		[SerializeField] private EHHealthBar HealthBarDisplay;
		[SerializeField] bool IsFlipped;
		[SerializeField] private EHRoundIconContainer RoundIconContainer;
		[SerializeField] private EHComboCounter ComboCounter;
		[SerializeField] private EHGameEventNotice EventNotice;
		[SerializeField] private EHPlayerMeter PlayerMeter;
		
		string CachedCharacterId;
		RectTransform rectTransform;
		void Awake()
		{
			rectTransform = GetComponent<RectTransform>();
		}

		void OnValidate()
		{
			// The RectTransform is fetched here when missing, because OnValidate can run in the
			// editor before Awake.
			if (rectTransform == null)
			{
				rectTransform = GetComponent<RectTransform>();
			}
			
			Vector3 flip = IsFlipped ? new Vector3(-1, 1, 1) : Vector3.one;
			rectTransform.localScale = flip;
			// The name text receives the same flip as its mirrored parent, which cancels out so it
			// reads normally, and it is right-aligned when flipped.
			CharacterNameTextComponent.rectTransform.localScale = flip;
			CharacterNameTextComponent.alignment = IsFlipped ? TextAlignmentOptions.BottomRight : TextAlignmentOptions.BottomLeft;
		}

		public void SetupCharacterUI(EHPlayableCharacter PlayableCharacter)
		{
			// A missing character logs an error, and missing data logs a warning. In either case
			// the panel is left unfilled and nothing is bound.
			if (PlayableCharacter == null)
			{
				Debug.LogError("Playable Character Was Null...");
				return;
			}
			
			CachedCharacterId = PlayableCharacter.GetCharacterId();
			
			EHCharacterData characterData = EHGameInstance.Instance.DataTableManager.GetCharacterDataById(CachedCharacterId);
			if (characterData == null)
			{
				Debug.LogWarning("Invalid Character Data. Not Found: " + CachedCharacterId);
				return;
			}

			CharacterPortrait.sprite = characterData.CharacterIcon;
			CharacterName.SetText(characterData.CharacterName);
			HealthBarDisplay.InitializeHealthBar(PlayableCharacter);

			EHPlayerState playerState = PlayableCharacter.CharacterController.PlayerState;
			// Round wins from the player state update the round icons.
			playerState.OnRoundWonEvent += OnRoundWinsUpdated;
			ComboCounter.InitializeBindToCharacter(PlayableCharacter);

			EventNotice.InitializeBindCharacter(PlayableCharacter);

			PlayerMeter.InitializeBindCharacter(PlayableCharacter);
		}

		void OnRoundWinsUpdated(int RoundsWon)
		{
			RoundIconContainer.SetRoundsWon(RoundsWon);
		}
	}
}

/*
 * Runs one player's info panel on the character select screen. It caches the hovered character and
 * chosen palette, then turns the portrait, preview, ready text, color picker and rebind prompt on
 * or off for each selection state. Null character data hides the whole panel. SetPreviewCharacter
 * must run before any state change that touches the preview, because the preview is not
 * serialized.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VeldeTra.ProjectHolo;
using TMPro;

namespace VeldeTra.ProjectHolo.UI
{
    public class EHCharacterSelectInfo : MonoBehaviour
    {
        [SerializeField]
        private EHLocalizedTextComponent CharacterName;
        [SerializeField]
        private TMP_Text ReadyText;

        private EHCharacterPreview PreviewCharacter;
        [SerializeField]
        private EHCharacterPortrait CharacterPortraitGroup;
        [SerializeField]
        private EHCharacterColorSelect CharacterColorSelect;

        [SerializeField]
        private EHUIControllerBindingScreen PlayerRebindScreen;
        [SerializeField]
        private RectTransform RebindContextAction;
        private EHCharacterData CachedCharacterData = null;
        private Int32 CachedColorPalette = 0;
        /// <summary>
        /// Starts true so the first call with valid data changes nothing; only a change of state
        /// runs SetPreviewActive's work.
        /// </summary>
        private Boolean IsActive = true;

        public void UpdateFromCharacterData(EHCharacterData CharacterData)
        {
            CachedCharacterData = CharacterData;

            // Runs before the null check so that clearing the character hides the panel.
            SetPreviewActive(CharacterData != null);
            if (CharacterData == null)
            {
                return;
            }

            CharacterName.SetText(CharacterData.CharacterName);
            CharacterPortraitGroup.UpdateFromCharacterData(CharacterData);
        }

        private void SetPreviewActive(bool IsActive)
        {
            // Ensure we don't set the active state multiple times.
            if (this.IsActive == IsActive)
            {
                return;
            }

            // Cancels the portrait selection while the portrait group is still active.
            if (!IsActive)
            {
                CharacterPortraitGroup.CancelCharacterSelection();
            }

            this.IsActive = IsActive;
            CharacterPortraitGroup.gameObject.SetActive(IsActive);
            // Showing the panel again does not re-enable the preview or ready text;
            // UpdatePlayerSelectionState decides those.
            if (!IsActive)
            {
                PreviewCharacter.gameObject.SetActive(false);
                ReadyText.gameObject.SetActive(false);
            }

            // Hides this panel's own object as well, so reactivation must come from outside calls.
            gameObject.SetActive(IsActive);
            CharacterName.gameObject.SetActive(IsActive);
        }

        /// <summary>
        /// Updates the picker and preview, then caches the value so re-entering ColorSelection
        /// reapplies the last palette.
        /// </summary>
        public void UpdateCharacterColorSelection(Int32 ColorSelection)
        {
            CharacterColorSelect.UpdateColorSelection(ColorSelection);
            PreviewCharacter.SetCharacterColorPalette(ColorSelection);
            CachedColorPalette = ColorSelection;
        }

        private void OnCharacterSelectionConfirmed()
        {
            CharacterPortraitGroup.ConfirmCharacterSelection();
        }

        public void OnCharacterSelectionCancelled()
        {
            CharacterPortraitGroup.CancelCharacterSelection();
        }

        public void SetPreviewCharacter(EHCharacterPreview PreviewCharacter)
        {
            this.PreviewCharacter = PreviewCharacter;
        }

        public void UpdatePlayerSelectionState(Int32 PlayerIndex, EHCharacterSelectScene.EPlayerSelectionState PlayerSelectionState)
        {
            // The color picker is visible only in ColorSelection.
            CharacterColorSelect.gameObject.SetActive(PlayerSelectionState == EHCharacterSelectScene.EPlayerSelectionState.ColorSelection);
            // The rebind prompt is shown only in NotSelected, and only for a player whose input
            // device is assigned.
            bool HasInputDeviceAssigned = EHGameInstance.Instance.GetPlayerInputDeviceByIndex(PlayerIndex) != null;
            
            switch (PlayerSelectionState)
            {
                case EHCharacterSelectScene.EPlayerSelectionState.Confirmed:
                    OnCharacterSelectionConfirmed();
                    CharacterPortraitGroup.gameObject.SetActive(true);
                    // Half opacity dims the portrait while the preview is shown.
                    CharacterPortraitGroup.SetPortraitOpacity(0.5f);
                    PreviewCharacter.gameObject.SetActive(true);
                    ReadyText.gameObject.SetActive(true);
                    RebindContextAction.gameObject.SetActive(false);
                    break;
                case EHCharacterSelectScene.EPlayerSelectionState.ColorSelection:
                    CharacterPortraitGroup.gameObject.SetActive(true);
                    CharacterPortraitGroup.SetPortraitOpacity(0.5f);
                    PreviewCharacter.gameObject.SetActive(true);
                    // Needs cached character data, so UpdateFromCharacterData must have received a
                    // character first.
                    PreviewCharacter.UpdateCharacterPreview(CachedCharacterData.Id);
                    PreviewCharacter.PlayVoiceLine();
                    UpdateCharacterColorSelection(CachedColorPalette);
                    ReadyText.gameObject.SetActive(false);
                    RebindContextAction.gameObject.SetActive(false);
                    break;
                case EHCharacterSelectScene.EPlayerSelectionState.NotSelected:
                    CharacterPortraitGroup.SetPortraitOpacity(1f);
                    // Follows IsActive instead of forcing the group on, so a panel hidden for lack
                    // of data stays hidden.
                    CharacterPortraitGroup.gameObject.SetActive(IsActive);
                    PreviewCharacter.gameObject.SetActive(false);
                    OnCharacterSelectionCancelled();
                    ReadyText.gameObject.SetActive(false);
                    RebindContextAction.gameObject.SetActive(HasInputDeviceAssigned);
                    break;
            }
        }

        public EHUIControllerBindingScreen GetControllerRebindScreen()
        {
           return PlayerRebindScreen;
        }

        public void OpenPlayerRebindScreen(EHUIController Controller)
        {
            PlayerRebindScreen.OpenControllerRebindingScreen(Controller);
        }
    }
}

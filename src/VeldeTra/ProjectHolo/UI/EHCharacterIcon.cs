/*
 * Drives one button in the character-select grid: it loads a character's portrait and lock state
 * from the game instance's data table and tracks which players have it selected, using one text
 * label per player index. The portrait starts dimmed, brightens when any player selects the icon,
 * and dims again only once every player label is hidden. In the editor, OnValidate renames the
 * object after CharacterId.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VeldeTra.ProjectHolo;
using TMPro;

namespace VeldeTra.ProjectHolo.UI
{
    public class EHCharacterIcon : EHButton
    {
        [Header("UI Elements")]
        [SerializeField]
        private Image Image_CharacterPortrait;
        [SerializeField]
        private Image LockIcon;
        [SerializeField]
        private Image HighlightIcon;

        // Does not update from character data.
        public string CharacterId;
        
        [SerializeField]
        private TMP_Text[] PlayerText;

        /// <summary>
        /// Null until a lookup runs; a failed lookup sets it back to null.
        /// </summary>
        public EHCharacterData CachedCharacterData { get; private set; } = null;

        protected void Awake()
        {
            Image_CharacterPortrait.color = new Color(0.8f, 0.8f, 0.8f);
        }

        protected override void Start()
        {
            base.Start();
            // Loads data only when CharacterId was set on the object; icons without one wait for
            // an explicit UpdateCharacterData call.
            if (!string.IsNullOrEmpty(CharacterId))
            {
                UpdateCharacterData(CharacterId);
            }
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            if (!Application.isEditor)
            {
                return;
            }

            if (string.IsNullOrEmpty(CharacterId))
            {
                return;
            }

            // Capitalizes the first letter and appends "Icon", so an id "abc" names the object
            // "AbcIcon".
            name = $"{char.ToUpper(CharacterId[0])}{CharacterId.Substring(1)}Icon";
        }

        public override void OnSelected()
        {
        }

        public override void OnDeselected()
        {
        }

        public void UpdateCharacterData(string CharacterId)
        {
            // Without a game instance or data table, the icon keeps its previous portrait and
            // cached data.
            if (EHGameInstance.Instance && EHGameInstance.Instance.DataTableManager != null)
            {
                CachedCharacterData = EHGameInstance.Instance.DataTableManager.GetCharacterDataById(CharacterId);
                if (CachedCharacterData != null)
                {
                   Image_CharacterPortrait.sprite = CachedCharacterData.CharacterIcon;
                   // Locked characters show the lock icon unless Training mode is selected, which
                   // unlocks every character.
                   SetIsLocked(CachedCharacterData.IsLocked && !EHGameInstance.Instance.IsGameModeTypeSelected(EGameModeType.Training));
                }
            }
        }

        private void SetIsLocked(bool IsLocked)
        {
            LockIcon.gameObject.SetActive(IsLocked);
        }

        public void OnCharacterSelectPlayerIndex(int PlayerIndex)
        {
            // PlayerIndex indexes PlayerText directly, so it must be less than the array length.
            PlayerText[PlayerIndex].gameObject.SetActive(true);
            Image_CharacterPortrait.color = new Color(1, 1, 1, 1);
            HighlightIcon.gameObject.SetActive(true);
        }

        public void OnCharacterDeselectPlayerIndex(int PlayerIndex)
        {
            PlayerText[PlayerIndex].gameObject.SetActive(false);

            // Leaves the highlight on while any other player's label is still active: if players 0
            // and 1 are on this icon and player 0 deselects, label 1 is still on and the method
            // returns here.
            foreach(TMP_Text Text in PlayerText)
            {
                if (Text.gameObject.activeSelf == true)
                {
                    return;
                }
            }

            Image_CharacterPortrait.color = new Color(0.65f, 0.65f, 0.65f);
            HighlightIcon.gameObject.SetActive(false);
        }
    }
}

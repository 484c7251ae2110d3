/*
 * Shows one player's animated character preview. UpdateCharacterPreview looks up the character,
 * plays its idle animation state and sizes the sprite, then remembers the id.
 * SetCharacterColorPalette applies a palette to that remembered character, so it has an effect
 * only after a successful UpdateCharacterPreview. Awake fetches the components from this object,
 * and the sprite from its children.
 */
using System;
using UnityEngine;
using VeldeTra.ProjectHolo;

namespace VeldeTra.ProjectHolo.UI
{
    public class EHCharacterPreview : MonoBehaviour
    {
        private const string IdleTag = "_Idle";
        private const string SelectedTag = "_Selected";
        private const string CharacterSelectScreenId = "SelectionScreen";

        private Animator PreviewAnimator;
        private AudioSource PreviewAudioSource;
        private EHCharacterPalette CharacterPalette;

        [SerializeField]
        private int playerIndex;
        public int PlayerIndex => playerIndex;

        [SerializeField]
        private string DefaultId;
        /// <summary>
        /// Set only after a successful lookup, so an invalid id leaves the previous character in
        /// place.
        /// </summary>
        private string CurrentCharacterId;

        private SpriteRenderer PreviewSprite;

        private void Awake()
        {
            PreviewAnimator = GetComponent<Animator>();
            CharacterPalette = GetComponent<EHCharacterPalette>();
            PreviewAudioSource = GetComponent<AudioSource>();
            PreviewSprite = GetComponentInChildren<SpriteRenderer>();
        }

        private void Start()
        {
        }

        public void UpdateCharacterPreview(string CharacterId)
        {
            EHCharacterData CharacterData = EHGameInstance.Instance.DataTableManager.GetCharacterDataById(CharacterId);
            if (CharacterData == null)
            {
                Debug.LogWarning($"Invalid Character Id: {CharacterId}");
                return;
            }

            CurrentCharacterId = CharacterId;

            // The animator state name is the id plus "_Idle", e.g. "abc_Idle"; the animator is
            // optional.
            PreviewAnimator?.Play($"{CharacterId}{IdleTag}");

            // Keeps the current facing: a mirrored sprite (x scale -1) stays mirrored, and for
            // "kiara" becomes (-1.2, 1.2, 1).
            float xScale = Mathf.Sign(PreviewSprite.transform.localScale.x);
            Vector3 scale = CharacterId == "kiara" ? new Vector3(xScale * 1.2f, 1.2f, 1f) : new Vector3(xScale, 1f, 1f);
            PreviewSprite.transform.localScale = scale;
        }

        public void SetCharacterColorPalette(int Index)
        {
            // Returns quietly when the stored id has no data, so palette changes are ignored.
            EHCharacterData CharacterData = EHGameInstance.Instance.DataTableManager.GetCharacterDataById(CurrentCharacterId);
            if (CharacterData == null)
            {
                return;
            }

            CharacterPalette?.AssignColorPalette(CharacterData.Id, Index);
        }

        public void PlayVoiceLine()
        {
        }

        public void StopVoiceLine()
        {
            PreviewAudioSource.Stop();
        }
    }
}

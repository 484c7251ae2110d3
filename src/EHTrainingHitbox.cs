/*
 * Draws a colored sprite over one EHHitbox in training mode, copying the hitbox's local position
 * and scale each LateUpdate while keeping the sprite upright. Hitboxes and hurtboxes get their own
 * colors and sorting orders. A hurtbox of a playable character turns the hitstun color while a
 * hitstun effect is active, and reverts when the effect is removed or the character resets. The
 * overlay is visible only when both the training hitbox setting is on and the hitbox is active,
 * which is rechecked on option changes and hitbox enable events.
 */
using VeldeTra.ProjectHolo;
using UnityEngine;

public class EHTrainingHitbox : MonoBehaviour
{
    [SerializeField]
    private Color HitboxColor;

    [SerializeField]
    private Color HurtboxColor;

    [SerializeField]
    private Color HitstunColor;

    private SpriteRenderer HitboxSprite;
    private EHHitbox AssociatedHitbox;

    private void Awake()
    {
        HitboxSprite = GetComponent<SpriteRenderer>();

        EHGameUserSettings gameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
        gameUserSettings.OnTrainingOptionsChanged += UpdateTrainingHitboxEnabled;
    }

    private void OnDestroy()
    {
        if (!EHGameInstance.Instance) {
            return;
        }

        EHGameUserSettings gameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
        if (gameUserSettings != null)
        {
            gameUserSettings.OnTrainingOptionsChanged -= UpdateTrainingHitboxEnabled;
        }
    }

    void LateUpdate()
    {
        transform.localPosition = AssociatedHitbox.transform.localPosition;
        
        // World rotation is reset every frame so the overlay stays axis-aligned even if a parent
        // rotates.
        transform.rotation = Quaternion.identity;

        var localScale = AssociatedHitbox.transform.localScale;
        // The sprite size follows the hitbox's local scale, so a hitbox scaled 2 by 1 draws a 2 by
        // 1 sprite.
        HitboxSprite.size = new Vector2(localScale.x, localScale.y);
    }

    public void InitializeTrainingHitbox(EHHitbox Hitbox)
    {
        AssociatedHitbox = Hitbox;
        AssociatedHitbox.OnHitboxEnabled += OnHitboxEnabled;
        HitboxSprite.color = Hitbox.HitboxType == EHHitbox.EHitboxType.Hitbox ? HitboxColor : HurtboxColor;
        // Hitboxes sort at 10, above hurtboxes at 9, so attack boxes draw over hurtboxes where
        // they overlap.
        HitboxSprite.sortingOrder = Hitbox.HitboxType == EHHitbox.EHitboxType.Hitbox ? 10 : 9;

        // Only playable-character owners feed the hitstun coloring; other owners keep their base
        // color.
        if (AssociatedHitbox.CachedHitboxComponent.GetActorOwner() is EHPlayableCharacter associatedCharacter) 
        {
            associatedCharacter.EffectManagerComponent.r_OnEffectAdded += OnHitstunApplied;
            associatedCharacter.EffectManagerComponent.r_OnEffectRemoved += OnHitstunRemoved;

            associatedCharacter.OnCharacterResetEvent += OnResetEvent;
        }
    }

    /// <summary>
    /// The enabled flag is ignored; visibility is recomputed from the hitbox's activeSelf instead.
    /// </summary>
    void OnHitboxEnabled(bool IsEnabled)
    {
        UpdateTrainingHitboxEnabled();
    }

    void UpdateTrainingHitboxEnabled()
    {
        bool showTrainingHitbox = EHGameInstance.Instance.GetGameUserSettings().GetShowTrainingHitboxes() && AssociatedHitbox.gameObject.activeSelf;
        gameObject.SetActive(showTrainingHitbox);
    }

    /// <summary>
    /// Hitstun coloring applies only to hurtboxes; hitboxes keep their color.
    /// </summary>
    void OnHitstunApplied(EEffectType EffectType)
    {
        if (EffectType != EEffectType.HitStun)
        {
            return;
        }

        if (AssociatedHitbox.HitboxType != EHHitbox.EHitboxType.Hurtbox)
        {
            return;
        }

        HitboxSprite.color = HitstunColor;
    }

    void OnHitstunRemoved(EEffectType EffectType) 
    {
        if (EffectType != EEffectType.HitStun)
        {
            return;
        }

        if (AssociatedHitbox.HitboxType != EHHitbox.EHitboxType.Hurtbox)
        {
            return;
        }

        HitboxSprite.color = HurtboxColor;
    }

    /// <summary>
    /// Restores the hurtbox color on a character reset, even if no hitstun removal event arrives.
    /// </summary>
    void OnResetEvent() 
    {
        if (AssociatedHitbox.HitboxType != EHHitbox.EHitboxType.Hurtbox)
        {
            return;
        }

        HitboxSprite.color = HurtboxColor;
    }
}

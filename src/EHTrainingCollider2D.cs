/*
 * Draws a training-mode overlay for a box collider. Each LateUpdate moves and sizes its sprite to
 * the collider's rect, and its GameObject is shown or hidden whenever the training options change.
 */
using UnityEngine;
using VeldeTra.ProjectHolo.Physics;

public class EHTrainingCollider2D : MonoBehaviour
{
    private SpriteRenderer ColliderHitboxRenderer;
    private EHBoxCollider2D AssociateCollider;

    private void Awake()
    {
        ColliderHitboxRenderer = GetComponent<SpriteRenderer>();

        EHGameUserSettings gameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
        gameUserSettings.OnTrainingOptionsChanged += OnTrainingHitboxEnabled;

        // Draws above the hitbox (10) and hurtbox (9) overlays.
        ColliderHitboxRenderer.sortingOrder = 11;
    }

    private void OnDestroy()
    {
        // The game instance may already be gone during teardown, so unsubscribing is skipped in
        // that case.
        if (!EHGameInstance.Instance) {
            return;
        }

        EHGameUserSettings gameUserSettings = EHGameInstance.Instance.GetGameUserSettings();
        if (gameUserSettings != null) 
        {
            gameUserSettings.OnTrainingOptionsChanged -= OnTrainingHitboxEnabled;
        }
    }

    /// <summary>
    /// Needs InitializeTrainingCollider to have run first; the collider is supplied from outside
    /// rather than found on this object.
    /// </summary>
    private void LateUpdate()
    {
        transform.position = AssociateCollider.r_BoxRect.GetCenterPoint();
        ColliderHitboxRenderer.size = AssociateCollider.r_BoxRect.RectSize;
    }

    public void InitializeTrainingCollider(EHBoxCollider2D Collider)
    {
        AssociateCollider = Collider;
    }

    /// <summary>
    /// Deactivating this object also stops LateUpdate until a later options change turns it back
    /// on.
    /// </summary>
    private void OnTrainingHitboxEnabled()
    {
        bool showTrainingHitboxes = EHGameInstance.Instance.GetGameUserSettings().GetShowTrainingHitboxes();
        gameObject.SetActive(showTrainingHitboxes);
    }
}

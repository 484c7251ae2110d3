/*
 * Draws an outline copy of the owning actor's sprite and, when ShowFadedAfterEffect is set, two
 * fading copies that trail behind the actor. The trail takes a snapshot of the actor's sprite,
 * position and scale every DelayBetweenSprites frames. The effect ends once the actor's animation
 * id differs from the one seen at start. The renderers are instantiated once in Awake during play
 * and reused: OnBeginEffect shows and places them, OnEndEffect hides them and detaches the
 * outline, and OnDestroy destroys them. Snapshots are copied into the state holder on save, so a
 * reload can put each trailing copy back where it was. InitializeEffect must precede OnBeginEffect
 * because it caches the actor's sprite renderer and state machine.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VeldeTra.ProjectHolo;

[CreateAssetMenu(fileName = "SpecialEffect", menuName = "GameplayEffects/SpecialEffect", order = 1)]
public class EHSpecialEffect : EHEffect
{
    [SerializeField]
    private Material OutlineMat;
    [SerializeField]
    private int DelayBetweenSprites = 10;
    [SerializeField]
    private Material SolidColorMat;
    [SerializeField]
    private SpriteRenderer SpriteRef;
    /// <summary>
    /// Scene instances owned by this effect and kept outside the state holder; they exist only if
    /// Awake ran in play mode.
    /// </summary>
    private SpriteRenderer OutlineSprite;
    private List<SpriteRenderer> AfterEffectSprites;
    [SerializeField]
    private bool ShowFadedAfterEffect;
    [SerializeField]
    private Color OutlineColor;
    /// <summary>
    /// One snapshot of the actor, used to place one trailing sprite.
    /// </summary>
    struct FAfterEffectTrailingData
    {
        public FVector2 LocalScale;
        public FVector2 Position;
        public Sprite Sprite;
    }

    private SpecialEffectStateHolder specialEffectStateHolder;
    private SpriteRenderer AssociatedSpriteRenderer { get => specialEffectStateHolder.AssociatedSpriteRenderer;
        set => specialEffectStateHolder.AssociatedSpriteRenderer = value;
    }

    private EHStateMachine CachedAnimator { get => specialEffectStateHolder.CachedStateMachine;
        set => specialEffectStateHolder.CachedStateMachine = value;
    }
    private int CachedStateId { get => specialEffectStateHolder.CachedStateId;
        set => specialEffectStateHolder.CachedStateId = value;
    }

    /// <summary>
    /// Starts empty, so when the trail is off, Array.Fill and SaveStateHolder work on zero
    /// elements; otherwise its length equals the number of trailing sprites.
    /// </summary>
    private FAfterEffectTrailingData[] r_AfterEffectTrailingData = Array.Empty<FAfterEffectTrailingData>();
    private bool r_IsActive {
        get => specialEffectStateHolder.IsActive;
        set => specialEffectStateHolder.IsActive = value;
    }
    private int r_CurrentSpriteIndex {
        get => specialEffectStateHolder.CurrentSpriteIndex;
        set => specialEffectStateHolder.CurrentSpriteIndex = value;
    }

    private class SpecialEffectStateHolder : EffectStateHolder
    {
        public SpriteRenderer AssociatedSpriteRenderer;
        public EHStateMachine CachedStateMachine;
        public int CachedStateId;
        public FAfterEffectTrailingData[] AfterEffectTrailingData;
        public int CurrentSpriteIndex;
        public bool IsActive;
    }
    protected override void Awake()
    {
        base.Awake();

        // Outside play mode no renderers are made and AfterEffectSprites stays null, which the
        // other methods do not check.
        if (Application.isPlaying)
        {
            InitializeSpritesForSpecial();
        }

        specialEffectStateHolder = EffectSaveState as SpecialEffectStateHolder;
    }

    private void InitializeSpritesForSpecial()
    {
        AfterEffectSprites = new List<SpriteRenderer>();

        if (ShowFadedAfterEffect)
        {
            // The alpha below is 1 - (1 + i) * 0.25, giving 0.75 for the first copy and 0.5 for
            // the second.
            int NumberOfAfterEffects = 2;

            for (int i = 0; i < NumberOfAfterEffects; i++)
            {
                AfterEffectSprites.Add(Instantiate(SpriteRef));
                AfterEffectSprites[i].sortingOrder = 1;

                AfterEffectSprites[i].material = SolidColorMat;
                // Reading Renderer.material returns a per-renderer material instance, so each copy
                // gets its own alpha without changing SolidColorMat itself.
                AfterEffectSprites[i].material.SetColor("_Color", new Color(0.0f, 1.0f, 1.0f, 1.0f - (1 + i) * 0.25f));
            }

            r_AfterEffectTrailingData = new FAfterEffectTrailingData[AfterEffectSprites.Count];
        }

        OutlineSprite = Instantiate(SpriteRef);
        OutlineSprite.material = OutlineMat;
    }

    public override void InitializeEffect(EHEffectManagerComponent EffectManagerComponent)
    {
        base.InitializeEffect(EffectManagerComponent);
        AssociatedSpriteRenderer = EffectManagerComponent.GetAssociatedActor().SpriteComponent;
        CachedAnimator = EffectManagerComponent.GetAssociatedActor().ActorStateMachine;
        FAfterEffectTrailingData InitializedData = new FAfterEffectTrailingData()
        {
            LocalScale = EffectManagerComponent.GetActorLocalScale(),
            Position = EffectManagerComponent.GetActorPosition(),
            Sprite = AssociatedSpriteRenderer.sprite
        };

        // Only the trailing copies take flipX here; the outline takes it in OnBeginEffect.
        foreach(var AfterEffectSprite in AfterEffectSprites)
        {
            AfterEffectSprite.flipX = AssociatedSpriteRenderer.flipX;
        }

        // Every slot starts as the same snapshot, so a save made before the first trail update
        // still holds valid data.
        Array.Fill<FAfterEffectTrailingData>(r_AfterEffectTrailingData, InitializedData);
    }

    public override void TickEffect()
    {
        // Checked before base.TickEffect, so removal is flagged on the same tick that the
        // animation changes.
        if(CachedStateId != CachedAnimator.GetCurrentAnimationId())
        {
            r_ReadyToRemove = true;
        }

        base.TickEffect();

        // The counter is tested and then incremented, so with a delay of 10, updates happen when
        // it reads 0, 10, 20 and so on. It advances even when the trail is off.
        if(r_FramesPassed++ % DelayBetweenSprites == 0 && ShowFadedAfterEffect)
        {
            UpdateNextTrailingEffectSprite();
        }

        // The outline follows the actor's frame on every tick, while the trail changes only on its
        // interval.
        OutlineSprite.sprite = AssociatedSpriteRenderer.sprite;
    }

    /// <summary>
    /// Trailing copies are overwritten in turn: the index picks the oldest slot, fills it with the
    /// actor's current snapshot and then wraps, so two copies hold the last two snapshots.
    /// </summary>
    private void UpdateNextTrailingEffectSprite()
    {
        FAfterEffectTrailingData NextTrailingData = new FAfterEffectTrailingData()
        {
            LocalScale = r_EffectManagerComponent.GetActorLocalScale(),
            Position = r_EffectManagerComponent.GetActorPosition(),
            Sprite = AssociatedSpriteRenderer.sprite
        };

        SpriteRenderer CurrentSpriteRenderer = AfterEffectSprites[r_CurrentSpriteIndex];
        CurrentSpriteRenderer.sprite = NextTrailingData.Sprite;
        CurrentSpriteRenderer.transform.position = NextTrailingData.Position;
        CurrentSpriteRenderer.transform.localScale = NextTrailingData.LocalScale;

        r_AfterEffectTrailingData[r_CurrentSpriteIndex++] = NextTrailingData;

        // Example: with two sprites, index 1 becomes 2 after the post-increment and wraps to 0
        // here.
        r_CurrentSpriteIndex %= AfterEffectSprites.Count;
    }

    public override void OnBeginEffect()
    {
        base.OnBeginEffect();

        r_IsActive = true;

        // TickEffect compares against this id to tell when the animation has moved on.
        CachedStateId = CachedAnimator.GetCurrentAnimationId();

        FAfterEffectTrailingData InitializedData = new FAfterEffectTrailingData()
        {
            LocalScale = r_EffectManagerComponent.GetActorLocalScale(),
            Position = r_EffectManagerComponent.GetActorPosition(),
            Sprite = AssociatedSpriteRenderer.sprite
        };

        // Every trailing copy starts on the actor, so none shows a stale spot from an earlier run.
        foreach (var Sprite in AfterEffectSprites)
        {
            Sprite.gameObject.SetActive(true);
            Sprite.sprite = InitializedData.Sprite;
            Sprite.transform.position = InitializedData.Position;
            Sprite.transform.localScale = InitializedData.LocalScale;
        }

        OutlineSprite.gameObject.SetActive(true);
        OutlineSprite.sortingOrder = 1;
        OutlineSprite.flipX = AssociatedSpriteRenderer.flipX;
        // Parenting with a zero local position and unit local scale lets the outline follow the
        // actor's transform without being placed each tick.
        OutlineSprite.transform.SetParent(r_EffectManagerComponent.GetAssociatedActor().transform);
        OutlineSprite.transform.localPosition = FVector2.Zero;
        OutlineSprite.transform.localScale = Vector3.one;
        OutlineSprite.sprite = InitializedData.Sprite;
        r_CurrentSpriteIndex = 0;
    }

    public override void OnEndEffect()
    {
        base.OnEndEffect();

        r_IsActive = false;

        if (ShowFadedAfterEffect)
        {
            for (int i = 0; i < AfterEffectSprites.Count; i++)
            {
                AfterEffectSprites[i].gameObject.SetActive(false);
            }
        }

        OutlineSprite.gameObject.SetActive(false);
        // Detaching leaves the hidden outline out of the actor's hierarchy, so only OnDestroy
        // removes it.
        OutlineSprite.transform.SetParent(null);
    }

    private void OnDestroy()
    {
        foreach(var DestroyedSprite in AfterEffectSprites)
        {
            // Unity's overloaded bool check skips renderers that are already destroyed.
            if(DestroyedSprite)
            {
                Destroy(DestroyedSprite.gameObject);
            }
        }

        if(OutlineSprite)
        {
            Destroy(OutlineSprite.gameObject);
        }

    }

    protected override EffectStateHolder CreateNewEffectSaveState()
    {
        return new SpecialEffectStateHolder();
    }

    public override EHStateHolder SaveStateHolder()
    {
        // A new array on each save keeps later trail updates out of a saved snapshot; while
        // inactive it stays default-filled.
        FAfterEffectTrailingData[] TrailingData = new FAfterEffectTrailingData[r_AfterEffectTrailingData.Length];

        if(r_IsActive)
        {
            Array.Copy(r_AfterEffectTrailingData, TrailingData, r_AfterEffectTrailingData.Length);
        }

        specialEffectStateHolder.AfterEffectTrailingData = TrailingData;
        return base.SaveStateHolder();
    }

    public override void LoadStateHolder(EHStateHolder ReloadState)
    {
        base.LoadStateHolder(ReloadState);

        specialEffectStateHolder = ReloadState as SpecialEffectStateHolder;

        // The loaded array is used by index against AfterEffectSprites, so its length has to match
        // the number of trailing copies.
        r_AfterEffectTrailingData = specialEffectStateHolder.AfterEffectTrailingData;

        for (int i = 0; i < AfterEffectSprites.Count; i++)
        {
            var ReferencedEffectToLoad = AfterEffectSprites[i];
            // Visibility follows the restored IsActive value, undoing any show or hide that
            // happened after the save.
            ReferencedEffectToLoad.gameObject.SetActive(r_IsActive);

            if(r_IsActive)
            {
                var CurrentTrailInfo = r_AfterEffectTrailingData[i];

                // flipX comes from the actor's current renderer because the snapshot holds no
                // flip.
                ReferencedEffectToLoad.flipX = AssociatedSpriteRenderer.flipX;
                ReferencedEffectToLoad.sprite = CurrentTrailInfo.Sprite;
                ReferencedEffectToLoad.transform.position = CurrentTrailInfo.Position;
                ReferencedEffectToLoad.transform.localScale = CurrentTrailInfo.LocalScale;
            }
        }

        OutlineSprite.gameObject.SetActive(r_IsActive);

        if(r_IsActive)
        {
            // Parenting is redone here as in OnBeginEffect, since the outline may have been
            // detached by an OnEndEffect after the save.
            OutlineSprite.transform.SetParent(r_EffectManagerComponent.GetAssociatedActor().transform);
            OutlineSprite.transform.localPosition = Vector3.zero;
            OutlineSprite.flipX = AssociatedSpriteRenderer.flipX;
        }

        else
        {
            OutlineSprite.transform.SetParent(null);
        }
    }
}

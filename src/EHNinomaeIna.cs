using VeldeTra.ProjectHolo.Core;
using VeldeTra.ProjectHolo.Effects;
using UnityEngine;

public class EHNinomaeIna : EHPlayableCharacter
{
    [SerializeField] private int MaxPortals = 2;
    [SerializeField] private int MaxTakos = 2;
    
    [SerializeField] private EHInaTentacleEffect LightTentacleEffect;
    [SerializeField] private EHInaTentacleEffect MedTentacleEffect;
    [SerializeField] private EHInaTentacleEffect EXTentacleEffect;
    
    [SerializeField] private EHEffect SuperAttackEffect;
    
    /** State Holder for Ina. Is a Pseudo C# "Struct" */
    private class InaStateHolder : PlayableCharacterStateHolder
    {
        public EHInaPortal[] Portals;
        public EHTako[] Takos;
        
        public int CurrentTakoIndex;
        public int CurrentPortalIndex;
    }

    private InaStateHolder inaStateHolder;

    private EHInaPortal[] r_Portals;
    private EHTako[] r_Takos;
    
    /** Index meant to be overwritten on next AddTako. Will increment to next potential index each time AddTako is called */
    private int r_CurrentTakoIndex
    {
        get { return inaStateHolder.CurrentTakoIndex; }
        set { inaStateHolder.CurrentTakoIndex = value; }
    }

    private int r_CurrentPortalIndex
    {
        get { return inaStateHolder.CurrentPortalIndex; }
        set { inaStateHolder.CurrentPortalIndex = value; }
    }
    
    protected override void Awake()
    {
        base.Awake();
        inaStateHolder = actorStateHolder as InaStateHolder;
        
        r_Portals = new EHInaPortal[MaxPortals];
        r_Takos = new EHTako[MaxTakos];
    }

    protected override SceneComponentState InitializeActorStateHolder()
    {
        return new InaStateHolder();
    }
    
    /** Animation Notify. Whenever we begin special attack, ensure dash is forced removed */
    public void OnInaStartSpecialAttack()
    {
        EffectManagerComponent.RemoveEffectByType(EEffectType.Dash);
        ActorPhysics.r_Velocity = VeldeTra.ProjectHolo.FVector2.Zero;
    }

    
    /**
     *  Note: If we reach beyond capacity, we will destroy most recent tako.
     * We do this because we want to allow players to be able to come back towards the area */
    public void AddTako(EHTako Tako)
    {
        /** If max takos, Remove Tako occupying index */
        if (r_Takos[r_CurrentTakoIndex] != null)
        {
            RemoveTako(r_Takos[r_CurrentTakoIndex]);
        }
        
        r_Takos[r_CurrentTakoIndex++] = Tako;
        r_CurrentTakoIndex %= r_Takos.Length;
    }

    /** Do not keep to increment on tako removal. We will reassign to the position where tako existed
     * If we cannot find array of takos, then it is more of an indication that we are destroying it because its at max.
     * In this case, we will continue to retain current index */
    public void RemoveTako(EHTako Tako)
    {
        if (!Tako)
        {
            return;
        }
        
        for (int i = 0; i < r_Takos.Length; ++i)
        {
            if (r_Takos[i] == Tako)
            {
                r_CurrentTakoIndex = i;
                r_Takos[i].SetReadyToAttack();
                r_Takos[i] = null;
                return;
            }
        }
    }

    /**
     * When we reach max limit, We will delete most recent portal if we reach index 1.
     * This is since we want to allow our player to reference any portals previously set.
     * If max portals, Destroy portal occupying index */
    public void AddPortal(EHInaPortal Portal)
    {
        /** If we are at max, remove TOP PORTAL */
        if (r_Portals[r_CurrentPortalIndex] != null)
        {
            RemovePortal(r_Portals[r_CurrentPortalIndex]);
        }
        
        r_Portals[r_CurrentPortalIndex++] = Portal;
        r_CurrentPortalIndex %= r_Portals.Length;
    }

    /** Do not keep to increment on portal removal. We will reassign to the position where portal existed
     * If we cannot find array of portal, then it is more of an indication that we are destroying it because its at max.
     * In this case, we will continue to retain current index */
    public void RemovePortal(EHInaPortal Portal)
    {
        if (!Portal)
        {
            return;
        }
        
        for (int i = 0; i < r_Portals.Length; ++i)
        {
            if (r_Portals[i] == Portal)
            {
                r_CurrentPortalIndex = i;
                r_Portals[i].BeginDestroyPortal();
                r_Portals[i] = null;
                return;
            }
        }
    }

    /** Called from animation notify to explode all portals at once */
    public void OnExplodeAllPortals()
    {
        for (int i = 0; i < r_Portals.Length; ++i)
        {
            /** If Is Installed in the world */
            r_Portals[i]?.BeginExplodePortal();
            r_Portals[i] = null;
        }
        r_CurrentPortalIndex = 0;
    }

    public void OnBeginInaSuper()
    {
        EHPlayerState PlayerState = CharacterController.PlayerState;
        if (PlayerState && !PlayerState.AttemptUseMeter(2))
        {
            Debug.LogWarning("Not Enough Meter to consume. How did you make it here");
            return;
        }
        EHEffect SuperEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect<EHEffect>(SuperAttackEffect);
        EffectManagerComponent.ApplyEffect(SuperEffect);

        ActorPhysics.r_Velocity = VeldeTra.ProjectHolo.FVector2.Zero;
    }
    
    /** Animation Notifer */
    public void OnInaTentacleAttackLight()
    {
        EHEffect TentacleEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect<EHInaTentacleEffect>(LightTentacleEffect);
        EffectManagerComponent.ApplyEffect(TentacleEffect);
    }
    
    public void OnInaTentacleAttackMedium()
    {
        EHEffect TentacleEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect<EHInaTentacleEffect>(MedTentacleEffect);
        EffectManagerComponent.ApplyEffect(TentacleEffect);
    }
    
    public void OnInaTentacleAttackEX()
    {
        EHEffect TentacleEffect = EHGameInstance.Instance.SpawnPoolManager.SpawnEffect<EHInaTentacleEffect>(EXTentacleEffect);
        EffectManagerComponent.ApplyEffect(TentacleEffect);
    }

    /** Serialization should be done here:
     *
     *
     * 1) Serialize Takos. We want to ensure we save our places here for when we rewind since we don't want to lose
     * our places to when we could place a tako
     *
     * 2) Serialize Portals. We want to ensure we save our spots here as well to when we portal to
     *
     * By default, the data from PlayableCharacter StateHolder is also saved
     */
    public override EHStateHolder SaveStateHolder()
    {
        inaStateHolder.Portals = new EHInaPortal[MaxPortals];
        inaStateHolder.Takos = new EHTako[MaxTakos];

        
        for (int i = 0; i < r_Portals.Length; ++i)
        {
            inaStateHolder.Portals[i] = r_Portals[i];
        }

        for (int i = 0; i < r_Takos.Length; ++i)
        {
            inaStateHolder.Takos[i] = r_Takos[i];
        }
        return base.SaveStateHolder();
    }

    public override void LoadStateHolder(EHStateHolder ReloadedState)
    {
        base .LoadStateHolder(ReloadedState);
        inaStateHolder = ReloadedState as InaStateHolder;
        
        /** Gather from our passed state holder */
        r_Portals = inaStateHolder.Portals;
        r_Takos = inaStateHolder.Takos;
    }
}

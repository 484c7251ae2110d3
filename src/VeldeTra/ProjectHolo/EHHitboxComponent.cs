/*
 * Gathers one actor's hitboxes and hurtboxes and decides when its hitboxes strike another
 * component's hurtboxes. Awake collects every child EHHitbox for position updates, inactive ones
 * included. It also creates one set per box type; EHHitbox.OnEnable and OnDisable fill and empty
 * those sets as boxes switch on and off. CheckHitboxComponentCollision reports at most one hit per
 * enemy component through OnHitboxEntered. The enemy stays in AttackedHitboxComponents until the
 * last active hitbox is removed. SaveStateHolder and LoadStateHolder snapshot and restore that hit
 * list together with the callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace VeldeTra.ProjectHolo
{
    public class EHHitboxComponent : EHActorComponent, ISerializable
    {
        /// <summary>
        /// Snapshot of the mutable hit-tracking state, handed out by SaveStateHolder and taken back
        /// by LoadStateHolder.
        /// </summary>
        private class HitboxComponentStateHolder : EHStateHolder
        {
            public UnityAction<EHHitbox, EHHitbox> OnHitboxEntered;
            public List<EHHitboxComponent> AttackedHitboxComponents;
        }

        [SerializeField] 
        [Tooltip("Mark this true, if you do not want hitboxes to interact with friendly owners")] 
        private bool IgnoreFriendlyOwner = false;

        public EHDamageableComponent DamageableComponent { get; private set; }

        /// <summary>
        /// Holds only currently enabled boxes, grouped by type; HitboxList, by contrast, holds
        /// every child box whether enabled or not.
        /// </summary>
        private Dictionary<EHHitbox.EHitboxType, HashSet<EHHitbox>> HitboxDictionary = new Dictionary<EHHitbox.EHitboxType, HashSet<EHHitbox>>();
        /// <summary>
        /// Enemy components already struck by the current attack; this stops one attack from
        /// reporting the same enemy again on later ticks.
        /// </summary>
        private List<EHHitboxComponent> AttackedHitboxComponents = new List<EHHitboxComponent>();

        public UnityAction<EHHitbox, EHHitbox> OnHitboxEntered;

        private HitboxComponentStateHolder hitboxComponentStateHolder;

        private EHHitbox[] HitboxList = null;

        protected override void Awake()
        {
            base.Awake();

            // Passing true includes inactive children, so boxes enabled later still get their
            // rectangles updated.
            HitboxList = GetComponentsInChildren<EHHitbox>(true);

            // AddHitbox and RemoveHitbox index the dictionary without checking for the key, so
            // every real type needs its set before they run.
            for (int i = 0; i < (int)EHHitbox.EHitboxType.Size; i++)
            {
                HitboxDictionary.Add((EHHitbox.EHitboxType)i, new HashSet<EHHitbox>());
            }

            DamageableComponent = GetComponent<EHDamageableComponent>();

            hitboxComponentStateHolder = new HitboxComponentStateHolder();
        }

        /// <summary>
        /// Only boxes active in the hierarchy are refreshed; inactive ones keep stale rectangles
        /// but are also absent from the type sets.
        /// </summary>
        public void UpdateHitboxComponent()
        {
            foreach (var hitbox in HitboxList)
            {
                if (hitbox.gameObject.activeInHierarchy)
                {
                    hitbox.UpdateHitbox();
                }
            }
        }

        /// <summary>
        /// Tests one direction only, our hitboxes against their hurtboxes; EHHitboxManager calls it
        /// once each way per pair.
        /// </summary>
        public void CheckHitboxComponentCollision(EHHitboxComponent EnemyHitboxComponent)
        {
            if (AttackedHitboxComponents.Contains(EnemyHitboxComponent))
            {
                return;
            }

            EHHitbox ourHitbox;
            EHHitbox otherHurtbox;
            if (IsAttackingHitboxComponent(EnemyHitboxComponent, out ourHitbox, out otherHurtbox))
            {
                AttackedHitboxComponents.Add(EnemyHitboxComponent);
                OnHitboxEntered?.Invoke(ourHitbox, otherHurtbox);
            }
        }

        /// <summary>
        /// Stops at the first overlapping pair found; HashSet order is unspecified, so when several
        /// boxes overlap, which pair is reported is not fixed.
        /// </summary>
        public bool IsAttackingHitboxComponent(EHHitboxComponent EnemyHitboxComponent, out EHHitbox OurHitbox, out EHHitbox OtherHurtbox)
        {
            OurHitbox = OtherHurtbox = null;

            // With IgnoreFriendlyOwner set, components whose GetActorOwner matches ours never
            // count as hit.
            if (EnemyHitboxComponent == null ||
                (IgnoreFriendlyOwner && EnemyHitboxComponent.GetActorOwner() == GetActorOwner()))
            {
                return false;
            }

            var hurtboxList = EnemyHitboxComponent.HitboxDictionary[EHHitbox.EHitboxType.Hurtbox];

            foreach (var hitbox in HitboxDictionary[EHHitbox.EHitboxType.Hitbox])
            {
                foreach (var hurtbox in hurtboxList)
                {
                    if (hitbox.IsHitboxOverlapping(hurtbox))
                    {
                        OurHitbox = hitbox;
                        OtherHurtbox = hurtbox;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the live set, not a copy; null is only possible for a key never created, such as
        /// Size.
        /// </summary>
        public HashSet<EHHitbox> GetHitboxesOfType(EHHitbox.EHitboxType HitboxType)
        {
            if (HitboxDictionary.ContainsKey(HitboxType))
            {
                return HitboxDictionary[HitboxType];
            }

            return null;
        }

        public void AddHitbox(EHHitbox Hitbox)
        {
            if (!Hitbox)
            {
                Debug.LogWarning("The hitbox being added to our component was invalid.");
            }

            // HashSet.Add returns false for a box already present, so registering twice logs a
            // warning instead of storing a duplicate.
            if (!HitboxDictionary[Hitbox.HitboxType].Add(Hitbox))
            {
                Debug.LogWarning("This Hitbox was already added to our set");
            }
        }

        public void RemoveHitbox(EHHitbox Hitbox)
        {
            // The set is chosen by the box's current type, so a type change while registered
            // leaves the box in its old set and this lookup misses it.
            if (!HitboxDictionary[Hitbox.HitboxType].Remove(Hitbox))
            {
                Debug.LogWarning("Could not remove hitbox. Perhaps you changed the hitbox type without using SetHitboxType");
            }
            else if (Hitbox.HitboxType == EHHitbox.EHitboxType.Hitbox && HitboxDictionary[Hitbox.HitboxType].Count == 0)
            {
                // We've hit something and are completely done with this hitbox attack. Clear out hit results.
                AttackedHitboxComponents.Clear();
            }
        }

        public EHStateHolder SaveStateHolder()
        {
            // The list is copied so later hits don't alter the snapshot, but the same holder
            // object is reused, so each save overwrites what earlier saves returned.
            hitboxComponentStateHolder.AttackedHitboxComponents = new List<EHHitboxComponent>(AttackedHitboxComponents);
            hitboxComponentStateHolder.OnHitboxEntered = OnHitboxEntered;
            return hitboxComponentStateHolder;
        }

        public void LoadStateHolder(EHStateHolder ReloadState)
        {
            // ReloadState must be a holder from SaveStateHolder; its list is adopted without
            // copying, so hits recorded after loading change that holder's list.
            hitboxComponentStateHolder = ReloadState as HitboxComponentStateHolder;
            AttackedHitboxComponents = hitboxComponentStateHolder.AttackedHitboxComponents;
            OnHitboxEntered = hitboxComponentStateHolder.OnHitboxEntered;
        }
    }
}

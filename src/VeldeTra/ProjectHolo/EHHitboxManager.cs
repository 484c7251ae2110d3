/*
 * Runs hit detection every tick across all registered hitbox components. TickManager first
 * refreshes every component's box rectangles, then tests each unordered pair of components in both
 * directions. Because of that order, no test compares a fresh rectangle with one left over from
 * the previous tick. Components join and leave through AddHitboxComponent and
 * RemoveHitboxComponent. SaveStateHolder and LoadStateHolder snapshot and restore the component
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VeldeTra.ProjectHolo
{
    public class EHHitboxManager : EHBaseGameManager, ISerializable
    {
        struct FHitboxInteraction
        {
            public EHHitbox[] Hitboxes;
        }

        private class HitboxManagerStateHolder : EHStateHolder
        {
            public List<EHHitboxComponent> HitboxComponentList;
        }

        private List<EHHitboxComponent> HitboxComponentList = new List<EHHitboxComponent>();

        private HitboxManagerStateHolder hitboxManagerStateHolder;

        /// <summary>
        /// The state holder is created here, so Initialize must run before SaveStateHolder is
        /// called.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            hitboxManagerStateHolder = new HitboxManagerStateHolder();
        }

        public override void TickManager()
        {
            base.TickManager();

            foreach (var hitboxComponent in HitboxComponentList)
            {
                hitboxComponent.UpdateHitboxComponent();
            }

            // With three components, the pairs are (0,1), (0,2) and (1,2), each tested both ways,
            // for six calls; fewer than two components skips the loops.
            for (int x = 0; x < HitboxComponentList.Count - 1; x++)
            {
                for (int y = x + 1; y < HitboxComponentList.Count; y++)
                {
                    HitboxComponentList[x].CheckHitboxComponentCollision(HitboxComponentList[y]);
                    HitboxComponentList[y].CheckHitboxComponentCollision(HitboxComponentList[x]);
                }
            }
        }

        public void AddHitboxComponent(EHHitboxComponent HitboxComponent)
        {
            if (HitboxComponent == null)
            {
                Debug.LogWarning("Trying to add a Hitbox Component that was null or destroyed");
                return;
            }

            // Contains is a linear scan, so a duplicate is refused with a warning instead of being
            // ticked twice.
            if (HitboxComponentList.Contains(HitboxComponent))
            {
                Debug.LogWarning("Hitbox component has already been added to the hitbox manager. Perhaps we are reinitializing somewhere?");
                return;
            }

            HitboxComponentList.Add(HitboxComponent);
        }

        public void RemoveHitboxComponent(EHHitboxComponent HitboxComponent)
        {
            if (HitboxComponent == null)
            {
                Debug.LogWarning("Hitbox Component was null");
                return;
            }

            // A missing component only logs a warning; List.Remove on an absent item changes
            // nothing.
            if (!HitboxComponentList.Contains(HitboxComponent))
            {
                Debug.LogWarning("Hitbox component was not found in this list. Perhaps you already removed it");
            }

            HitboxComponentList.Remove(HitboxComponent);
        }

        public EHStateHolder SaveStateHolder()
        {
            // The list is copied, so components added or removed after saving don't alter the
            // snapshot.
            hitboxManagerStateHolder.HitboxComponentList = new List<EHHitboxComponent>(HitboxComponentList);
            return hitboxManagerStateHolder;
        }

        public void LoadStateHolder(EHStateHolder ReloadState)
        {
            // ReloadState must come from SaveStateHolder; its list is used directly as the live
            // list, with no copy.
            hitboxManagerStateHolder = ReloadState as HitboxManagerStateHolder;
            HitboxComponentList = hitboxManagerStateHolder.HitboxComponentList;
        }
    }
}

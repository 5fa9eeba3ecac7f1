/*
 * Tracks the largest mothership size among the player's unlocked special items and reports it to
 * subscribers once a nonzero size is known. After dependencies are injected, it waits for the
 * special item list, then hooks the unlocked-items data so that a full scan runs on load and a
 * single-item check runs on each unlock. Both checks raise the size through the shared delegate
 * and then reset it to a no-op. Handlers added after a size is known are called at once instead of
 * being stored.
 */
using Svelto.IoC;
using System;
using System.Collections.Generic;

namespace Mothership
{
    sealed class MothershipSelector : IInitialize
    {
        [Inject] public SpecialItems specialItems { private get; set; }
        [Inject] public IUnlockedItemsData unlockedItems { private get; set; }

        public void AddOnUseLargeMothership(Action<uint> action)
        {
            // A nonzero size means the delegate has already fired and been cleared, so a stored
            // handler would never run; the handler is called directly instead.
            if (_largeMothershipSize != 0)
            {
                action(_largeMothershipSize);
                return;
            }

            OnUseLargeMothership += action;
        }

        public void RemoveOnUseLargeMothership(Action<uint> action)
        {
            OnUseLargeMothership -= action;
        }

        public void OnDependenciesInjected()
        {
            specialItems.RunWhenSpecialItemListReady(
                () =>
                {
                    // The hooks are installed only after the special item list is ready, because
                    // both checks read specialItemKeys and the item sizes.
                    unlockedItems.RunWhenUnlockedItemsLoaded = CheckForLargeMothership;
                    unlockedItems.RunWhenItemUnlocked = CheckForLargeMothership;
                });
        }

        void CheckForLargeMothership()
        {
            // Full scan: for example, unlocked items with sizes 2 and 5 give largestSize 5. If no
            // special item is unlocked, it stays 0 and nothing is raised.
            uint largestSize = 0;
            List<uint> specialItemKeys = specialItems.specialItemKeys;
            for (int i = 0; i < specialItemKeys.Count; i++)
            {
                uint itemKey = specialItemKeys[i];
                if (unlockedItems.IsSpecialItemUnlocked(itemKey))
                {
                    uint size = specialItems.GetMoterhshipSize(itemKey);
                    if (size > largestSize)
                    {
                        largestSize = size;
                    }
                }
            }

            if (largestSize != 0)
            {
                _largeMothershipSize = largestSize;
                OnUseLargeMothership(_largeMothershipSize);
                // Clearing after firing means each stored handler runs once; later increases
                // invoke only the empty handler.
                OnUseLargeMothership = (a) => { };
            }
        }

        /// <summary>
        /// Per-unlock path: takes this item's size only when it exceeds the largest size already
        /// found.
        /// </summary>
        void CheckForLargeMothership(uint id)
        {
            if (unlockedItems.IsSpecialItemUnlocked(id))
            {
                uint size = specialItems.GetMoterhshipSize(id);
                if (size > _largeMothershipSize)
                {
                    _largeMothershipSize = size;
                    OnUseLargeMothership(_largeMothershipSize);
                    OnUseLargeMothership = (a) => { };
                }
            }
        }

        /// <summary>
        /// Zero means no size has been found yet, and AddOnUseLargeMothership relies on this to
        /// choose between storing and calling a handler.
        /// </summary>
        uint _largeMothershipSize;
        Action<uint> OnUseLargeMothership = (a) => { };
    }
}

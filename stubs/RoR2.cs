// Stand-in for the game's own assembly, which no registry serves: the catalogs, the run's
// artifact state, inventories and pickups, with just the members the plug-in calls and the few a
// host needs to register items, enable an artifact and fire the game's load. The hooked methods
// run through the handlers in On.RoR2 (Hooks.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public static class Language
    {
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        // An unknown token shows as itself, so a missing string is visible.
        public static string GetString(string token)
        {
            return strings.TryGetValue(token, out string text) ? text : token;
        }

        public static void SetString(string token, string text)
        {
            strings[token] = text;
        }
    }

    public class ArtifactDef : ScriptableObject
    {
        public string cachedName;
        public string nameToken;
        public string descriptionToken;
        public Sprite smallIconSelectedSprite;
        public Sprite smallIconDeselectedSprite;
    }

    public static class ArtifactCatalog
    {
        private static readonly List<ArtifactDef> artifactDefs = new List<ArtifactDef>();

        public static int artifactCount => artifactDefs.Count;

        public static bool Add(ArtifactDef artifactDef)
        {
            if (artifactDef == null || artifactDefs.Contains(artifactDef))
            {
                return false;
            }

            artifactDefs.Add(artifactDef);
            return true;
        }

        // The last added wins, so a host finds the def of the plug-in it loaded last.
        public static ArtifactDef FindArtifactDef(string cachedName)
        {
            return artifactDefs.FindLast(def => def.cachedName == cachedName);
        }
    }

    public static class RoR2Application
    {
        public static Action onLoad;
    }

    public class RunArtifactManager
    {
        private readonly HashSet<ArtifactDef> enabledArtifacts = new HashSet<ArtifactDef>();

        // Set by the host for the length of a run; null outside one.
        public static RunArtifactManager instance;

        public bool IsArtifactEnabled(ArtifactDef artifactDef)
        {
            return artifactDef != null && enabledArtifacts.Contains(artifactDef);
        }

        public void SetArtifactEnabled(ArtifactDef artifactDef, bool enabled)
        {
            if (enabled)
            {
                enabledArtifacts.Add(artifactDef);
            }
            else
            {
                enabledArtifacts.Remove(artifactDef);
            }
        }
    }

    public enum ItemIndex
    {
        None = -1
    }

    public enum ItemTier
    {
        Tier1,
        Tier2,
        Tier3,
        Lunar,
        Boss,
        NoTier,
        VoidTier1,
        VoidTier2,
        VoidTier3,
        VoidBoss
    }

    public class ItemDef : ScriptableObject
    {
        public ItemIndex itemIndex = ItemIndex.None;
        public ItemTier tier;
        public bool hidden;
        public string nameToken;
    }

    public static class ItemCatalog
    {
        private static ItemDef[] itemDefs = new ItemDef[0];

        // Each def's index is its place in the list, as the game assigns them on load.
        public static void SetItemDefs(ItemDef[] newItemDefs)
        {
            itemDefs = newItemDefs;
            for (int i = 0; i < itemDefs.Length; i++)
            {
                itemDefs[i].itemIndex = (ItemIndex)i;
            }
        }

        public static ItemDef GetItemDef(ItemIndex itemIndex)
        {
            return itemIndex >= 0 && (int)itemIndex < itemDefs.Length ? itemDefs[(int)itemIndex] : null;
        }

        public static ItemIndex FindItemIndex(string name)
        {
            ItemDef itemDef = Array.Find(itemDefs, def => def.name == name);
            return itemDef == null ? ItemIndex.None : itemDef.itemIndex;
        }
    }

    public struct PickupIndex
    {
        public int value;
    }

    public class PickupDef
    {
        public ItemIndex itemIndex = ItemIndex.None;
    }

    public static class PickupCatalog
    {
        // Only item pickups exist here, so a pickup's value is its item's index.
        public static PickupIndex FindPickupIndex(ItemIndex itemIndex)
        {
            return new PickupIndex { value = (int)itemIndex };
        }

        public static PickupDef GetPickupDef(PickupIndex pickupIndex)
        {
            ItemDef itemDef = ItemCatalog.GetItemDef((ItemIndex)pickupIndex.value);
            return itemDef == null ? null : new PickupDef { itemIndex = itemDef.itemIndex };
        }
    }

    public class Inventory
    {
        private readonly Dictionary<ItemIndex, int> permanentCounts = new Dictionary<ItemIndex, int>();
        private readonly Dictionary<ItemIndex, float> temporaryCounts = new Dictionary<ItemIndex, float>();

        public void GiveItem(ItemIndex itemIndex, int count)
        {
            On.RoR2.Inventory.Run_GiveItem_ItemIndex_int((self, index, amount) => self.GiveItemPermanent(index, amount), this, itemIndex, count);
        }

        // The def overload hands on to the index overload, so both pass that overload's hooks.
        public void GiveItem(ItemDef itemDef, int count)
        {
            On.RoR2.Inventory.Run_GiveItem_ItemDef_int((self, def, amount) => self.GiveItem(def.itemIndex, amount), this, itemDef, count);
        }

        public void GiveItemTemp(ItemIndex itemIndex, float countToAdd)
        {
            On.RoR2.Inventory.Run_GiveItemTemp(
                (self, index, amount) => self.temporaryCounts[index] = self.temporaryCounts.GetValueOrDefault(index) + amount,
                this,
                itemIndex,
                countToAdd
            );
        }

        public void GiveItemPermanent(ItemIndex itemIndex, int count)
        {
            permanentCounts[itemIndex] = GetItemCountPermanent(itemIndex) + count;
        }

        public int GetItemCountPermanent(ItemIndex itemIndex)
        {
            return permanentCounts.GetValueOrDefault(itemIndex);
        }

        // Whole temporary items only: a fraction counts once it adds up to one.
        public int GetItemCountEffective(ItemIndex itemIndex)
        {
            return GetItemCountPermanent(itemIndex) + (int)temporaryCounts.GetValueOrDefault(itemIndex);
        }
    }

    public class CharacterBody
    {
        public Inventory inventory;
    }

    public class GenericPickupController
    {
        public PickupIndex pickupIndex;

        // The controller's own grant gives one of the pickup's item.
        public void AttemptGrant(CharacterBody body)
        {
            On.RoR2.GenericPickupController.Run_AttemptGrant(
                (self, grantee) =>
                {
                    PickupDef pickupDef = PickupCatalog.GetPickupDef(self.pickupIndex);
                    if (grantee != null && grantee.inventory != null && pickupDef != null)
                    {
                        grantee.inventory.GiveItemPermanent(pickupDef.itemIndex, 1);
                    }
                },
                this,
                body
            );
        }
    }
}

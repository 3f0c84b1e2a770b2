/*
 * Registers an Artifact of Exponents for Risk of Rain 2 and hooks item grants so that a single
 * grant raises the stack to the next value of a configured curve (Off, Linear, Sqrt or
 * Exponential), capped by a maximum. Awake binds the config, registers the artifact and then
 * installs the hooks. The ItemDef grant is routed into the ItemIndex handler. That handler and the
 * temporary-grant handler measure the current stack, ask GetNextTargetStack for a target and give
 * orig the difference. AttemptGrant works after the fact, topping up any pickup that ended short
 * of its target. All hooks share one static flag that makes grants the mod issues itself pass
 * through unscaled.
 */
using BepInEx;
using BepInEx.Configuration;
using R2API;
using R2API.ContentManagement;
using RoR2;
using System;
using System.IO;
using UnityEngine;

namespace ExponentialItemsReloaded
{
    /// <summary>
    /// Selects how GetNextTargetStack derives the next stack; any value outside these four falls to
    /// the exponential branch through its default case.
    /// </summary>
    public enum StackingMode
    {
        Off,
        Linear,
        Sqrt,
        Exponential
    }

    /// <summary>
    /// Both R2API modules are hard dependencies: LanguageAPI supplies the artifact's text tokens
    /// and ContentAddition registers its definition.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency("com.bepis.r2api.content_management", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("com.bepis.r2api.language", BepInDependency.DependencyFlags.HardDependency)]
    public class ExponentialItemsReloadedPlugin : BaseUnityPlugin
    {
        public const string PluginGUID = "com.pelvedor.exponentialitemsreloaded";
        public const string PluginName = "ExponentialItemsReloaded";
        public const string PluginVersion = "2.0.0";

        /// <summary>
        /// Set once by RegisterArtifact; while it is null both ShouldApply filters return false, so
        /// no grant is altered.
        /// </summary>
        private static ArtifactDef exponentialArtifactDef;

        /// <summary>
        /// When true, stacking also needs a live RunArtifactManager with this artifact enabled, so
        /// outside a run grants stay vanilla.
        /// </summary>
        private static ConfigEntry<bool> requireArtifactEnabled;

        /// <summary>
        /// Stacking settings are read on every grant rather than cached. GetNextTargetStack clamps
        /// them: multiplier to at least 1, sqrt factor to at least 0.1, cap to at least 1, base to
        /// at least 2.
        /// </summary>
        private static ConfigEntry<StackingMode> stackingMode;
        private static ConfigEntry<int> linearMultiplier;
        private static ConfigEntry<float> sqrtFactor;
        private static ConfigEntry<int> maxStack;
        private static ConfigEntry<int> baseSize;

        /// <summary>
        /// Tier filters read by IsAllowedByTierConfig; a tier it does not list is allowed.
        /// </summary>
        private static ConfigEntry<bool> affectTier1;
        private static ConfigEntry<bool> affectTier2;
        private static ConfigEntry<bool> affectTier3;
        private static ConfigEntry<bool> affectBoss;
        private static ConfigEntry<bool> affectLunar;
        private static ConfigEntry<bool> affectVoid;
        private static ConfigEntry<bool> affectTierless;
        /// <summary>
        /// For temporary items this is the only item filter: both ShouldApplyItem and
        /// ShouldApplyTemporaryGrant decide them by this flag and skip the tier filters.
        /// </summary>
        private static ConfigEntry<bool> affectTemporaryItems;
        private static ConfigEntry<bool> affectEquipment;

        /// <summary>
        /// Read at every LogDebug call; LogTempGrant ignores it.
        /// </summary>
        private static ConfigEntry<bool> debugLogging;
        private static ConfigEntry<bool> debugLogArtifactList;

        /// <summary>
        /// Re-entrancy guard shared by all hooks. It is set while the mod performs its own enlarged
        /// grant and cleared in a finally, so a hook reached during that grant passes the count
        /// through instead of stacking again. It is one static value, not one per inventory.
        /// </summary>
        private static bool suppressExponentialHook;

        /// <summary>
        /// Config entries are bound before the artifact and hooks exist, because every hook reads
        /// them and a null entry would throw.
        /// </summary>
        public void Awake()
        {
            requireArtifactEnabled = Config.Bind(
                "General",
                "Require Artifact Enabled",
                true,
                "If true, custom stacking only applies while Artifact of Exponents is enabled. If false, the mod is always active."
            );

            stackingMode = Config.Bind(
                "General",
                "Stacking Mode",
                StackingMode.Sqrt,
                "Stacking calculation mode: Off (Vanilla 1x), Linear (y = M*x), Sqrt (sublinear root curve, great for Huntress/Attack Speed), or Exponential (original 2^n)."
            );

            linearMultiplier = Config.Bind(
                "General",
                "Linear Multiplier",
                2,
                "Multiplier for Linear mode (e.g. 2 gives 2x stacks: 2, 4, 6, 8...)."
            );

            sqrtFactor = Config.Bind(
                "General",
                "Sqrt Factor",
                2.2f,
                "Sublinear bonus factor for Sqrt mode (e.g. 2.2 gives 3, 5, 7, 8, 10, 11, 13...)."
            );

            maxStack = Config.Bind(
                "General",
                "Max Stack Size",
                4096,
                "Maximum item stack count this mod will try to reach."
            );

            baseSize = Config.Bind(
                "General",
                "Base Size",
                2,
                "Exponential base. 2 gives 1,2,4,8... 3 gives 1,3,9,27..."
            );

            affectTier1 = Config.Bind("Item Filters", "Affect White Items", true, "Allows common/white items to stack with the chosen mode.");
            affectTier2 = Config.Bind("Item Filters", "Affect Green Items", true, "Allows uncommon/green items to stack with the chosen mode.");
            affectTier3 = Config.Bind("Item Filters", "Affect Red Items", true, "Allows legendary/red items to stack with the chosen mode.");
            affectBoss = Config.Bind("Item Filters", "Affect Boss Items", true, "Allows boss/yellow items to stack with the chosen mode.");
            affectLunar = Config.Bind("Item Filters", "Affect Lunar Items", true, "Allows lunar items to stack with the chosen mode.");
            affectVoid = Config.Bind("Item Filters", "Affect Void Items", true, "Allows void items to stack with the chosen mode.");
            affectTierless = Config.Bind("Item Filters", "Affect Tierless Items", false, "Allows tierless/hidden/internal items to stack. Usually safer off.");
            affectTemporaryItems = Config.Bind("Item Filters", "Affect Temporary Items", false, "Allows temporary items to stack with the chosen mode.");
            affectEquipment = Config.Bind("Item Filters", "Affect Equipment", false, "Reserved safety option.");

            debugLogging = Config.Bind(
                "Debug",
                "Enable Debug Logging",
                false,
                "Logs item stack changes when the mod applies custom stacking."
            );

            debugLogArtifactList = Config.Bind(
                "Debug",
                "Log Artifact List On Load",
                false,
                "Logs every loaded artifact on game load."
            );

            // Runs before the hooks are installed so exponentialArtifactDef is already set when
            // the first grant is checked.
            RegisterArtifact();

            On.RoR2.Inventory.GiveItem_ItemIndex_int += Inventory_GiveItem_ItemIndex_int;
            // The ItemDef overload is funneled into the ItemIndex handler so both overloads share
            // one stacking path.
            On.RoR2.Inventory.GiveItem_ItemDef_int += Inventory_GiveItem_ItemDef_int;
            On.RoR2.Inventory.GiveItemTemp += Inventory_GiveItemTemp;
            // Pickups get a second chance here: AttemptGrant tops up a stack that the inner grant
            // left below the target.
            On.RoR2.GenericPickupController.AttemptGrant += GenericPickupController_AttemptGrant;
            On.RoR2.CharacterBody.RecalculateStats += CharacterBody_RecalculateStats;

            Logger.LogInfo($"{PluginName} v{PluginVersion} loaded (Mode: {stackingMode.Value}). Artifact registered: {exponentialArtifactDef != null}");

            if (debugLogArtifactList.Value)
            {
                // The option is read once at startup. The handler logs through LogDebug, so it
                // prints only when debug logging is also on.
                RoR2Application.onLoad += LogLoadedArtifacts;
            }
        }

        /// <summary>
        /// Adds the name and description tokens and registers the artifact definition; an icon
        /// field stays unset when its image cannot be loaded.
        /// </summary>
        private void RegisterArtifact()
        {
            LanguageAPI.Add("ARTIFACT_EXPONENTIALITEMS_NAME", "Artifact of Exponents");
            LanguageAPI.Add(
                "ARTIFACT_EXPONENTIALITEMS_DESC",
                "Items stack with advanced scaling (Linear, Sqrt, or Exponential) instead of one at a time."
            );

            exponentialArtifactDef = ScriptableObject.CreateInstance<ArtifactDef>();
            exponentialArtifactDef.cachedName = "ExponentialItems";
            exponentialArtifactDef.nameToken = "ARTIFACT_EXPONENTIALITEMS_NAME";
            exponentialArtifactDef.descriptionToken = "ARTIFACT_EXPONENTIALITEMS_DESC";

            Sprite selectedSprite = LoadSprite("icon_selected.png");
            Sprite deselectedSprite = LoadSprite("icon_deselected.png");

            if (selectedSprite != null)
            {
                exponentialArtifactDef.smallIconSelectedSprite = selectedSprite;
            }

            if (deselectedSprite != null)
            {
                exponentialArtifactDef.smallIconDeselectedSprite = deselectedSprite;
            }

            ContentAddition.AddArtifactDef(exponentialArtifactDef);
        }

        /// <summary>
        /// Builds a sprite from a PNG in the plugin DLL's folder. Returns null with a warning when
        /// the file is missing, or with an error when reading or creating it throws.
        /// </summary>
        private Sprite LoadSprite(string fileName)
        {
            string dllPath = Info.Location;
            string folderPath = Path.GetDirectoryName(dllPath);
            string fullPath = Path.Combine(folderPath, fileName);

            if (!File.Exists(fullPath))
            {
                Logger.LogWarning("Icon file not found: " + fullPath);
                return null;
            }

            try
            {
                byte[] fileData = File.ReadAllBytes(fullPath);
                // The 2x2 size is a placeholder; LoadImage resizes the texture to the image's own
                // dimensions, which the Rect below then covers.
                Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                tex.LoadImage(fileData);
                tex.name = Path.GetFileNameWithoutExtension(fileName);

                // Pivot at the centre, 100 pixels per world unit.
                return Sprite.Create(
                    tex,
                    new Rect(0, 0, tex.width, tex.height),
                    new Vector2(0.5f, 0.5f),
                    100f
                );
            }
            catch (Exception ex)
            {
                Logger.LogError($"Failed to load icon {fileName}: {ex}");
                return null;
            }
        }

        /// <summary>
        /// Core stacking path for item grants. A grant of count 1 that passes the filters is
        /// replaced by one grant of target - current, so the stack lands exactly on the next curve
        /// value. For example, Linear with multiplier 2 and current 4 grants 2, ending at 6. Every
        /// other grant reaches orig unchanged.
        /// </summary>
        private void Inventory_GiveItem_ItemIndex_int(
            On.RoR2.Inventory.orig_GiveItem_ItemIndex_int orig,
            Inventory self,
            ItemIndex itemIndex,
            int count
        )
        {
            // Set just before orig runs, so the catch below never grants a second time.
            bool origCalled = false;

            try
            {
                if (suppressExponentialHook || !ShouldApply(self, itemIndex, count))
                {
                    origCalled = true;
                    orig(self, itemIndex, count);
                    return;
                }

                // Temporary items are measured by effective count and all others by permanent
                // count, as chosen by GetCurrentStackForExponential.
                int current = GetCurrentStackForExponential(self, itemIndex);
                int target = GetNextTargetStack(current);

                // Reached when current is at or above the cap, where GetNextTargetStack returns
                // current; the grant then proceeds with the caller's count.
                if (target <= current)
                {
                    origCalled = true;
                    orig(self, itemIndex, count);
                    return;
                }

                int amountToGive = Math.Max(1, target - current);

                LogDebug($"GiveItem {itemIndex}: current={current}, target={target}, adding={amountToGive}");

                // Any hook reached inside orig now sees the flag and passes its grant through
                // instead of stacking again.
                suppressExponentialHook = true;

                try
                {
                    origCalled = true;
                    orig(self, itemIndex, amountToGive);
                }
                finally
                {
                    suppressExponentialHook = false;
                }
            }
            catch (Exception e) when (!origCalled)
            {
                // On an error before the grant the caller still receives its original count, so a
                // failure never loses the pickup. An error from orig itself reaches the caller as
                // it would without this hook.
                Logger.LogError(e);
                orig(self, itemIndex, count);
            }
        }

        /// <summary>
        /// Wraps orig in a lambda that calls the ItemDef original with the captured itemDef; the
        /// lambda ignores its index argument because that index is itemDef.itemIndex. A null
        /// itemDef goes straight to orig, since its itemIndex cannot be read.
        /// </summary>
        private void Inventory_GiveItem_ItemDef_int(
            On.RoR2.Inventory.orig_GiveItem_ItemDef_int orig,
            Inventory self,
            ItemDef itemDef,
            int count
        )
        {
            if (itemDef == null)
            {
                orig(self, itemDef, count);
                return;
            }

            Inventory_GiveItem_ItemIndex_int(
                (inventory, index, itemCount) => orig(inventory, itemDef, itemCount),
                self,
                itemDef.itemIndex,
                count
            );
        }

        /// <summary>
        /// Stacking path for fractional temporary grants. Unlike the ItemIndex handler it accepts
        /// any positive count, and it uses only the temporary-item filter, never the tier filters.
        /// </summary>
        private void Inventory_GiveItemTemp(
            On.RoR2.Inventory.orig_GiveItemTemp orig,
            Inventory self,
            ItemIndex itemIndex,
            float countToAdd
        )
        {
            // Set just before orig runs, so the catch below never adds the stacks a second time.
            bool origCalled = false;

            try
            {
                if (suppressExponentialHook || countToAdd <= 0f)
                {
                    origCalled = true;
                    orig(self, itemIndex, countToAdd);
                    return;
                }

                if (!ShouldApplyTemporaryGrant(self, itemIndex))
                {
                    origCalled = true;
                    orig(self, itemIndex, countToAdd);
                    return;
                }

                // Effective count is used so that temporary stacks already held count toward
                // choosing the target.
                int current = self.GetItemCountEffective(itemIndex);
                int target = GetNextTargetStack(current);

                if (target <= current)
                {
                    origCalled = true;
                    orig(self, itemIndex, countToAdd);
                    return;
                }

                // The grant never falls below what the caller asked for. With Exponential base 2,
                // current 3 and an incoming 0.5, the target is 4 and 1 is added; an incoming 3
                // would be added in full.
                float amountToGive = Math.Max(countToAdd, target - current);

                // Written to Unity's log on every enlarged temporary grant, whatever the debug
                // setting.
                LogTempGrant(
                    $"GiveItemTemp {itemIndex}: effectiveCurrent={current}, incoming={countToAdd}, target={target}, adding={amountToGive}"
                );

                suppressExponentialHook = true;

                try
                {
                    origCalled = true;
                    orig(self, itemIndex, amountToGive);
                }
                finally
                {
                    suppressExponentialHook = false;
                }
            }
            catch (Exception e) when (!origCalled)
            {
                Logger.LogError(e);
                orig(self, itemIndex, countToAdd);
            }
        }

        /// <summary>
        /// Post-pickup top-up. The stack is read before orig and again after; if the pickup raised
        /// it but it is still below the target computed from the before count, the difference is
        /// added. When the GiveItem hook already reached the target inside orig, target &lt;=
        /// afterPickup and nothing more is given.
        /// </summary>
        private void GenericPickupController_AttemptGrant(
            On.RoR2.GenericPickupController.orig_AttemptGrant orig,
            GenericPickupController self,
            CharacterBody body
        )
        {
            // The inventory and item index are resolved before orig because the before count has
            // to be taken ahead of the grant.
            Inventory inventory = body != null ? body.inventory : null;

            PickupDef pickupDef = PickupCatalog.GetPickupDef(self.pickupIndex);
            ItemIndex pickupItemIndex = pickupDef == null ? ItemIndex.None : pickupDef.itemIndex;

            int beforePickup = inventory != null && pickupItemIndex != ItemIndex.None
                ? GetCurrentStackForExponential(inventory, pickupItemIndex)
                : 0;

            // orig runs outside the try, so its exceptions reach the caller; only the top-up is
            // wrapped.
            orig(self, body);

            try
            {
                if (inventory == null || pickupItemIndex == ItemIndex.None)
                {
                    return;
                }

                if (suppressExponentialHook)
                {
                    return;
                }

                if (!ShouldApplyItem(inventory, pickupItemIndex))
                {
                    return;
                }

                int afterPickup = GetCurrentStackForExponential(inventory, pickupItemIndex);

                // No increase means this pickup added none of the item, so there is nothing to
                // scale.
                if (afterPickup <= beforePickup)
                {
                    return;
                }

                // The target comes from the before count, so the pickup's own stack counts toward
                // it. With Exponential base 2, before 4 and after 5, the target is 8 and 3 extra
                // are added.
                int target = GetNextTargetStack(beforePickup);

                if (target <= afterPickup)
                {
                    return;
                }

                int extra = target - afterPickup;

                LogDebug(
                    $"Pickup {pickupItemIndex}: before={beforePickup}, after={afterPickup}, target={target}, adding={extra}"
                );

                suppressExponentialHook = true;

                try
                {
                    GiveExtraStacksForExponential(inventory, pickupItemIndex, extra);
                }
                finally
                {
                    suppressExponentialHook = false;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
        }

        /// <summary>
        /// Calls orig and adds nothing.
        /// </summary>
        private void CharacterBody_RecalculateStats(
            On.RoR2.CharacterBody.orig_RecalculateStats orig,
            CharacterBody self
        )
        {
            orig(self);
        }

        /// <summary>
        /// Returns 0 for a null inventory or ItemIndex.None. Items judged temporary, hidden items
        /// included, are measured by effective count and the rest by permanent count.
        /// </summary>
        private static int GetCurrentStackForExponential(Inventory inventory, ItemIndex itemIndex)
        {
            if (inventory == null || itemIndex == ItemIndex.None)
            {
                return 0;
            }

            ItemDef itemDef = ItemCatalog.GetItemDef(itemIndex);

            if (IsTemporaryItem(itemDef))
            {
                return inventory.GetItemCountEffective(itemIndex);
            }

            return inventory.GetItemCountPermanent(itemIndex);
        }

        /// <summary>
        /// Adds stacks through the grant method that matches how GetCurrentStackForExponential
        /// measures the item: temporary for temporary items, permanent otherwise. A non-positive
        /// amount does nothing.
        /// </summary>
        private static void GiveExtraStacksForExponential(
            Inventory inventory,
            ItemIndex itemIndex,
            int amountToGive
        )
        {
            if (inventory == null || itemIndex == ItemIndex.None || amountToGive <= 0)
            {
                return;
            }

            ItemDef itemDef = ItemCatalog.GetItemDef(itemIndex);

            if (IsTemporaryItem(itemDef))
            {
                inventory.GiveItemTemp(itemIndex, amountToGive);
                return;
            }

            inventory.GiveItemPermanent(itemIndex, amountToGive);
        }

        /// <summary>
        /// Maps a current stack to the next stack the chosen mode wants, clamped to the cap. A
        /// negative current gives 1, and a current at or above the cap is returned unchanged, which
        /// callers treat as a grant to leave alone.
        /// </summary>
        private static int GetNextTargetStack(int current)
        {
            int cap = Math.Max(1, maxStack.Value);

            if (current < 0)
            {
                return 1;
            }

            if (current >= cap)
            {
                return current;
            }

            switch (stackingMode.Value)
            {
                case StackingMode.Off:
                    // Adds one, as a vanilla single pickup would; current is below the cap here,
                    // so no clamp is needed.
                    return current + 1;

                case StackingMode.Linear:
                {
                    int mult = Math.Max(1, linearMultiplier.Value);
                    return Math.Min(cap, current + mult);
                }

                // The curve maps a step s to s + round(factor * sqrt(s)). delta solves t*t +
                // factor*t = current for t = sqrt(s), so delta squared recovers the step that
                // current sits on, and clean is the step after it.
                case StackingMode.Sqrt:
                {
                    float factor = Math.Max(0.1f, sqrtFactor.Value);

                    if (current <= 0)
                    {
                        // From an empty stack with factor 2.2 the result is 1 + round(2.2) = 3.
                        return Math.Min(cap, 1 + (int)Math.Round(factor));
                    }

                    double delta = (-factor + Math.Sqrt(factor * factor + 4.0 * current)) / 2.0;
                    // Trace with factor 2.2 and current 5: delta = (-2.2 + sqrt(24.84)) / 2, about
                    // 1.39; delta squared is about 1.94 and rounds to 2; clean = 3; idealStack = 3
                    // + round(3.81) = 7.
                    int clean = Math.Max(1, (int)Math.Round(delta * delta)) + 1;
                    int idealStack = clean + (int)Math.Round(factor * Math.Sqrt(clean));

                    // The Max with current + 1 guarantees progress even when rounding puts
                    // idealStack at or below current.
                    return Math.Min(cap, Math.Max(current + 1, idealStack));
                }

                case StackingMode.Exponential:
                default:
                {
                    // Bases below 2 are raised to 2, since base 1 would never grow.
                    int exponentBase = Math.Max(2, baseSize.Value);

                    // Next power of the base strictly above current, found by whole-number
                    // multiplication so that no rounding lands on current itself. For example,
                    // base 2 with current=4 or 5 gives 8, and the empty stack gives 1. A long
                    // holds the last step past the cap without overflowing.
                    long next = 1;
                    while (next <= current)
                    {
                        next *= exponentBase;
                    }

                    return (int)Math.Min(cap, next);
                }
            }
        }

        /// <summary>
        /// Logs on every call, with no check of the debugLogging setting that LogDebug applies.
        /// </summary>
        private static void LogTempGrant(string message)
        {
            Debug.Log($"[{PluginName}] [TempGrant] {message}");
        }

        /// <summary>
        /// Filter for GiveItemTemp. It needs a valid inventory and index, a registered artifact,
        /// the artifact enabled when that is required, and the temporary-items option; tier filters
        /// are not consulted.
        /// </summary>
        private static bool ShouldApplyTemporaryGrant(Inventory self, ItemIndex itemIndex)
        {
            if (self == null || itemIndex == ItemIndex.None)
            {
                return false;
            }

            if (exponentialArtifactDef == null)
            {
                return false;
            }

            if (requireArtifactEnabled.Value)
            {
                if (RunArtifactManager.instance == null)
                {
                    return false;
                }

                if (!RunArtifactManager.instance.IsArtifactEnabled(exponentialArtifactDef))
                {
                    return false;
                }
            }

            if (!affectTemporaryItems.Value)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shared filter for permanent grants and pickups. Checks run in this order: valid inputs,
        /// registered artifact, artifact enabled when required, a known ItemDef, then the
        /// temporary, tier and tierless rules.
        /// </summary>
        private static bool ShouldApplyItem(Inventory self, ItemIndex itemIndex)
        {
            if (self == null || itemIndex == ItemIndex.None)
            {
                return false;
            }

            if (exponentialArtifactDef == null)
            {
                return false;
            }

            if (requireArtifactEnabled.Value)
            {
                if (RunArtifactManager.instance == null)
                {
                    return false;
                }

                if (!RunArtifactManager.instance.IsArtifactEnabled(exponentialArtifactDef))
                {
                    return false;
                }
            }

            ItemDef itemDef = ItemCatalog.GetItemDef(itemIndex);

            if (itemDef == null)
            {
                return false;
            }

            // Temporary items are decided by their own option alone. Because IsTemporaryItem also
            // matches hidden items, a hidden item is settled here and never reaches the tierless
            // check below.
            if (IsTemporaryItem(itemDef))
            {
                return affectTemporaryItems.Value;
            }

            if (!IsAllowedByTierConfig(itemDef))
            {
                return false;
            }

            if (!affectTierless.Value && IsTierlessOrHidden(itemDef))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only a grant of exactly one item is scaled; grants of any other count pass through
        /// unchanged.
        /// </summary>
        private static bool ShouldApply(Inventory self, ItemIndex itemIndex, int count)
        {
            if (count != 1)
            {
                return false;
            }

            return ShouldApplyItem(self, itemIndex);
        }

        /// <summary>
        /// Maps the item's tier to its filter. NoTier and any other tier not listed return true,
        /// leaving them to the tierless check.
        /// </summary>
        private static bool IsAllowedByTierConfig(ItemDef itemDef)
        {
            switch (itemDef.tier)
            {
                case ItemTier.Tier1:
                    return affectTier1.Value;

                case ItemTier.Tier2:
                    return affectTier2.Value;

                case ItemTier.Tier3:
                    return affectTier3.Value;

                case ItemTier.Boss:
                    return affectBoss.Value;

                case ItemTier.Lunar:
                    return affectLunar.Value;

                case ItemTier.VoidTier1:
                case ItemTier.VoidTier2:
                case ItemTier.VoidTier3:
                case ItemTier.VoidBoss:
                    return affectVoid.Value;

                default:
                    return true;
            }
        }

        /// <summary>
        /// True for NoTier or hidden items; ShouldApplyItem excludes these unless the tierless
        /// option is on.
        /// </summary>
        private static bool IsTierlessOrHidden(ItemDef itemDef)
        {
            if (itemDef.tier == ItemTier.NoTier)
            {
                return true;
            }

            if (itemDef.hidden)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Name-based test for temporary items that returns false for null. It is true when the
        /// tier's enum name contains Food or Temp, when the item's name or name token contains temp
        /// in any case, or when the item is hidden. Substring matching means any name containing
        /// temp counts.
        /// </summary>
        private static bool IsTemporaryItem(ItemDef itemDef)
        {
            if (itemDef == null)
            {
                return false;
            }

            string tierName = itemDef.tier.ToString();

            string itemName = itemDef.name ?? string.Empty;
            string nameToken = itemDef.nameToken ?? string.Empty;

            string lowerItemName = itemName.ToLowerInvariant();
            string lowerNameToken = nameToken.ToLowerInvariant();

            if (tierName.IndexOf("Food", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            if (tierName.IndexOf("Temp", StringComparison.OrdinalIgnoreCase) >= 0 ||
                tierName.IndexOf("Temporary", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            if (lowerItemName.Contains("temp") ||
                lowerItemName.Contains("temporary") ||
                lowerNameToken.Contains("temp") ||
                lowerNameToken.Contains("temporary"))
            {
                return true;
            }

            if (itemDef.hidden)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Subscribed to RoR2Application.onLoad only when the artifact-list option is set.
        /// </summary>
        private static void LogLoadedArtifacts()
        {
            LogDebug($"Total Artifacts Loaded: {ArtifactCatalog.artifactCount}");
        }

        /// <summary>
        /// The null check covers calls made before Awake has bound the entry.
        /// </summary>
        private static void LogDebug(string message)
        {
            if (debugLogging != null && debugLogging.Value)
            {
                Debug.Log($"[{PluginName}] {message}");
            }
        }
    }
}

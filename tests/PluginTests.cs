using System;
using System.IO;
using System.Linq;
using BepInEx;
using RoR2;
using UnityEngine;
using Xunit;

// The plug-in keeps its settings in statics, and the console is captured per test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExponentialItemsReloaded.Tests
{
    public class PluginTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "eir-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The real console is kept so that Dispose can put it back after output has been captured.
        /// </summary>
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter output = new StringWriter();
        private readonly Inventory inventory = new Inventory();
        private ArtifactDef artifact;

        public PluginTests()
        {
            Paths.ConfigPath = folder;
            Console.SetOut(output);
            // Earlier tests' plug-ins may have attached handlers to this static event, so it is
            // cleared to let only this test's plug-ins answer when it fires.
            RoR2Application.onLoad = null;
            // Registration order gives White 0, Green 1, Tierless 2, TempWhite 3 and Hidden 4; the
            // debug test expects "GiveItem 0" for White.
            ItemCatalog.SetItemDefs(new[]
            {
                Item("White", ItemTier.Tier1), Item("Green", ItemTier.Tier2), Item("Tierless", ItemTier.NoTier),
                Item("TempWhite", ItemTier.Tier1), Item("Hidden", ItemTier.Tier1, true),
            });
        }

        public void Dispose()
        {
            Console.SetOut(console);
            RunArtifactManager.instance = null;
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// This matches the path the stub plug-in base builds from Paths.ConfigPath and the GUID,
        /// so the text Load writes is exactly what the plug-in reads.
        /// </summary>
        private string ConfigFile => Path.Combine(folder, ExponentialItemsReloadedPlugin.PluginGUID + ".cfg");

        // As the game does: the user's config file, the loader's new plug-in and Awake, then a run.
        private void Load(string settings, bool artifactOn = true)
        {
            Directory.CreateDirectory(folder);
            // The settings have to be written before the plug-in is constructed, because the stub
            // config file reads the file only in its constructor.
            File.WriteAllText(ConfigFile, settings);
            new ExponentialItemsReloadedPlugin().Awake();
            // FindArtifactDef returns the def added last, so a second Load in the same test finds
            // the def from its own plug-in.
            artifact = ArtifactCatalog.FindArtifactDef("ExponentialItems");
            // A new manager means an artifact enabled by an earlier Load does not carry over.
            RunArtifactManager.instance = new RunArtifactManager();
            RunArtifactManager.instance.SetArtifactEnabled(artifact, artifactOn);
        }

        private static ItemDef Item(string name, ItemTier tier, bool hidden = false)
        {
            ItemDef itemDef = ScriptableObject.CreateInstance<ItemDef>();
            itemDef.name = name;
            itemDef.tier = tier;
            itemDef.hidden = hidden;
            return itemDef;
        }

        private static ItemIndex Index(string name) => ItemCatalog.FindItemIndex(name);

        /// <summary>
        /// Grants one item at a time and records the permanent count after each one; for example,
        /// Exponential with Base Size 2 gives 1, 2, 4, 8.
        /// </summary>
        private int[] SingleGrants(string item, int times)
        {
            return Enumerable.Range(0, times).Select(_ =>
            {
                inventory.GiveItem(Index(item), 1);
                return inventory.GetItemCountPermanent(Index(item));
            }).ToArray();
        }

        [Fact]
        public void Load_WritesEverySettingRegistersTheArtifactAndUsesEditedValues()
        {
            // An empty file leaves every setting at its default, and the stub then writes every
            // bound setting back into the file.
            Load(string.Empty);

            string written = File.ReadAllText(ConfigFile);
            // Each bound setting gets exactly one "# Default value:" line, so 17 such lines means
            // 17 settings were bound.
            Assert.Equal(17, written.Split('\n').Count(line => line.StartsWith("# Default value:")));
            Assert.Contains("Stacking Mode = Sqrt", written);
            Assert.Contains("Affect Tierless Items = false", written);
            Assert.Equal("Artifact of Exponents", Language.GetString(artifact.nameToken));
            Assert.Contains("[Info   :ExponentialItemsReloaded] ExponentialItemsReloaded v2.0.0 loaded (Mode: Sqrt). Artifact registered: True", output.ToString());
            Assert.DoesNotContain("Icon file not found", output.ToString());
            foreach (Sprite icon in new[] { artifact.smallIconSelectedSprite, artifact.smallIconDeselectedSprite })
            {
                Assert.Equal((64, 64), (icon.texture.width, icon.texture.height));
            }

            // Reloading with the edited text shows that a value changed in the file is used; the
            // default Linear multiplier yields 2 and then 4.
            Load(written.Replace("Stacking Mode = Sqrt", "Stacking Mode = Linear"));

            Assert.Contains("(Mode: Linear)", output.ToString());
            Assert.Equal(new[] { 2, 4 }, SingleGrants("White", 2));
        }

        [Theory]
        [InlineData("Stacking Mode = Sqrt\nSqrt Factor = 2.2", new[] { 3, 5, 7, 8, 10, 11, 13 })]
        [InlineData("Stacking Mode = Linear\nLinear Multiplier = 2", new[] { 2, 4, 6 })]
        [InlineData("Stacking Mode = Exponential\nBase Size = 2", new[] { 1, 2, 4, 8 })]
        [InlineData("Stacking Mode = Off", new[] { 1, 2, 3 })]
        [InlineData("Stacking Mode = Exponential\nBase Size = 3", new[] { 1, 3, 9, 27, 81, 243, 729 })]
        [InlineData("Stacking Mode = Exponential\nMax Stack Size = 5", new[] { 1, 2, 4, 5, 6, 7 })]
        // Settings below their floor are raised to it.
        [InlineData("Stacking Mode = Linear\nLinear Multiplier = 0", new[] { 1, 2 })]
        [InlineData("Stacking Mode = Exponential\nBase Size = 1", new[] { 1, 2, 4 })]
        [InlineData("Stacking Mode = Sqrt\nMax Stack Size = 0", new[] { 1, 2 })]
        public void SingleGrants_FollowTheStackingCurve(string settings, int[] expected)
        {
            // The text goes under a General header so that its keys land in the section the
            // plug-in binds them in.
            Load("[General]\n" + settings + "\n");

            Assert.Equal(expected, SingleGrants("White", expected.Length));
        }

        [Fact]
        public void Artifact_OffInTheRunGivesVanillaCountsUnlessNotRequired()
        {
            Load(string.Empty, artifactOn: false);
            Assert.Equal(new[] { 1, 2 }, SingleGrants("White", 2));

            // Counts continue from the 2 given above, and with the artifact not required, one
            // grant raises White straight to 5.
            Load("[General]\nRequire Artifact Enabled = false\n", artifactOn: false);
            Assert.Equal(new[] { 5 }, SingleGrants("White", 1));

            // Outside a run nothing is scaled while the artifact is required.
            Load(string.Empty);
            RunArtifactManager.instance = null;
            // This grant goes from 5 to 6, a plain increase of one.
            Assert.Equal(new[] { 6 }, SingleGrants("White", 1));
        }

        [Fact]
        public void Filters_LetFilteredTierlessAndMultiItemGrantsPassUnscaled()
        {
            Load("[Item Filters]\nAffect White Items = false\n");

            Assert.Equal(new[] { 1 }, SingleGrants("White", 1));
            // Tierless items are left alone by default, since Affect Tierless Items is written as
            // false.
            Assert.Equal(new[] { 1 }, SingleGrants("Tierless", 1));
            // A grant of two at once passes through unscaled even though Green is allowed.
            inventory.GiveItem(Index("Green"), 2);
            Assert.Equal(2, inventory.GetItemCountPermanent(Index("Green")));
        }

        [Fact]
        public void TemporaryItems_AreJudgedByTheirOwnFilterAlone()
        {
            // White's filter is off, yet TempWhite and even the hidden item are each raised to 3
            // by the temporary filter.
            Load("[Item Filters]\nAffect White Items = false\nAffect Temporary Items = true\n");
            Assert.Equal(new[] { 3 }, SingleGrants("TempWhite", 1));
            Assert.Equal(new[] { 3 }, SingleGrants("Hidden", 1));

            // With the defaults, the same TempWhite only goes up by one, from 3 to 4.
            Load(string.Empty);
            Assert.Equal(new[] { 4 }, SingleGrants("TempWhite", 1));
        }

        [Fact]
        public void GiveItemByDef_IsScaledOnce()
        {
            Load(string.Empty);

            // The def overload passes through the index overload's hooks as well, and this checks
            // that one grant of 1 ends at 3 rather than being scaled a second time.
            inventory.GiveItem(ItemCatalog.GetItemDef(Index("White")), 1);

            Assert.Equal(3, inventory.GetItemCountPermanent(Index("White")));
        }

        [Fact]
        public void GiveItemTemp_ReachesTheNextTargetByTheEffectiveCount()
        {
            Load("[Item Filters]\nAffect Temporary Items = true\n");
            ItemIndex white = Index("White");
            inventory.GiveItem(white, 1);

            // One temporary item lifts the effective count from 3 to the next target, 5, while the
            // permanent count stays at 3.
            inventory.GiveItemTemp(white, 1f);
            Assert.Equal(5, inventory.GetItemCountEffective(white));
            Assert.Equal(3, inventory.GetItemCountPermanent(white));

            // A zero amount leaves the effective count unchanged.
            inventory.GiveItemTemp(white, 0f);
            Assert.Equal(5, inventory.GetItemCountEffective(white));
        }

        // A grant that fails in the game after adding its items reaches the caller once.
        [Fact]
        public void FailingGrants_AreNotGivenAgain()
        {
            On.RoR2.Inventory.hook_GiveItem_ItemIndex_int failing = (orig, self, index, count) =>
            {
                orig(self, index, count);
                throw new InvalidOperationException();
            };
            On.RoR2.Inventory.hook_GiveItemTemp failingTemp = (orig, self, index, count) =>
            {
                orig(self, index, count);
                throw new InvalidOperationException();
            };
            // These hooks are attached before Load, so the plug-in's handlers, added later, wrap
            // them, and each failure arises after orig has already added the items.
            On.RoR2.Inventory.GiveItem_ItemIndex_int += failing;
            On.RoR2.Inventory.GiveItemTemp += failingTemp;
            try
            {
                Load("[Item Filters]\nAffect Temporary Items = true\n");

                Assert.Throws<InvalidOperationException>(() => inventory.GiveItem(Index("White"), 1));
                // A count of 3 shows the grant that threw was not repeated.
                Assert.Equal(3, inventory.GetItemCountPermanent(Index("White")));

                Assert.Throws<InvalidOperationException>(() => inventory.GiveItemTemp(Index("Green"), 1f));
                Assert.Equal(3, inventory.GetItemCountEffective(Index("Green")));
            }
            finally
            {
                // The events are static, so removing the handlers matters; otherwise later tests
                // would keep failing.
                On.RoR2.Inventory.GiveItem_ItemIndex_int -= failing;
                On.RoR2.Inventory.GiveItemTemp -= failingTemp;
            }
        }

        [Fact]
        public void Pickup_IsToppedUpToTheNextTarget()
        {
            Load(string.Empty);
            var body = new CharacterBody { inventory = inventory };
            var pickup = new GenericPickupController { pickupIndex = PickupCatalog.FindPickupIndex(Index("Green")) };

            pickup.AttemptGrant(body);
            Assert.Equal(3, inventory.GetItemCountPermanent(Index("Green")));

            pickup.AttemptGrant(body);
            Assert.Equal(5, inventory.GetItemCountPermanent(Index("Green")));

            // Without a body nothing is granted, and the pickup still runs.
            pickup.AttemptGrant(null);
            Assert.Equal(5, inventory.GetItemCountPermanent(Index("Green")));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DebugLines_AppearOnlyWhenSet(bool enabled)
        {
            // The values are written as True or False, and the stub's conversion parses either
            // case.
            Load($"[Debug]\nEnable Debug Logging = {enabled}\nLog Artifact List On Load = {enabled}\n");

            inventory.GiveItem(Index("White"), 1);
            // Firing the game's load is what triggers the artifact list logging.
            RoR2Application.onLoad?.Invoke();

            // White is index 0, and one grant from 0 adds 3 to reach a target of 3.
            Assert.Equal(enabled, output.ToString().Contains("[ExponentialItemsReloaded] GiveItem 0: current=0, target=3, adding=3"));
            Assert.Equal(enabled, output.ToString().Contains($"[ExponentialItemsReloaded] Total Artifacts Loaded: {ArtifactCatalog.artifactCount}"));
        }
    }
}

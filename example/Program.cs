// The host's part, as the loader and the game do it: registers items, loads the plug-in, fires
// the game's load, shows the artifact, then starts a run and grants items from typed commands.
using System;
using ExponentialItemsReloaded;
using RoR2;
using UnityEngine;

// The order of this array sets each item's index, so White is 0, Green 1 and so on, ending with
// TempWhite at 8.
ItemCatalog.SetItemDefs(new[]
{
    Item("White", ItemTier.Tier1), Item("Green", ItemTier.Tier2), Item("Red", ItemTier.Tier3),
    Item("Boss", ItemTier.Boss), Item("Lunar", ItemTier.Lunar), Item("Void", ItemTier.VoidTier1),
    Item("Tierless", ItemTier.NoTier), Item("Hidden", ItemTier.Tier1, true), Item("TempWhite", ItemTier.Tier1),
});

// Awake has to run before onLoad is fired, because the game's load is only seen by handlers that
// are already attached.
new ExponentialItemsReloadedPlugin().Awake();
RoR2Application.onLoad?.Invoke();

ArtifactDef artifact = ArtifactCatalog.FindArtifactDef("ExponentialItems");
Console.WriteLine($"Artifact: {Language.GetString(artifact.nameToken)}: {Language.GetString(artifact.descriptionToken)}");
Console.WriteLine($"Selected icon: {IconSize(artifact.smallIconSelectedSprite)}; deselected icon: {IconSize(artifact.smallIconDeselectedSprite)}");

// The run manager is created only here, so everything before this point happens outside a run.
RunArtifactManager.instance = new RunArtifactManager();
RunArtifactManager.instance.SetArtifactEnabled(artifact, true);
// A single body and inventory are kept for the whole session, so every command adds to the counts
// left by the commands before it.
var body = new CharacterBody { inventory = new Inventory() };

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }

    if (words[0] == "artifact" && words.Length == 2 && (words[1] == "on" || words[1] == "off"))
    {
        RunArtifactManager.instance.SetArtifactEnabled(artifact, words[1] == "on");
        Console.WriteLine($"Artifact {words[1]}");
        continue;
    }

    ItemIndex item = words.Length > 1 ? ItemCatalog.FindItemIndex(words[1]) : ItemIndex.None;
    // A known command with an unknown name stops here, which means the cases below never get
    // ItemIndex.None for a named item.
    if (item == ItemIndex.None && words.Length > 1 && words[0] is "give" or "givedef" or "temp" or "pickup")
    {
        Console.WriteLine($"Unknown item: {words[1]}");
        continue;
    }

    // The third word is the count, and it falls back to 1 when missing or not an integer, so "give
    // White 3" gives 3 and "give White x" gives 1.
    int count = words.Length > 2 && int.TryParse(words[2], out int parsed) ? parsed : 1;
    switch (words[0])
    {
        case "give" when words.Length > 1:
            body.inventory.GiveItem(item, count);
            break;
        case "givedef" when words.Length > 1:
            body.inventory.GiveItem(ItemCatalog.GetItemDef(item), count);
            break;
        // A temp command uses the third word as a fractional amount with a dot decimal point in
        // every locale; without one it drops to the default case.
        case "temp" when words.Length > 2 && float.TryParse(words[2], System.Globalization.CultureInfo.InvariantCulture, out float amount):
            body.inventory.GiveItemTemp(item, amount);
            break;
        case "pickup" when words.Length > 1:
            // The pickup index is derived from the item index, and the grant goes through the
            // pickup controller's own hooked grant.
            new GenericPickupController { pickupIndex = PickupCatalog.FindPickupIndex(item) }.AttemptGrant(body);
            break;
        default:
            Console.WriteLine($"Unknown command: {line.Trim()}");
            // Leaving this way skips the count printout below, so a command with too few words
            // never reads words[1].
            continue;
    }

    Console.WriteLine($"{words[1]}: permanent={body.inventory.GetItemCountPermanent(item)} effective={body.inventory.GetItemCountEffective(item)}");
}

static ItemDef Item(string name, ItemTier tier, bool hidden = false)
{
    ItemDef itemDef = ScriptableObject.CreateInstance<ItemDef>();
    itemDef.name = name;
    itemDef.tier = tier;
    itemDef.hidden = hidden;
    return itemDef;
}

static string IconSize(Sprite sprite)
{
    return sprite == null ? "none" : $"{sprite.texture.width}x{sprite.texture.height}";
}

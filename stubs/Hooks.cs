// Stand-in for the hook assembly that the hook generator builds from the game's assembly, which
// no registry serves. Each hook is an event of a hook_X delegate whose first argument is the
// orig_X delegate. A hooked method of the stand-in game runs through the handlers added, the last
// added outermost, with the method's own body as the innermost orig.
using System;
using Game = RoR2;

namespace On
{
    internal static class HookChain
    {
        public static T Wrap<T>(T body, Delegate handlers, Func<Delegate, T, T> wrap) where T : Delegate
        {
            foreach (Delegate handler in handlers?.GetInvocationList() ?? Array.Empty<Delegate>())
            {
                body = wrap(handler, body);
            }

            return body;
        }
    }
}

namespace On.RoR2
{
    public static class Inventory
    {
        public delegate void orig_GiveItem_ItemIndex_int(Game.Inventory self, Game.ItemIndex itemIndex, int count);
        public delegate void hook_GiveItem_ItemIndex_int(orig_GiveItem_ItemIndex_int orig, Game.Inventory self, Game.ItemIndex itemIndex, int count);
        public static event hook_GiveItem_ItemIndex_int GiveItem_ItemIndex_int;

        public delegate void orig_GiveItem_ItemDef_int(Game.Inventory self, Game.ItemDef itemDef, int count);
        public delegate void hook_GiveItem_ItemDef_int(orig_GiveItem_ItemDef_int orig, Game.Inventory self, Game.ItemDef itemDef, int count);
        public static event hook_GiveItem_ItemDef_int GiveItem_ItemDef_int;

        public delegate void orig_GiveItemTemp(Game.Inventory self, Game.ItemIndex itemIndex, float countToAdd);
        public delegate void hook_GiveItemTemp(orig_GiveItemTemp orig, Game.Inventory self, Game.ItemIndex itemIndex, float countToAdd);
        public static event hook_GiveItemTemp GiveItemTemp;

        internal static void Run_GiveItem_ItemIndex_int(orig_GiveItem_ItemIndex_int body, Game.Inventory self, Game.ItemIndex itemIndex, int count)
        {
            HookChain.Wrap(body, GiveItem_ItemIndex_int, (h, orig) => (s, i, c) => ((hook_GiveItem_ItemIndex_int)h)(orig, s, i, c))(self, itemIndex, count);
        }

        internal static void Run_GiveItem_ItemDef_int(orig_GiveItem_ItemDef_int body, Game.Inventory self, Game.ItemDef itemDef, int count)
        {
            HookChain.Wrap(body, GiveItem_ItemDef_int, (h, orig) => (s, d, c) => ((hook_GiveItem_ItemDef_int)h)(orig, s, d, c))(self, itemDef, count);
        }

        internal static void Run_GiveItemTemp(orig_GiveItemTemp body, Game.Inventory self, Game.ItemIndex itemIndex, float countToAdd)
        {
            HookChain.Wrap(body, GiveItemTemp, (h, orig) => (s, i, c) => ((hook_GiveItemTemp)h)(orig, s, i, c))(self, itemIndex, countToAdd);
        }
    }

    public static class GenericPickupController
    {
        public delegate void orig_AttemptGrant(Game.GenericPickupController self, Game.CharacterBody body);
        public delegate void hook_AttemptGrant(orig_AttemptGrant orig, Game.GenericPickupController self, Game.CharacterBody body);
        public static event hook_AttemptGrant AttemptGrant;

        internal static void Run_AttemptGrant(orig_AttemptGrant body, Game.GenericPickupController self, Game.CharacterBody grantee)
        {
            HookChain.Wrap(body, AttemptGrant, (h, orig) => (s, b) => ((hook_AttemptGrant)h)(orig, s, b))(self, grantee);
        }
    }

    // Only the event: the plug-in's handler passes through, and no stats are rebuilt here.
    public static class CharacterBody
    {
        public delegate void orig_RecalculateStats(Game.CharacterBody self);
        public delegate void hook_RecalculateStats(orig_RecalculateStats orig, Game.CharacterBody self);
        public static event hook_RecalculateStats RecalculateStats;
    }
}

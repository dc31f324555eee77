using System.Collections;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

namespace MassReplant
{
    // Pick a ripe crop and it is planted back: no inventory chores, no plot bookkeeping.
    //
    // The replant is deferred: it waits a moment (ReplantDelay) after the pick, so the pick interaction
    // can finish first. Each crop prefab is mapped to the plant piece that grows it.
    // Hold LeftAlt to harvest without replanting.
    [BepInPlugin(Guid, "MassReplant", "1.0.0")]
    public class MassReplantPlugin : BaseUnityPlugin
    {
        public const string Guid = "MassReplant";
        static MassReplantPlugin instance;
        static ConfigEntry<bool> cfgEnabled;
        static ConfigEntry<KeyCode> skipKey;
        static ConfigEntry<float> firstDelay;
        static ConfigEntry<float> giveUpAfter;
        static ConfigEntry<bool> debug;

        void Awake()
        {
            instance = this;
            cfgEnabled = Config.Bind("General", "Enabled", true,
                "Replant a crop with seeds from your inventory right after you pick it.");
            skipKey = Config.Bind("General", "SkipKey", KeyCode.LeftAlt,
                "Hold this key while picking to harvest without replanting.");
            firstDelay = Config.Bind("General", "ReplantDelay", 0.35f,
                "Seconds to wait after picking before replanting.");
            giveUpAfter = Config.Bind("General", "WaitForSeeds", 4f,
                "If you have no seeds yet, keep trying this many seconds (the crop's own seeds drop and get picked up).");
            debug = Config.Bind("General", "Debug", false,
                "Log every replant.");
            new Harmony(Guid).PatchAll(typeof(MassReplantPlugin).Assembly);
        }

        static void Dbg(string s)
        {
            if (debug.Value) instance.Logger.LogInfo(s);
        }

        /// <summary>
        /// Instances are named like "Foo(Clone)"; cutting the suffix gives "Foo", which matches the
        /// prefab names the map is keyed on.
        /// </summary>
        static string PrefabName(GameObject go)
        {
            string n = go.name; int i = n.IndexOf("(Clone)"); return i < 0 ? n : n.Substring(0, i);
        }

        // Built lazily from the live prefab list: a crop prefab -> the Plant piece that grows it.
        static Dictionary<string, Piece> plantByCrop;

        static void BuildPlantMap()
        {
            plantByCrop = new Dictionary<string, Piece>();
            if (ZNetScene.instance == null) return;
            foreach (GameObject go in (List<GameObject>)AccessTools.Field(typeof(ZNetScene), "m_prefabs").GetValue(ZNetScene.instance))
            {
                if (go == null) continue;
                Plant plant = go.GetComponent<Plant>();
                Piece piece = go.GetComponent<Piece>();
                if (plant == null || piece == null || plant.m_grownPrefabs == null) continue;
                // If more than one plant grows the same crop, the first one in the prefab list
                // wins.
                foreach (GameObject grown in plant.m_grownPrefabs)
                    if (grown != null && !plantByCrop.ContainsKey(grown.name)) plantByCrop[grown.name] = piece;
            }
            instance.Logger.LogInfo("Known replantable crops: " + plantByCrop.Count);
        }

        /// <summary>
        /// Packs x and z, each rounded to a 5 cm grid, into one long so that nearby positions of
        /// the same spot share a key; height is ignored. Example: x = 1.23 gives 24.6, which rounds
        /// to 25.
        /// </summary>
        static long Key(Vector3 p)
        {
            return ((long)Mathf.RoundToInt(p.x * 20f) << 32) ^ Mathf.RoundToInt(p.z * 20f);
        }

        // Same spot already queued -> don't stack.
        static readonly HashSet<long> scheduled = new HashSet<long>();

        [HarmonyPatch(typeof(Pickable), "Interact")]
        static class Pickable_Interact_Patch
        {
            /// <summary>
            /// Runs before Interact marks the crop picked, so the unpicked, enabled, local-player
            /// and skip-key checks see the state before the pick; the result reaches Postfix
            /// through __state.
            /// </summary>
            static void Prefix(Pickable __instance, Humanoid character,
                bool ___m_picked, bool ___m_enabled, ZNetView ___m_nview, out bool __state)
            {
                __state = cfgEnabled.Value
                          && !___m_picked && ___m_enabled
                          && ___m_nview != null && ___m_nview.IsValid()
                          && character != null && character == Player.m_localPlayer
                          && !Input.GetKey(skipKey.Value);
            }

            static void Postfix(Pickable __instance, bool __state)
            {
                if (!__state) return;
                // The map is built once, on the first qualifying pick, and reused after that.
                if (plantByCrop == null) BuildPlantMap();

                Piece piece;
                if (!plantByCrop.TryGetValue(PrefabName(__instance.gameObject), out piece)) return;

                Vector3 pos = __instance.transform.position;
                Quaternion rot = __instance.transform.rotation;
                if (!scheduled.Add(Key(pos))) return;   // this spot already has a pending replant
                instance.StartCoroutine(Replant(__instance, piece, pos, rot));
            }
        }

        // Wait out the pick interaction, then plant.
        //
        // When a crop is your first of that kind you may have no seeds at all; the pick drops some, the
        // player picks them up, and Player.HaveRequirements sees them. We keep re-checking for WaitForSeeds
        // seconds before giving up.
        static IEnumerator Replant(Pickable crop, Piece piece, Vector3 pos, Quaternion rot)
        {
            long key = Key(pos);
            // Taken before the first delay, so WaitForSeeds counts from the pick. With 0.35 and 4,
            // checks repeat every 0.4 s until about 4 s after the pick.
            float start = Time.time;
            yield return new WaitForSeconds(firstDelay.Value);
            try
            {
                while (true)
                {
                    Player p = Player.m_localPlayer;
                    if (p == null || p.IsDead()) yield break;                 // logged out / dead
                    // A destroyed crop compares equal to null, so it skips this check and the
                    // replant goes ahead.
                    if (crop != null && !crop.GetPicked()) yield break;       // the picked crop is back (respawned) - leave it

                    // Only plant on cultivated ground.
                    Heightmap ground = Heightmap.FindHeightmap(pos);
                    if (ground == null || !ground.IsCultivated(pos)) yield break;

                    if (!PrivateArea.CheckAccess(pos, 0f, false, false)) yield break;   // someone else's claim

                    // With free build on, no seeds are needed or consumed.
                    bool free = ZoneSystem.instance != null && ZoneSystem.instance.GetGlobalKey(piece.FreeBuildKey());
                    if (free || p.HaveRequirements(piece, Player.RequirementMode.CanBuild))
                    {
                        p.PlacePiece(piece, pos, rot, false, false);
                        // Seeds are taken only after the piece is placed, and never under free
                        // build.
                        if (!free) p.ConsumeResources(piece.m_resources, 0, -1, 1);
                        Dbg("Replanted " + piece.name + " at " + pos);
                        yield break;
                    }

                    if (Time.time - start > giveUpAfter.Value) yield break;   // never came up with seeds
                    yield return new WaitForSeconds(0.4f);
                }
            }
            finally
            {
                // Runs on every exit, including each yield break, so the spot can be queued again
                // afterwards.
                scheduled.Remove(key);
            }
        }
    }
}

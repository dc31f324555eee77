/*
 * Drives the replant plug-in through the stubs: a static constructor writes the settings file,
 * captures console output, registers two carrot saplings and a cultivated disc, then attaches the
 * plug-in and creates the player. Tests pick crops with Pick and advance simulated time with
 * Planted, which returns how many pieces the player has placed. Stub state is static, so whatever
 * one test leaves behind, such as a ward, stays for the rest.
 */
using System.IO;
using HarmonyLib;
using MassReplant;
using UnityEngine;
using Xunit;

// One class, so the plug-in loads once, as the loader does, and the tests run one at a time.
public class ReplantTests
{
    static readonly StringWriter log = new StringWriter();
    static readonly Player player;

    static ReplantTests()
    {
        Directory.CreateDirectory("BepInEx/config");
        // Written before the plug-in is attached, because the base constructor reads it; each Bind
        // then rewrites it with every setting.
        File.WriteAllText("BepInEx/config/MassReplant.cfg", "[General]\nReplantDelay = 0.5\nDebug = true\n");
        System.Console.SetOut(log);
        ZNetScene scene = new GameObject("_ZNetScene").AddComponent<ZNetScene>();
        foreach (string name in new string[] { "sapling_carrot", "sapling_carrot2" })   // both grow carrots
        {
            GameObject go = new GameObject(name);
            go.AddComponent<Plant>().m_grownPrefabs = new GameObject[] { new GameObject("Carrot") };
            go.AddComponent<Piece>().m_resources = new Piece.Requirement[] { new Piece.Requirement { m_resItem = "Seeds", m_amount = 1 } };
            scene.m_prefabs.Add(go);
        }
        Heightmap.m_cultivated.Add((new Vector3(0f, 0f, 0f), 30f));
        new GameObject("BepInEx_Manager").AddComponent<MassReplantPlugin>();
        player = new GameObject("Player").AddComponent<Player>();
    }

    public ReplantTests()
    {
        // Six seconds of frames first let replants still pending from an earlier test come due, so
        // the clear after them drops those too.
        Planted(6f);
        Player.m_localPlayer = player;
        player.m_placed.Clear();
        player.m_inventory["Seeds"] = 5;
    }

    static int Planted(float seconds)
    {
        // Frames of 0.05 s run until the summed steps reach seconds, so a call may run one frame
        // past it.
        for (float t = 0f; t < seconds; t += 0.05f) MonoBehaviour.Frame(0.05f);
        return player.m_placed.Count;
    }

    static Pickable Pick(float x, string crop = "Carrot", Humanoid by = null)
    {
        GameObject go = new GameObject(crop + "(Clone)");
        go.transform.position = new Vector3(x, 0f, 2f);
        go.transform.rotation.y = 0.6f;
        go.AddComponent<ZNetView>();
        Pickable pickable = go.AddComponent<Pickable>();
        pickable.Interact(by ?? player, false, false);
        return pickable;
    }

    [Fact]
    public void LoadWritesEverySettingThenAPickReplantsTheFirstPlantAfterTheUsersDelay()
    {
        string file = File.ReadAllText("BepInEx/config/MassReplant.cfg");
        foreach (string line in new string[] { "Enabled = True", "SkipKey = LeftAlt", "ReplantDelay = 0.5", "WaitForSeeds = 4", "Log every replant." })
            Assert.Contains(line, file);
        Pick(1f);
        // ReplantDelay is 0.5 here: nothing by about 0.45 s, one sapling by about 0.55 s, keeping
        // the crop's position and rotation and spending one of five seeds.
        Assert.Equal(0, Planted(0.45f));
        Assert.Equal(1, Planted(0.1f));
        Transform placed = player.m_placed[0].transform;
        Assert.Equal("(1.00, 0.00, 2.00) 0.6 4", placed.position + " " + placed.rotation.y + " " + player.m_inventory["Seeds"]);
        // Two saplings grow Carrot, yet one known crop is expected, replanted with sapling_carrot.
        Assert.Contains("Known replantable crops: 1", log.ToString());
        Assert.Contains("Replanted sapling_carrot at (1.00, 0.00, 2.00)", log.ToString());
    }

    [Fact]
    public void WithoutSeedsPlantsOnFreeBuildOrWaitsGivesUpAndQueuesASpotOnce()
    {
        player.m_inventory["Seeds"] = 0;
        ZoneSystem.instance.m_globalKeys.Add(new Piece().FreeBuildKey());
        Pick(6f);
        Assert.Equal(1, Planted(1f));
        ZoneSystem.instance.m_globalKeys.Clear();
        Assert.Equal(0, player.m_inventory["Seeds"]);
        Pick(4f);
        Pick(5f);
        Planted(3f);
        player.m_inventory["Seeds"] = 1;
        Assert.Equal(2, Planted(3f));   // one got the seed in time, the other gave up
        player.m_inventory["Seeds"] = 2;
        Assert.Equal(2, Planted(1f));
        Pick(5f);
        // Two picks 0.01 apart with seeds to spare; only one more replant is expected.
        Pick(5.01f);
        Assert.Equal(3, Planted(1f));
    }

    [Fact]
    public void NothingIsReplantedWhenSkippedDisabledOrNotAllowed()
    {
        // The skip key and the enabled flag are restored right after their picks, so both are
        // expected to be read when the crop is picked.
        Input.held.Add(KeyCode.LeftAlt);
        Pick(1f);
        Input.held.Clear();
        Traverse enabled = Traverse.Create<MassReplantPlugin>().Field("cfgEnabled").Field("Value");
        enabled.SetValue(false);
        Pick(2f);
        enabled.SetValue(true);
        Pick(40f);   // uncultivated
        // Never removed from the ward list; its reach around x=20 lies away from the other tests'
        // spots, all at x of 6 or less.
        new GameObject("ward").AddComponent<PrivateArea>().transform.position = new Vector3(20f, 0f, 2f);
        Pick(20f);
        Pick(3f, "Carrot", new GameObject("Troll").AddComponent<Humanoid>());
        Pick(4f, "Mushroom");   // no plant grows it
        Traverse.Create(Pick(5f)).Field("m_picked").SetValue(false);   // the crop is back
        Planted(1f);
        player.m_health = 0f;
        Pick(6f);
        Planted(1f);
        player.m_health = 100f;
        Pick(7f);
        Player.m_localPlayer = null;
        Assert.Equal(0, Planted(1f));
    }
}

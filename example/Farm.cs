// The start: plays the host around MassReplant; three ripe carrots, two seeds.
#:project ../src/MassReplant.csproj
#:property PublishAot=false
using System;
using MassReplant;
using UnityEngine;

GameObject sapling = new GameObject("sapling_carrot");
sapling.AddComponent<Plant>().m_grownPrefabs = new GameObject[] { new GameObject("Carrot") };
sapling.AddComponent<Piece>().m_resources = new Piece.Requirement[] { new Piece.Requirement { m_resItem = "CarrotSeeds", m_amount = 1 } };
// Scene, sapling and cultivated ground are in place before the plug-in is attached below.
new GameObject("_ZNetScene").AddComponent<ZNetScene>().m_prefabs.Add(sapling);
Heightmap.m_cultivated.Add((new Vector3(0f, 0f, 0f), 10f));
new GameObject("BepInEx_Manager").AddComponent<MassReplantPlugin>();   // as the loader does
Player player = Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
// Two seeds for three picks, at one seed per sapling.
player.m_inventory["CarrotSeeds"] = 2;
for (int i = 0; i < 3; i++)
{
    GameObject crop = new GameObject("Carrot(Clone)");
    crop.transform.position = new Vector3(i * 1.5f, 0f, 2f);
    crop.AddComponent<ZNetView>();
    crop.AddComponent<Pickable>().Interact(player, false, false);
}
// 120 frames of 0.05 s advance Time.time by about 6 seconds, resuming each waiting coroutine as
// its time comes due.
for (int frame = 0; frame < 120; frame++) MonoBehaviour.Frame(0.05f);
foreach (GameObject placed in player.m_placed) Console.WriteLine("Planted " + placed.name + " at " + placed.transform.position);
Console.WriteLine("Seeds left: " + player.m_inventory["CarrotSeeds"]);

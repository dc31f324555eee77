// Stand-in for the game's classes, as MassReplant and its host side use them. No game runs here.
using System.Collections.Generic;
using UnityEngine;

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new List<GameObject>();

    void Awake() { instance = this; }
}

public class ZoneSystem
{
    public static ZoneSystem instance = new ZoneSystem();
    public HashSet<string> m_globalKeys = new HashSet<string>();

    public bool GetGlobalKey(string name) { return m_globalKeys.Contains(name); }
}

public class ZNetView : MonoBehaviour
{
    /// <summary>
    /// Always true here; the game's view is valid only while it holds networked data.
    /// </summary>
    public bool IsValid() { return true; }
}

public class Plant : MonoBehaviour { public GameObject[] m_grownPrefabs; }

public class Piece : MonoBehaviour
{
    public class Requirement
    {
        public string m_resItem;
        public int m_amount;
    }

    public Requirement[] m_resources;

    public string FreeBuildKey() { return "nobuildcost"; }
}

public class Pickable : MonoBehaviour
{
    bool m_picked;
    bool m_enabled = true;
    ZNetView m_nview;

    void Awake() { m_nview = gameObject.GetComponent<ZNetView>(); }

    public bool GetPicked() { return m_picked; }

    /// <summary>
    /// Marks the crop picked at once and ignores the character and flags; the game's pick goes
    /// through a networked call and drops the item.
    /// </summary>
    public bool Interact(Humanoid character, bool repeat, bool alt)
    {
        if (m_picked || !m_enabled) return false;
        m_picked = true;
        return true;
    }
}

public class Humanoid : MonoBehaviour
{
    public float m_health = 100f;

    public bool IsDead() { return m_health <= 0f; }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    public enum RequirementMode { CanBuild }
    public Dictionary<string, int> m_inventory = new Dictionary<string, int>();
    public List<GameObject> m_placed = new List<GameObject>();

    public bool HaveRequirements(Piece piece, RequirementMode mode)
    {
        foreach (Piece.Requirement r in piece.m_resources)
            if (m_inventory.GetValueOrDefault(r.m_resItem) < r.m_amount) return false;
        return true;
    }

    public void ConsumeResources(Piece.Requirement[] requirements, int qualityLevel, int itemQuality, int multiplier)
    {
        foreach (Piece.Requirement r in requirements)
            m_inventory[r.m_resItem] -= r.m_amount * multiplier;
    }

    /// <summary>
    /// Only records an empty object at the spot; the game builds the piece itself.
    /// </summary>
    public void PlacePiece(Piece piece, Vector3 pos, Quaternion rot, bool doAttack, bool snap)
    {
        GameObject placed = new GameObject(piece.name + "(Clone)");
        placed.transform.position = pos; placed.transform.rotation = rot;
        m_placed.Add(placed);
    }
}

public class Heightmap
{
    // Host side: the cultivated spots. One ground covers the world.
    public static readonly List<(Vector3 centre, float radius)> m_cultivated = new List<(Vector3, float)>();

    public static Heightmap FindHeightmap(Vector3 point) { return new Heightmap(); }

    public bool IsCultivated(Vector3 point)
    {
        foreach ((Vector3 centre, float radius) spot in m_cultivated)
            if (Vector3.Distance(spot.centre, point) <= spot.radius) return true;
        return false;
    }
}

public class PrivateArea : MonoBehaviour
{
    static readonly List<PrivateArea> wards = new List<PrivateArea>();
    public float m_radius = 10f;
    public bool m_permitted;

    void Awake() { wards.Add(this); }

    public static bool CheckAccess(Vector3 point, float radius, bool flash, bool wardCheck)
    {
        foreach (PrivateArea ward in wards)
            if (!ward.m_permitted && Vector3.Distance(ward.transform.position, point) <= ward.m_radius + radius) return false;
        return true;
    }
}

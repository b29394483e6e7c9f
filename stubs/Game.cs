/*
 * Plain stand-in for the game, a host that is not rebuilt: creatures, their network views and ZDOs,
 * portals and their triggers, the world's global keys and events, and the scene and ZDO managers.
 * Private members keep the names that the plug-in binds by reflection.
 */
using UnityEngine;
public enum GlobalKeys { NoMap, NoPortals, PlayerEvents }
public class Character : MonoBehaviour
{
    public bool m_player;
    public bool m_tamed;
    public bool m_dead;
    public Vector3 m_moveDir;
    private float m_maxAirAltitude;
    public bool IsPlayer() => m_player;
    public bool IsTamed() => m_tamed;
    public bool IsDead() => m_dead;
    public void SetMoveDir(Vector3 dir) => m_moveDir = dir;
}
public class ZNetView : MonoBehaviour
{
    public ZDO? m_zdo;
    public bool IsValid() => m_zdo is not null;
    public bool IsOwner() => m_zdo is not null && m_zdo.m_owner == ZDOMan.instance?.m_sessionID;
    public ZDO GetZDO() => m_zdo!;
}
public class Tameable : MonoBehaviour
{
    public float m_unsummonDistance;
    public float m_unsummonOnOwnerLogoutSeconds;
    public Sadle? m_saddle;
}
public class Sadle : MonoBehaviour
{
    // The rider as last seen; destroyed once the rider has left the world.
    public Character? m_rider;
    private bool m_haveValidUser;
    private void CalculateHaveValidUser() => m_haveValidUser = m_rider;
    public bool HaveValidUser() => m_haveValidUser;
}
public class TeleportWorld : MonoBehaviour
{
    public float m_exitDistance;
}
public class TeleportWorldTrigger : MonoBehaviour
{
    private TeleportWorld? m_teleportWorld;
    private void Awake() => TryGetComponent(out m_teleportWorld);
}
public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem? instance;
    public readonly Dictionary<GlobalKeys, float> m_globalKeys = new();
    private void Awake() => instance = this;
    public bool GetGlobalKey(GlobalKeys key) => m_globalKeys.ContainsKey(key);
    public bool GetGlobalKey(GlobalKeys key, out float value) => m_globalKeys.TryGetValue(key, out value);
}
public class RandEventSystem : MonoBehaviour
{
    public static RandEventSystem? instance;
    public string? m_bossEvent;
    private void Awake() => instance = this;
    public string? GetBossEvent() => m_bossEvent;
}
public class ZNetScene : MonoBehaviour
{
    public static ZNetScene? instance;
    // Areas within this distance of the origin on x and z are loaded.
    public float m_loadedExtent = 1000f;
    private void Awake() => instance = this;
    public bool IsAreaReady(Vector3 point) => Mathf.Abs(point.x) <= m_loadedExtent && Mathf.Abs(point.z) <= m_loadedExtent;
    private void OnZDODestroyed(ZDO zdo)
    {
        foreach (ZNetView view in FindObjectsByType<ZNetView>(FindObjectsInactive.Include, FindObjectsSortMode.None).Where(v => v.m_zdo == zdo))
        {
            Destroy(view.gameObject);
        }
    }
}
public class ZDOMan
{
    public static ZDOMan? instance;
    public readonly long m_sessionID;
    public readonly Dictionary<ZDOID, ZDO> m_objectsByID = new();
    public readonly List<ZDOID> m_requested = new();
    public readonly List<ZDOID> m_forceSent = new();
    public ZDOMan(long sessionID)
    {
        m_sessionID = sessionID;
        instance = this;
    }
    public ZDO? GetZDO(ZDOID id) => m_objectsByID.GetValueOrDefault(id);
    public void RequestZDO(ZDOID id) => m_requested.Add(id);
    /// <summary>
    /// Only records the id in this stub, where the game's manager has the object sent to its peers.
    /// </summary>
    public void ForceSendZDO(ZDOID id) => m_forceSent.Add(id);
}
public record struct ZDOID(long UserID, uint ID)
{
    public static ZDOID None => default;
}
public static class ZDOExtraData
{
    public enum ConnectionType { Portal }
}
public static class ZDOVars
{
    public const int s_user = 1, s_velHash = 2, s_bodyVelHash = 3, s_bodyAVelHash = 4;
}
public class ZDO
{
    public ZDOID m_uid;
    public long m_owner;
    public Vector3 m_position;
    public Quaternion m_rotation;
    public readonly Dictionary<ZDOExtraData.ConnectionType, ZDOID> m_connections = new();
    public readonly Dictionary<int, long> m_longs = new();
    public readonly Dictionary<int, Vector3> m_vec3 = new();
    public ZDOID GetConnectionZDOID(ZDOExtraData.ConnectionType type) => m_connections.GetValueOrDefault(type);
    public Vector3 GetPosition() => m_position;
    public Quaternion GetRotation() => m_rotation;
    public void SetPosition(Vector3 pos) => m_position = pos;
    public void SetRotation(Quaternion rot) => m_rotation = rot;
    public long GetLong(int hash) => m_longs.GetValueOrDefault(hash);
    public void Set(int hash, Vector3 value) => m_vec3[hash] = value;
}

/*
 * The host's part of a game session, as the mod loader and the game set it up: the plug-in loaded,
 * the game's singletons, two linked portals with exit distance 1 (the receiving one at (100, 5, 50),
 * turned 90 degrees about y) and a tamed pet whose capsule the physics step hands to a trigger.
 */
using UnityEngine;
namespace PetPortal.Example;
public sealed class Host
{
    public readonly Plugin Plugin = new GameObject().AddComponent<Plugin>();
    public readonly ZoneSystem Zones;
    public readonly ZDOMan Manager = new(sessionID: 1);
    public readonly ZDO SendingZdo = new() { m_uid = new ZDOID(1, 1) };
    public readonly ZDO ReceivingZdo = new() { m_uid = new ZDOID(1, 2), m_position = new Vector3(100f, 5f, 50f),
        m_rotation = new Quaternion(0f, System.MathF.Sqrt(0.5f), 0f, System.MathF.Sqrt(0.5f)) };
    public readonly TeleportWorld Sending;
    public readonly TeleportWorld Receiving;
    public readonly Character Pet;
    public readonly Tameable Tameable;
    public readonly Rigidbody Rigidbody;
    public readonly CapsuleCollider Body;
    public readonly ZDO PetZdo = new() { m_uid = new ZDOID(1, 3), m_owner = 1 };
    public Host()
    {
        GameObject world = new();
        Zones = world.AddComponent<ZoneSystem>();
        world.AddComponent<ZNetScene>();
        world.AddComponent<RandEventSystem>();
        SendingZdo.m_connections[ZDOExtraData.ConnectionType.Portal] = ReceivingZdo.m_uid;
        ReceivingZdo.m_connections[ZDOExtraData.ConnectionType.Portal] = SendingZdo.m_uid;
        Sending = WakePortal(SendingZdo);
        Receiving = WakePortal(ReceivingZdo);
        GameObject pet = new();
        Rigidbody = pet.AddComponent<Rigidbody>();
        Body = pet.AddComponent<CapsuleCollider>();
        Body.attachedRigidbody = Rigidbody;
        (Body.radius, Body.height, Body.center, Body.direction) = (0.5f, 3f, new Vector3(0f, 0f, 0.2f), 2);
        Pet = pet.AddComponent<Character>();
        Pet.m_tamed = true;
        Tameable = pet.AddComponent<Tameable>();
        pet.AddComponent<ZNetView>().m_zdo = PetZdo;
    }
    // The portal and its trigger share one object here.
    public TeleportWorld WakePortal(ZDO zdo)
    {
        GameObject portal = new();
        portal.AddComponent<ZNetView>().m_zdo = Manager.m_objectsByID[zdo.m_uid] = zdo;
        TeleportWorld world = portal.AddComponent<TeleportWorld>();
        world.m_exitDistance = 1f;
        portal.AddComponent<TeleportWorldTrigger>();
        return world;
    }
    // One physics step in which the collider overlaps the portal's trigger.
    public void Step(TeleportWorld portal, Collider collider, string message = "OnTriggerStay") =>
        portal.gameObject.SendMessage(message, collider);
    public void Unload() => Object.Destroy(Plugin);
}

/*
 * One test for each job in jobs.md, then the rules they rest on, driven as example/ drives the
 * plug-in. Patches and the game's singletons are process-wide: one class keeps the tests serial.
 */
using System;
using System.IO;
using HarmonyLib;
using PetPortal.Example;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
namespace PetPortal.Tests;
public sealed class PetPortalTests : IDisposable
{
    /// <summary>
    /// Where the pet lands with exit distance 1. The receiving portal's quarter turn about y maps
    /// its forward axis to +x, so this is (100, 5, 50) moved 1.95 along x and 1 up.
    /// </summary>
    private const string Exit = "(101.95, 6.00, 50.00)";
    private readonly StringWriter log = new();
    private readonly Host host;
    public PetPortalTests()
    {
        // The plug-in's Logger writes to the console, so capturing the console here lets the load
        // message be read back; the writer is process-wide.
        Console.SetOut(log);
        host = new Host();
        // Cooldown and request timing in the tests below are measured from this start of 10 s.
        Time.time = 10f;
    }
    /// <summary>
    /// Unloading after every test keeps one test's patches and triggers out of the next.
    /// </summary>
    public void Dispose() => host.Unload();
    private string Position => host.Pet.transform.position.ToString();
    [Fact]
    public void LoadAppliesPatchesAndLogs()
    {
        Assert.Contains("PetPortal 1.0.0 loaded (fr.cylero.petportal).", log.ToString());
    }
    [Fact]
    public void WakingTriggerAttachesToItsPortal()
    {
        Assert.True(host.Sending.TryGetComponent(out PetPortalTrigger trigger));
        Assert.Same(host.Sending, trigger.Portal);
        // A portal trigger on an object with no TeleportWorld gets no PetPortalTrigger.
        Assert.False(new GameObject().AddComponent<TeleportWorldTrigger>().TryGetComponent(out PetPortalTrigger _));
    }
    [Fact]
    public void TamedPetTravelsToLinkedPortalAndDoesNotBounceBack()
    {
        host.Pet.SetMoveDir(Vector3.forward);
        // Nonzero movement and velocities let the checks below see them cleared.
        host.Rigidbody.linearVelocity = host.Rigidbody.angularVelocity = Vector3.up;
        host.Step(host.Sending, host.Body, "OnTriggerEnter");
        Assert.Equal([Exit, Exit, Exit], [Position, host.Rigidbody.position.ToString(), host.PetZdo.GetPosition().ToString()]);
        Quaternion facing = host.ReceivingZdo.m_rotation;
        Assert.Equal([facing, facing, facing], [host.Pet.transform.rotation, host.Rigidbody.rotation, host.PetZdo.GetRotation()]);
        Assert.Equal([Vector3.zero, Vector3.zero, Vector3.zero], [host.Pet.m_moveDir, host.Rigidbody.linearVelocity, host.Rigidbody.angularVelocity]);
        // The private air altitude is read by reflection and must match the exit height of 6, to
        // four decimal places.
        Assert.Equal(6f, AccessTools.FieldRefAccess<Character, float>("m_maxAirAltitude")(host.Pet), 4);
        Assert.Equal([Vector3.zero, Vector3.zero, Vector3.zero], host.PetZdo.m_vec3.Values);
        Assert.Equal([host.PetZdo.m_uid], host.Manager.m_forceSent);
        // The paired trigger sees the pet on cooldown until 2 s have passed.
        Time.time = 11.9f;
        // At 11.9 s, 1.9 s after arrival, the receiving portal does not send the pet back.
        host.Step(host.Receiving, host.Body);
        Assert.Equal(Exit, Position);
        Time.time = 12.1f;
        // At 12.1 s the pet goes back to the sending portal. That portal keeps the default
        // position and rotation, under which forward stays +z, so the pet lands 1.95 along z and 1
        // up.
        host.Step(host.Receiving, host.Body);
        Assert.Equal("(0.00, 1.00, 1.95)", Position);
    }
    [Fact]
    public void PetHeadingToUnloadedAreaIsHandedOn()
    {
        // Shrinking the loaded square to 50 puts the exit at x 101.95 outside it. The pet's object
        // is then destroyed, while its ZDO still takes the new position and facing.
        ZNetScene.instance!.m_loadedExtent = 50f;
        host.Step(host.Sending, host.Body);
        Assert.False(host.Pet);
        Assert.Equal(Exit, host.PetZdo.GetPosition().ToString());
        Assert.Equal(host.ReceivingZdo.m_rotation, host.PetZdo.GetRotation());
        Assert.Equal(3, host.PetZdo.m_vec3.Count);
        Assert.Equal([host.PetZdo.m_uid], host.Manager.m_forceSent);
    }
    [Fact]
    public void OnlyTheBodysOwnSolidCapsuleTravels()
    {
        // A capsule on another object and a plain collider on the pet both report the pet's body.
        // Below, the pet's own capsule is made a trigger. None of the three moves the pet.
        Collider child = new GameObject().AddComponent<CapsuleCollider>(), box = host.Pet.gameObject.AddComponent<Collider>();
        child.attachedRigidbody = box.attachedRigidbody = host.Rigidbody;
        host.Step(host.Sending, child);
        host.Step(host.Sending, box);
        host.Body.isTrigger = true;
        host.Step(host.Sending, host.Body);
        Assert.Equal("(0.00, 0.00, 0.00)", Position);
    }
    /// <summary>
    /// Each case changes conditions before a single step; true means the pet reaches Exit, false
    /// that it stays at the origin.
    /// </summary>
    public static TheoryData<bool, Action<Host>> Rules => new()
    {
        { false, h => h.Pet.m_player = true },
        { false, h => h.Pet.m_dead = true },
        { false, h => h.PetZdo.m_owner = 2 },
        { false, h => h.Pet.m_tamed = false },
        { false, h => h.Tameable.m_unsummonDistance = 50f },
        { false, h => h.Tameable.m_unsummonOnOwnerLogoutSeconds = 1f },
        { false, h => h.Sending.enabled = false },
        { false, h => h.Zones.m_globalKeys[GlobalKeys.NoMap] = 0f },
        { true, h => h.Zones.m_globalKeys[GlobalKeys.NoPortals] = 0f },
        { false, h => (h.Zones.m_globalKeys[GlobalKeys.NoPortals], RandEventSystem.instance!.m_bossEvent) = (0f, "boss") },
        { false, h => (h.Zones.m_globalKeys[GlobalKeys.NoPortals], h.Zones.m_globalKeys[GlobalKeys.PlayerEvents]) = (0f, 1f) },
        { true, h => (h.Zones.m_globalKeys[GlobalKeys.NoPortals], h.Zones.m_globalKeys[GlobalKeys.PlayerEvents]) = (0f, 0f) },
        { false, h => h.SendingZdo.m_connections.Clear() },
        { false, h => Ride(h, stale: false) },
        { true, h => Ride(h, stale: true) },
    };
    [Theory]
    [MemberData(nameof(Rules))]
    public void TravelRules(bool travels, Action<Host> rule)
    {
        rule(host);
        host.Step(host.Sending, host.Body);
        Assert.Equal(travels ? Exit : "(0.00, 0.00, 0.00)", Position);
    }
    private static void Ride(Host h, bool stale)
    {
        Sadle saddle = h.Tameable.m_saddle = h.Pet.gameObject.AddComponent<Sadle>();
        saddle.m_rider = new GameObject().AddComponent<Character>();
        h.PetZdo.m_longs[ZDOVars.s_user] = 7;
        // A destroyed rider tests false, so only the stale saddle lets the pet travel.
        if (stale) Object.Destroy(saddle.m_rider.gameObject);
    }
    [Theory]
    [InlineData(3f, 2, "(103.00, 6.00, 50.00)")]
    [InlineData(0f, 1, "(100.95, 6.00, 50.00)")]
    public void ExitClearsTheCapsuleReach(float exitDistance, int direction, string exit)
    {
        (host.Sending.m_exitDistance, host.Body.direction) = (exitDistance, direction);
        // With exit distance 3 the pet lands exactly 3 away. With 0 and the capsule along y it
        // still lands 0.95 away.
        host.Step(host.Sending, host.Body);
        Assert.Equal(exit, Position);
    }
    [Fact]
    public void UnknownLinkIsRequestedEveryHalfSecondUntilItArrives()
    {
        // Without the link in the manager, GetZDO returns null and the step has to request it.
        host.Manager.m_objectsByID.Remove(host.ReceivingZdo.m_uid);
        host.Step(host.Sending, host.Body);
        Time.time = 10.4f;
        // At 10.4 s, under half a second after the first request, no second one is made.
        host.Step(host.Sending, host.Body);
        Assert.Equal([host.ReceivingZdo.m_uid], host.Manager.m_requested);
        Time.time = 10.5f;
        // At 10.5 s the half second has passed, so the link is requested again.
        host.Step(host.Sending, host.Body);
        Assert.Equal(2, host.Manager.m_requested.Count);
        host.Manager.m_objectsByID[host.ReceivingZdo.m_uid] = host.ReceivingZdo;
        host.Step(host.Sending, host.Body);
        Assert.Equal(Exit, Position);
    }
    [Fact]
    public void UnloadRemovesPatchesAndEveryTrigger()
    {
        // An inactive portal checks that unloading also removes triggers on inactive objects.
        host.Receiving.gameObject.SetActive(false);
        host.Unload();
        Assert.Empty(Object.FindObjectsByType<PetPortalTrigger>(FindObjectsInactive.Include, FindObjectsSortMode.None));
        // After unloading, a newly woken portal gets no trigger.
        Assert.False(host.WakePortal(new ZDO()).TryGetComponent(out PetPortalTrigger _));
    }
}

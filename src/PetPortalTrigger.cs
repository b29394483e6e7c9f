/*
 * Moves eligible tamed creatures that touch a portal trigger to the exit of the linked portal.
 * TryTravel runs on every enter and stay frame and applies its checks in order: a solid capsule on
 * its rigidbody's own object; a living, non-player, locally owned character; no active cooldown;
 * PortalRules.CanTravel; the world portal rules; a known linked ZDO; and no valid rider. It then
 * computes an exit point that keeps the pet clear of the receiving trigger and starts a cooldown.
 * MovePet then relocates both the live object and its networked ZDO.
 */
using System.Runtime.CompilerServices;
using HarmonyLib;
using UnityEngine;
namespace PetPortal;
internal sealed class PetPortalTrigger : MonoBehaviour
{
    // Keep trigger work bounded even if a client has not yet learned the adjacent ZDO.
    private float nextTargetRequest;
    // A weak per-character expiry drops its state together with the character.
    private sealed class Cooldown { public float Until; }
    /// <summary>
    /// Shared by every trigger, so a pet arriving beside the paired portal is still on cooldown
    /// there and cannot bounce straight back.
    /// </summary>
    private static readonly ConditionalWeakTable<Character, Cooldown> RecentTrips = new();
    /// <summary>
    /// Reflection handle to the character's private fall high-water field, which MovePet
    /// overwrites.
    /// </summary>
    private static readonly AccessTools.FieldRef<Character, float> MaxAirAltitude =
        AccessTools.FieldRefAccess<Character, float>("m_maxAirAltitude");
    /// <summary>
    /// Delegates are bound once to non-public game methods and are called with the instance as the
    /// first argument.
    /// </summary>
    private static readonly System.Action<ZNetScene, ZDO> UnloadInstance =
        AccessTools.MethodDelegate<System.Action<ZNetScene, ZDO>>(AccessTools.Method(typeof(ZNetScene), "OnZDODestroyed"));
    private static readonly System.Action<Sadle> UpdateRider =
        AccessTools.MethodDelegate<System.Action<Sadle>>(AccessTools.Method(typeof(Sadle), "CalculateHaveValidUser"));
    /// <summary>
    /// Assigned right after AddComponent by the portal-awake patch; TryTravel checks it with
    /// Unity's bool test before use.
    /// </summary>
    internal TeleportWorld Portal { get; set; } = null!;

    private void OnTriggerEnter(Collider other) => TryTravel(other);
    /// <summary>
    /// Stay repeats every physics step while overlapping, so a creature blocked on entry by a
    /// rider, cooldown or missing link travels once the block clears.
    /// </summary>
    private void OnTriggerStay(Collider other) => TryTravel(other);
    private void TryTravel(Collider other)
    {
        if (!Portal || !Portal.isActiveAndEnabled || other is not CapsuleCollider body ||
            body.isTrigger) return;
        Rigidbody? rigidbody = body.attachedRigidbody;
        // Only the collider on the rigidbody's own object counts, and only the ZDO owner moves the
        // pet, because MovePet writes its ZDO.
        if (!rigidbody || body.gameObject != rigidbody.gameObject ||
            !rigidbody.TryGetComponent(out Character pet) || pet.IsPlayer() ||
            !pet.TryGetComponent(out ZNetView view) || !view.IsOwner() || pet.IsDead()) return;
        float now = Time.time;
        if (RecentTrips.TryGetValue(pet, out Cooldown? recent) && recent.Until > now) return;
        pet.TryGetComponent(out Tameable? tameable);
        // A missing Tameable passes zeros, so it never blocks on its own; a creature with unsummon
        // distance 0 and logout seconds 0 passes, while distance 50 fails.
        if (!PortalRules.CanTravel(pet.IsTamed(), tameable ? tameable.m_unsummonDistance : 0f, tameable ? tameable.m_unsummonOnOwnerLogoutSeconds : 0f)) return;
        ZoneSystem? zones = ZoneSystem.instance;
        ZNetScene? scene = ZNetScene.instance;
        ZDOMan? manager = ZDOMan.instance;
        if (!zones || !scene || manager == null || !PortalsAllowed(zones) ||
            !Portal.TryGetComponent(out ZNetView portalView) || !portalView.IsValid()) return;
        ZDOID targetId = portalView.GetZDO().GetConnectionZDOID(ZDOExtraData.ConnectionType.Portal);
        if (targetId == ZDOID.None) return;
        ZDO? target = manager.GetZDO(targetId);
        // When the link is not known locally, request it at most every 0.5 s and skip this frame;
        // the stay callback retries until it arrives.
        if (target is null)
        {
            if (now >= nextTargetRequest)
            {
                nextTargetRequest = now + 0.5f;
                manager.RequestZDO(targetId);
            }
            return;
        }
        ZDO data = view.GetZDO();
        // The saddle is consulted only when the ZDO records a user; UpdateRider refreshes the
        // cached rider state before HaveValidUser reads it.
        if (tameable && tameable.m_saddle && data.GetLong(ZDOVars.s_user) != 0L)
        {
            UpdateRider(tameable.m_saddle);
            // A rider owns the mount; the portal requires a true no-rider transition.
            if (tameable.m_saddle.HaveValidUser()) return;
        }
        // Horizontal reach is the radius times the larger of |x| and |z| scale, plus the centre's
        // z offset; a z-axis capsule (direction 2) may reach further by half its height. With
        // radius 0.5, height 3, centre z 0.2 and scale 1, this gives 0.7 against 1.7, so 1.7.
        Vector3 scale = body.transform.lossyScale;
        float scaleZ = Mathf.Abs(scale.z);
        float reach = body.radius * Mathf.Max(Mathf.Abs(scale.x), scaleZ) +
                      Mathf.Abs(body.center.z) * scaleZ;
        if (body.direction == 2)
        {
            reach = Mathf.Max(reach,
                (body.height * 0.5f + Mathf.Abs(body.center.z)) * scaleZ);
        }
        Quaternion targetRotation = target.GetRotation();
        // Put the full collider beyond the trigger, parallel to the receiving portal's facing.
        float safeExit = PortalRules.GetExitDistance(Portal.m_exitDistance, reach);
        // The exit point is raised one unit above the receiving portal's origin.
        Vector3 position = target.GetPosition() +
            targetRotation * Vector3.forward * safeExit + Vector3.up;
        // Start a short cooldown so repeated trigger frames do not move the pet again.
        (recent ?? RecentTrips.GetOrCreateValue(pet)).Until = now + 2f;
        MovePet(scene, manager, pet, data, rigidbody, position, targetRotation);
    }
    /// <summary>
    /// The NoMap key always blocks travel; with NoPortals set, travel still works unless a boss
    /// event is running or the PlayerEvents key holds a positive value.
    /// </summary>
    private static bool PortalsAllowed(ZoneSystem zones)
    {
        if (zones.GetGlobalKey(GlobalKeys.NoMap)) return false;
        if (!zones.GetGlobalKey(GlobalKeys.NoPortals)) return true;
        RandEventSystem? randomEvents = RandEventSystem.instance;
        return (!randomEvents || randomEvents.GetBossEvent() == null) &&
               (!zones.GetGlobalKey(GlobalKeys.PlayerEvents, out float playerEvents) ||
                playerEvents <= 0f);
    }
    /// <summary>
    /// If the destination area is loaded, the live object is moved so physics continues there;
    /// otherwise the local instance is unloaded. In both cases the ZDO gets the new pose and zeroed
    /// velocity hashes and is sent immediately.
    /// </summary>
    private static void MovePet(ZNetScene scene, ZDOMan manager, Character pet, ZDO data,
        Rigidbody body, Vector3 position, Quaternion rotation)
    {
        if (scene.IsAreaReady(position))
        {
            pet.SetMoveDir(Vector3.zero);
            // Otherwise the old monotonic fall high-water mark schedules fall damage at landing.
            MaxAirAltitude(pet) = position.y;
            // Teleport promptly: reset transform + Rigidbody, then ZDO transform and body-velocity hashes.
            pet.transform.SetPositionAndRotation(position, rotation);
            body.position = position;
            body.rotation = rotation;
            if (!body.isKinematic)
            {
                body.linearVelocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
        }
        else
        {
            // Hand persistence to the server immediately; do not retain a local instance in passing.
            UnloadInstance(scene, data);
        }
        data.SetRotation(rotation);
        data.SetPosition(position);
        data.Set(ZDOVars.s_velHash, Vector3.zero);
        data.Set(ZDOVars.s_bodyVelHash, Vector3.zero);
        data.Set(ZDOVars.s_bodyAVelHash, Vector3.zero);
        manager.ForceSendZDO(data.m_uid);
    }
}

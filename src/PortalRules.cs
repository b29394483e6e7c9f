/*
 * Pure travel rules used by PetPortalTrigger, with no game objects involved.
 */
namespace PetPortal;
internal static class PortalRules
{
    internal static bool CanTravel(bool tamed, float unsummonDistance, float unsummonOnLogout)
    {
        // Only tamed creatures that never unsummon may travel.
        return tamed && unsummonDistance <= 0f && unsummonOnLogout <= 0f;
    }
    // The portal's exit distance is used unless the pet's collider reach plus a margin
    // is larger, so the pet does not land overlapping the paired trigger.
    internal static float GetExitDistance(float portalExitDistance, float petReach)
    {
        // An exit distance of 1 with a reach of 1.7 gives 1.95; an exit distance of 3 gives 3.
        return System.Math.Max(portalExitDistance, petReach + 0.25f);
    }
}

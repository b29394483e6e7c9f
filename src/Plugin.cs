/*
 * Plugin entry point that applies every Harmony patch in the assembly on load and reverses them on
 * unload. Its nested patch adds a PetPortalTrigger to each portal trigger as it wakes and hands it
 * that trigger's portal.
 */
using BepInEx;
using HarmonyLib;
using UnityEngine;
namespace PetPortal;
[BepInPlugin(Guid, "PetPortal", Version)]
public sealed class Plugin : BaseUnityPlugin
{
    private const string Guid = "fr.cylero.petportal";
    private const string Version = "1.0.0";
    private Harmony? harmony;
    private void Awake()
    {
        harmony = new Harmony(Guid);
        harmony.PatchAll(typeof(Plugin).Assembly);
        Logger.LogInfo($"PetPortal {Version} loaded ({Guid}).");
    }
    private void OnDestroy()
    {
        // Hot reload: remove the patches and the added trigger components.
        harmony?.UnpatchSelf();
        // Inactive objects are included, so triggers on disabled portals are removed too; no
        // sorting is needed.
        foreach (PetPortalTrigger trigger in
                 FindObjectsByType<PetPortalTrigger>(FindObjectsInactive.Include,
                     FindObjectsSortMode.None))
        {
            Destroy(trigger);
        }
    }
    [HarmonyPatch(typeof(TeleportWorldTrigger), "Awake")]
    private static class PortalAwake
    {
        /// <summary>
        /// Harmony fills ___m_teleportWorld from the instance's private field of that name.
        /// </summary>
        private static void Postfix(TeleportWorldTrigger __instance, TeleportWorld ___m_teleportWorld)
        {
            // Runs after vanilla setup; attach only where the portal reference exists.
            if (___m_teleportWorld)
            {
                __instance.gameObject.AddComponent<PetPortalTrigger>().Portal =
                    ___m_teleportWorld;
            }
        }
    }
}

/*
 * Stand-in for the one member of HarmonyX, the Harmony that the mod loader ships, that the plug-in
 * calls and Lib.Harmony lacks: it hands on to Lib.Harmony.
 */
namespace HarmonyLib;
public static class HarmonyX
{
    public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
}

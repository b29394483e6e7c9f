/*
 * Plain stand-in for the BepInEx mod loader, a host that is not rebuilt: the plug-in attribute and the
 * base class whose Logger writes to the console.
 */
using UnityEngine;
namespace BepInEx;
public sealed class BepInPlugin : Attribute
{
    public BepInPlugin(string GUID, string Name, string Version)
    {
    }
}
public abstract class BaseUnityPlugin : MonoBehaviour
{
    protected ManualLogSource Logger { get; } = new();
}
public sealed class ManualLogSource
{
    public void LogInfo(object data) => Console.WriteLine(data);
}

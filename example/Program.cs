/*
 * Runs the host's part: loads the plug-in, steps the tamed pet into the first portal for one
 * physics step, then unloads the plug-in.
 */
using PetPortal.Example;
using UnityEngine;
Host host = new();
System.Console.WriteLine($"Pet before: {host.Pet.transform.position}");
Time.time = 10f;
host.Step(host.Sending, host.Body, "OnTriggerEnter");
System.Console.WriteLine($"Pet after: {host.Pet.transform.position}");
host.Unload();
int left = Object.FindObjectsByType<PetPortal.PetPortalTrigger>(FindObjectsInactive.Include, FindObjectsSortMode.None).Length;
System.Console.WriteLine($"PetPortalTriggers after unload: {left}");

using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;

// The host's part: builds the scene, starts a Mirror host, then reads standard input a line at a time.
//   CONTROL VALUE [VALUE]   sets a device control, such as "<Keyboard>/r 1" or "<Gamepad>/leftStick 0 1"
//   wait SECONDS            runs the engine loop that long
// After each line it prints the status line.
var scene = new Scene().StartHost();
GunLogic guns = scene.Player.GetComponent<GunLogic>();
void Status() => Console.WriteLine($"t={Time.time:0.00} gun={(guns.CurrentGun ? guns.CurrentGun.name : "none")} clip={guns.GetCurrentClipSize()} " +
    $"reserve={guns.GetCurrentAmmo()} laser={(guns.laserOn ? "on" : "off")} player={scene.Player.GetComponent<Health>().currentHealth} " +
    $"turret={scene.Turret.GetComponent<Health>().currentHealth}");

Status();
for (string line; (line = Console.ReadLine()) != null;)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0) continue;
    Console.WriteLine($"> {line}");
    try
    {
        float Number(int i) => words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : 0;
        if (words[0] == "wait") Engine.Run(Number(1));
        else InputSystem.SetControl(words[0], new Vector2(Number(1), Number(2)));
    }
    catch (FormatException)
    {
        Console.WriteLine("expected CONTROL VALUE [VALUE] or wait SECONDS");
        continue;
    }
    Status();
}

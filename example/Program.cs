// The start: loads a scene as the Unity player does and runs its frames on commands typed one a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static class Program
{
    const string Help = "commands: wait S | down | up | hold S | key K | click NAME | type NAME TEXT | pause on|off | focus on|off | show | quit";

    public static void Main(string[] args)
    {
        if (args.Contains("--android")) Engine.Platform = RuntimePlatform.Android;
        Scenes.Start(args.FirstOrDefault(a => !a.StartsWith("--")) ?? "AppPreLoading");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var parts = line.Trim().Split(' ', 2);
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "": break;
                case "quit": return;
                case "wait": Engine.RunUntil(() => false, Seconds(arg)); break; // sleeps a little a frame, for network replies
                case "down": Engine.SetMouseButton(true); Engine.Step(); break;
                case "up": Engine.SetMouseButton(false); Engine.Step(); break;
                case "hold": Engine.SetMouseButton(true); Engine.Run(Seconds(arg)); Engine.SetMouseButton(false); Engine.Step(); break;
                case "key":
                    if (Enum.TryParse(arg, true, out KeyCode key)) { Engine.PressKey(key); Engine.Step(); }
                    else Console.WriteLine("no key " + arg);
                    break;
                case "click": if (!Engine.Click(arg)) Console.WriteLine("no active button " + arg); break;
                case "type":
                    var t = arg.Split(' ', 2);
                    if (!Engine.Type(t[0], t.Length > 1 ? t[1] : "")) Console.WriteLine("no active input field " + t[0]);
                    break;
                case "pause": Engine.SendApplicationPause(arg == "on"); break;
                case "focus": Engine.SendApplicationFocus(arg == "on"); break;
                case "show": Show(); break;
                default: Console.WriteLine(Help); break;
            }
        }
    }

    static float Seconds(string s) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 1f;

    static void Show()
    {
        var panels = UnityEngine.Object.FindObjectsOfType<CanvasGroup>().Where(g => g.alpha > 0).Select(g => g.name);
        Console.WriteLine("panels: " + string.Join(", ", panels));
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>())
            if (t.text != "") Console.WriteLine("  " + (t.transform.parent ? t.transform.parent.name + "/" : "") + t.name + ": " + t.text);
    }
}

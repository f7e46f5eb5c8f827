using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

// PlayMaker's part. An optional argument names a saved game, `key=value` lines. Each line of standard input is
// a call, `[object:] Method [Variable=number, ...]`: the variables are set on the object's PlayMakerFSM, the
// public method of SkillManager or RuneManager is called with it, and the object's screen is printed.
if (args.Length > 0)
{
    foreach (string line in File.ReadAllLines(args[0]))
    {
        // Splits at the first '=' only, so a saved value may itself contain '='.
        string[] pair = line.Split('=', 2);
        ObscuredPrefs.SetString(pair[0], pair[1]);
    }
}

// Saves are written before the scene is built because DataManager reads them in Awake, which runs
// inside Build.
Scene.Build();
GameObject managers = GameObject.Find("Managers");

string input;
while ((input = Console.ReadLine()) != null)
{
    try
    {
        string[] call = input.Split(':', 2);
        // Without an "object:" prefix there is no target and no FSM, so only methods without
        // parameters can be called.
        GameObject target = call.Length > 1 ? GameObject.Find(call[0].Trim()) : null;
        PlayMakerFSM fsm = target?.GetComponent<PlayMakerFSM>();
        string[] words = call[^1].Trim().Split(' ', 2);
        foreach (string variable in words.Skip(1).SelectMany(assignments => assignments.Split(',')))
        {
            string[] pair = variable.Split('=');
            fsm.FsmVariables.GetFsmInt(pair[0].Trim()).Value = int.Parse(pair[1]);
        }

        // SkillManager is searched first, so a name both classes declare calls SkillManager's.
        MethodInfo method = typeof(SkillManager).GetMethod(words[0]) ?? typeof(RuneManager).GetMethod(words[0])
            ?? throw new ArgumentException("no method " + words[0]);
        object manager = method.IsStatic ? null : managers.GetComponents<Component>().First(component => component.GetType() == method.DeclaringType);
        method.Invoke(manager, method.GetParameters().Length == 0 ? null : new object[] { fsm ?? throw new ArgumentException("no PlayMakerFSM") });

        Transform screen = target?.transform;
        // Climb to the root so the whole screen is printed, not just the target.
        while (screen?.parent != null)
        {
            screen = screen.parent;
        }
        if (screen != null)
        {
            Print(screen, "");
        }
    }
    catch (Exception e)
    {
        // Invoke wraps the method's exception in a TargetInvocationException; its inner one
        // carries the useful message.
        Console.WriteLine("Can't follow \"" + input + "\": " + (e.InnerException ?? e).Message);
    }
}

// Each active object, indented, with its Text, Image and Toggle
static void Print(Transform transform, string indent)
{
    if (!transform.gameObject.activeSelf)
        return;

    Text text = transform.GetComponent<Text>();
    Image image = transform.GetComponent<Image>();
    Toggle toggle = transform.GetComponent<Toggle>();
    Console.WriteLine(indent + transform.gameObject.name
        + (text != null ? " \"" + text.text + "\" #" + ColorUtility.ToHtmlStringRGBA(text.color) : "")
        + (image != null ? " [" + image.sprite?.name + " #" + ColorUtility.ToHtmlStringRGBA(image.color) + "]" : "")
        + (toggle != null ? (toggle.isOn ? " (on)" : " (off)") : ""));

    foreach (Transform child in transform)
    {
        Print(child, indent + "  ");
    }
}

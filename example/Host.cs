// Unity's part: the player's devices and the physics engine's contacts, as typed commands, and an inspector (show).
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;

public class Host
{
    /// <summary>
    /// Set by Application.quitting, so Application.Quit stops Program's read loop before another
    /// line is read.
    /// </summary>
    public bool Quit { get; private set; }

    public Host()
    {
        Application.quitting += () => Quit = true;
        Level.Build();
    }

    public void Do(string line)
    {
        // Empty words are dropped, so a blank line does nothing; too few words throw
        // IndexOutOfRangeException, e.g. "move 1" on w[2], or "click" alone inside the when
        // clause.
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        try
        {
            Run(w);
        }
        catch (FormatException)
        {
            Console.WriteLine("not a number in: " + line);
        }
        catch (IndexOutOfRangeException)
        {
            Console.WriteLine("missing words in: " + line);
        }
    }

    private void Run(string[] w)
    {
        // Only "jump" and "attack" give an action; any other name leaves null, so "press kick"
        // reaches the unknown-command default.
        InputAction button = w.Length > 1 && w[1] == "jump" ? Level.Jump : w.Length > 1 && w[1] == "attack" ? Level.Attack : null;
        switch (w[0])
        {
            case "click" when w[1] == "start":
                Level.Find("Menu").GetComponent<UIManager>().StartGame();
                break;
            case "click" when w[1] == "quit":
                Level.Find("Menu").GetComponent<UIManager>().QuitGame();
                break;
            case "move":
                Level.Move.Hold(new Vector2(Number(w[1]), Number(w[2])));
                break;
            case "press" when button != null:
                button.Press();
                break;
            case "release" when button != null:
                button.Release();
                break;
            case "key" when w[1] is "1" or "2" or "3":
                // "3" gives '3' - '1' = 2, so Alpha3; Input.GetKeyDown reports it during the first
                // frame of the next wait only.
                Input.PressKey(KeyCode.Alpha1 + (w[1][0] - '1'));
                break;
            // && stops at the first name that fails, so Collider reports only that one, and the
            // bare case below then does nothing more; touch calls Physics.Touch, leave calls
            // Physics.Part.
            case "touch" or "leave" when Collider(w[1]) is Collider a && Collider(w[2]) is Collider b:
                (w[0] == "touch" ? (Action<Collider, Collider>)Physics.Touch : Physics.Part)(a, b);
                break;
            case "touch" or "leave":
                break;
            case "wait":
                // World.Run rounds seconds to whole 0.02 s frames: wait 1 runs 50, wait 0.005 runs
                // none.
                World.Run(Number(w[1]));
                break;
            case "show" when Named(w[1]) is GameObject go:
                Show(go);
                break;
            case "show":
                break;
            default:
                Console.WriteLine("unknown command: " + string.Join(' ', w));
                break;
        }
    }

    private static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    private static GameObject Named(string name)
    {
        GameObject go = Level.Find(name);
        if (go == null)
        {
            Console.WriteLine("no object named " + name);
        }
        return go;
    }

    private static Collider Collider(string name)
    {
        GameObject go = Named(name);
        Collider c = go?.GetComponent<Collider>();
        if (go != null && c == null)
        {
            Console.WriteLine(name + " has no collider");
        }
        return c;
    }

    private static void Show(GameObject go)
    {
        Console.WriteLine($"{go.name}: active {go.activeSelf}, position {go.transform.position}, rotation {go.transform.rotation}, parent {go.transform.parent?.name ?? "none"}, tag {go.tag}");
        foreach (Component c in go.GetComponents<Component>())
        {
            Console.WriteLine($"  {c.GetType().Name}{(c is Behaviour { enabled: false } ? " (disabled)" : "")}");
            // The walk stops below MonoBehaviour, Behaviour or Component, and DeclaredOnly keeps
            // each level to its own fields; global-namespace types also list non-public fields,
            // namespaced ones only public ones, plus public statics at each level.
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(t.Namespace == null ? Fields : Fields & ~BindingFlags.NonPublic).Concat(t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.DeclaredOnly)))
                {
                    // A backing field such as <Speed>k__BackingField prints as Speed; a static
                    // field is read with a null target.
                    Console.WriteLine($"    {f.Name.Replace(">k__BackingField", "").TrimStart('<')}: {Format(f.GetValue(f.IsStatic ? null : c))}");
                }
            }
        }
    }

    private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// Order matters: a Unity object prints its name, or null once destroyed, and strings come
    /// before IEnumerable so text is not split into characters; a struct with the default ToString
    /// expands to its fields, e.g. {a 1, b 2}.
    /// </summary>
    private static string Format(object value) => value switch
    {
        null => "null",
        UnityEngine.Object o => o ? o.name : "null",
        string s => s,
        IEnumerable items => "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]",
        _ when value.GetType().IsValueType && value.ToString() == value.GetType().ToString() =>
            "{" + string.Join(", ", value.GetType().GetFields(Fields).Select(f => f.Name + " " + Format(f.GetValue(value)))) + "}",
        _ => value.ToString()
    };
}

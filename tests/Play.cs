/*
 * Base for every test class. xUnit creates a new instance per test, so each test gets its own Host
 * and drives it with text commands, and objects are looked up by name through Level. The assembly
 * attribute makes tests run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's level through the example's own commands.
public abstract class Play
{
    protected readonly Host host = new Host();

    protected void Do(params string[] lines) => lines.ToList().ForEach(host.Do);

    /// <summary>
    /// By 4.1 seconds StartTests sees the intro hand over to the game state.
    /// </summary>
    protected void Started() => Do("click start", "wait 4.1");

    protected string Logged(params string[] lines)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Do(lines);
        Console.SetOut(console);
        return log.ToString();
    }

    protected static GameObject Find(string name) => Level.Find(name);

    protected static T Get<T>(string name) => Find(name).GetComponent<T>();

    protected static Vector3 Velocity(string name) => Get<Rigidbody>(name).linearVelocity;
}

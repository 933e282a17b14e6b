using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's level through the example's own commands.
public abstract class Play
{
    protected readonly Host host = new Host();

    protected void Do(params string[] lines) => lines.ToList().ForEach(host.Do);

    protected static GameObject Find(string name) => Level.Find(name);

    protected static T Get<T>(string name) => Find(name).GetComponent<T>();

    protected static object Field(Object target, string name) =>
        target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
}

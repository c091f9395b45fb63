using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh launch: no objects, scenes or stored values, and the game's static
/// flags cleared.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Fresh();
    }

    protected static void Fresh()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(3);
        foreach (var f in typeof(managerSC).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
        {
            if (!f.IsLiteral && !f.IsInitOnly && f.FieldType != typeof(string))
            {
                f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            }
        }
    }

    protected static GameObject Obj(string name, Transform parent = null, string tag = "Untagged", int layer = 0)
    {
        return Scene2D.Obj(name, parent, tag, layer);
    }

    protected static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        return Obj(name, parent).AddComponent<T>();
    }

    /// <summary>Runs frames until the condition holds, failing after the given seconds.</summary>
    protected static void Until(Func<bool> done, float seconds = 60)
    {
        for (int i = 0; i < seconds / Engine.Step && !done(); i++)
        {
            Engine.Frame();
        }
        Assert.True(done());
    }

    /// <summary>Builds a scene in code, as the engine loads one, and loads it.</summary>
    protected static void Scene(Action build, string name = "Test")
    {
        Engine.AddScene(name, build);
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings - 1);
    }
}

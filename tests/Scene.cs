using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[CollectionDefinition("Scene")]
public class SceneCollection : ICollectionFixture<Scene>
{
}

/// <summary>
/// The example's scene loaded once into the test process, for the rule tests that call the game's
/// classes directly. Tests of the "Scene" collection run one at a time, each from a stopped game.
/// </summary>
public class Scene
{
    public Scene()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory("scene").FullName;
        Engine.LoadScene(GameScene.Build);
        Run(4);
    }

    public static GameController Game
    {
        get { return MonoBehaviourSingleton<GameController>.Instance; }
    }

    public static WeaponsController Weapons
    {
        get { return MonoBehaviourSingleton<WeaponsController>.Instance; }
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.CeilToInt(seconds * 60); i++)
        {
            Engine.Frame();
        }
    }

    // A stopped game, paused once, with no menu open and nothing built.
    public static void Stop()
    {
        MenuController.CloseAll();
        if (GameController.IsGameStarted)
        {
            Game.StopGame();
        }
        Weapons.OnGameReset();
        Set(typeof(GameController), null, "m_paused", 1);
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;
        Run(2);
    }

    // A running game with a fresh ragdoll.
    public static Ragdoll Play()
    {
        GameController.Unpause();
        Run(0.05f);
        return Game.CurrentRagdoll;
    }

    public static T Place<T>(string name, float x, float y, float angle) where T : Weapon
    {
        var weapon = (T)Weapons.Create(name);
        weapon.transform.SetParent(Weapons.transform, false);
        weapon.transform.position = new Vector3(x, y, 0);
        weapon.transform.rotation = Quaternion.Euler(0, 0, angle);
        weapon.Builded = true;
        return weapon;
    }

    public static string Material(Component c)
    {
        return c.GetComponentInChildren<MeshRenderer>().materials[0].name;
    }

    public static object Get(object target, string field)
    {
        return Field(target.GetType(), field).GetValue(target);
    }

    public static void Set(System.Type type, object target, string field, object value)
    {
        Field(type, field).SetValue(target, value);
    }

    static FieldInfo Field(System.Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return f;
            }
        }
        throw new System.MissingFieldException(type.Name, name);
    }
}

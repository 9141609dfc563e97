/*
 * Main points Application.persistentDataPath at an absolute data folder, builds the scene, runs a
 * first frame, then reads commands until input ends or quit arrives. Run turns each command into
 * simulated input: mouse positions go to Input, presses and clicks go to EventSystem, keys are
 * held for one frame, and look prints the visible UI. Commands that name an object resolve it with
 * Find and Matches; a missing or inactive target prints a message and the command does nothing.
 * s_Pressed links a press or down to a later up, which clicks only if the pointer is still over
 * the same object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: loads the scene built in code into the engine stand-in, then runs the game from host
/// commands read from standard input, one a line, each followed by one frame.
/// </summary>
public static class Program
{
    /// <summary>
    /// The object the button went down on, or null; click and up both clear it.
    /// </summary>
    static GameObject s_Pressed;

    public static void Main(string[] args)
    {
        // The first argument or "data", made absolute and created before any scene code runs.
        string dataDir = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
        Directory.CreateDirectory(dataDir);
        Application.persistentDataPath = dataDir;
        Engine.LoadScene(GameScene.Build);
        // This first frame runs Start on the scene's components before any command is read.
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // At most two parts, so "mouse 10 20" keeps "10 20" as one argument; spaces left in
            // front of it are trimmed at the Run call.
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            Run(words[0], words.Length > 1 ? words[1].Trim() : "");
            Engine.Frame();
        }
    }

    static void Run(string command, string arg)
    {
        GameObject go;
        switch (command)
        {
            case "wait":
                // The command's own frame is the last of them.
                int frames = (int)Math.Round(float.Parse(arg, CultureInfo.InvariantCulture) * 60);
                // E.g. "wait 0.5" gives 30 frames: 29 here plus the one Main runs after Run. A
                // zero or negative wait runs no frames here, so only Main's frame passes.
                for (int i = 1; i < frames; i++)
                {
                    Engine.Frame();
                }
                break;
            case "click":
                if ((go = Find(arg)) != null)
                {
                    // The click goes to go itself after one held frame, whatever now lies over its
                    // point; counting Main's frame, three frames pass after the press.
                    MoveTo(go);
                    Down(go);
                    Engine.Frame();
                    Input.SetMouseButton(false);
                    EventSystem.current.Click(go);
                    s_Pressed = null;
                    Engine.Frame();
                }
                break;
            case "press":
                if ((go = Find(arg)) != null)
                {
                    MoveTo(go);
                    // Leaves the button held; a later up completes the click.
                    Down(go);
                }
                break;
            case "mouse":
                string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Input.SetMousePosition(new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0));
                break;
            case "at":
                if ((go = Find(arg)) != null)
                {
                    MoveTo(go);
                }
                break;
            case "down":
                // Over nothing, s_Pressed becomes null, so the following up clicks nothing.
                Down(Target());
                break;
            case "up":
                Input.SetMouseButton(false);
                // The release must land on the same object the press went down on.
                if (s_Pressed != null && Target() == s_Pressed)
                {
                    EventSystem.current.Click(s_Pressed);
                }
                s_Pressed = null;
                break;
            case "key":
                // Names are KeyCode member names matched case-sensitively, e.g. "key Escape".
                if (!Enum.TryParse(arg, out KeyCode key))
                {
                    Console.WriteLine("Unknown key " + arg);
                    break;
                }
                Input.SetKey(key, true);
                Engine.Frame();
                Input.SetKey(key, false);
                break;
            case "pause":
                Engine.ApplicationPause(true);
                break;
            case "resume":
                Engine.ApplicationPause(false);
                break;
            case "look":
                Look();
                break;
            default:
                Console.WriteLine("Unknown command " + command);
                break;
        }
    }

    static void MoveTo(GameObject go)
    {
        Vector3 p = EventSystem.ScreenPointOf(go);
        Input.SetMousePosition(new Vector3(p.x, p.y, 0));
    }

    static void Down(GameObject target)
    {
        Input.SetMouseButton(true);
        s_Pressed = target;
        if (target != null)
        {
            EventSystem.current.Press(target);
        }
    }

    // What the pointer is over: the topmost UI graphic, else a chest through the main camera.
    static GameObject Target()
    {
        var results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = Input.mousePosition }, results);
        if (results.Count > 0)
        {
            return results[0].gameObject;
        }
        if (Camera.main == null)
        {
            return null;
        }
        // A ray of depth 100 tested against the Chest layer only; the first of the hits is
        // returned.
        var hits = Physics2D.GetRayIntersectionAll(Camera.main.ScreenPointToRay(Input.mousePosition), 100, LayerMask.GetMask("Chest"));
        return hits.Length > 0 ? hits[0].transform.gameObject : null;
    }

    // NAME is an object's name or the last names of its path joined by '/'; a clone answers to its
    // prefab's name too. Active objects come first.
    static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        GameObject found = null;
        foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            foreach (var t in root.GetComponentsInChildren<Transform>(true))
            {
                // A later match replaces an earlier one only when it is active and the earlier one
                // is not, so the first active match in search order wins; e.g. an inactive "Panel"
                // followed by an active "Panel" gives the active one.
                if (Matches(t, names) && (found == null || (!found.activeInHierarchy && t.gameObject.activeInHierarchy)))
                {
                    found = t.gameObject;
                }
            }
        }
        if (found == null || !found.activeInHierarchy)
        {
            Console.WriteLine((found == null ? "Not found: " : "Not active: ") + path);
            return null;
        }
        return found;
    }

    static bool Matches(Transform t, string[] names)
    {
        // Compares names from the last path entry upward through the parents, so a path may start
        // at any level: "Menu/Play" matches Canvas/Menu/Play. A chain that runs out of parents
        // before the entries run out fails.
        for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
        {
            if (t == null || (t.name != names[i] && t.name != names[i] + "(Clone)"))
            {
                return false;
            }
        }
        return true;
    }

    // The screen: every active Text and slider, and each button that can't be pressed.
    static void Look()
    {
        foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            foreach (var t in root.GetComponentsInChildren<Transform>())
            {
                var text = t.GetComponent<Text>();
                if (text != null && text.enabled)
                {
                    Console.WriteLine(PathOf(t) + ": " + text.text);
                }
                var slider = t.GetComponent<Slider>();
                if (slider != null && slider.enabled)
                {
                    Console.WriteLine(PathOf(t) + ": " + slider.value.ToString(CultureInfo.InvariantCulture));
                }
                var button = t.GetComponent<Button>();
                if (button != null && button.enabled && !button.interactable)
                {
                    Console.WriteLine(PathOf(t) + ": [disabled]");
                }
            }
        }
    }

    static string PathOf(Transform t)
    {
        // The full path from the root, in the form that Look prints and Find accepts.
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }
}

// The console player: stands in for the engine's scenes and touch input. It builds each scene in
// code (Scenes.cs), then reads one command a line from stdin and prints what the scene shows on
// stdout; the game's logs go to stderr.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static readonly Assembly Game = typeof(PlayController).Assembly;

    static int Main()
    {
        EngineLoop.SceneBuilder = Scenes.Build;
        EngineLoop.SceneLoaded = name => Console.WriteLine("scene: " + name);
        EngineLoop.LoadFirstScene("Loading");
        // The boot runs for a second, as every command does, so the first command meets its scene.
        EngineLoop.Run(1);
        Console.Out.Flush();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            if (!Run(words))
            {
                Console.WriteLine("unknown command: " + line.Trim());
            }
            Console.Out.Flush();
        }
        PlayerPrefs.Save();
        Console.Out.Flush();
        return 0;
    }

    static bool Run(string[] w)
    {
        string arg = w.Length > 1 ? w[1] : null;
        int n = 1;
        float seconds;
        switch (w[0])
        {
            case "show" when w.Length == 1:
                Show();
                return true;
            case "buttons" when w.Length == 1:
                List<string> names = Methods().Where(m => !Refused(m.c, m.m.Name)).Select(m => m.c.GetType().Name + "." + m.m.Name).Distinct().ToList();
                Console.WriteLine(names.Count == 0 ? "no buttons" : string.Join("\n", names));
                return true;
            case "press" when arg != null && (w.Length == 2 || (w.Length == 3 && int.TryParse(w[2], out n))):
                Press(arg, n);
                return true;
            case "swipe" when w.Length == 2:
                Swipe(arg);
                return true;
            case "wait" when w.Length == 2 && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds):
                EngineLoop.Run(seconds);
                return true;
            case "focus" when arg == "on" || arg == "off":
            case "pause" when arg == "on" || arg == "off":
                EngineLoop.Broadcast(w[0] == "focus" ? "OnApplicationFocus" : "OnApplicationPause", arg == "on");
                return true;
        }
        return false;
    }

    /// <summary>The objects active in hierarchy, depth first in scene order, with their paths.</summary>
    static IEnumerable<(GameObject go, string path)> Active()
    {
        foreach (GameObject root in EngineLoop.Roots())
        {
            foreach (var item in Walk(root.transform, root.name))
            {
                yield return item;
            }
        }
    }

    static IEnumerable<(GameObject, string)> Walk(Transform t, string path)
    {
        if (!t.gameObject.activeSelf)
        {
            yield break;
        }
        yield return (t.gameObject, path);
        foreach (Transform child in t)
        {
            foreach (var item in Walk(child, path + "/" + child.gameObject.name))
            {
                yield return item;
            }
        }
    }

    static void Show()
    {
        CrosswordBoard board = null;
        foreach (var (go, path) in Active())
        {
            string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>()?.text ?? go.GetComponent<TextMesh>()?.text;
            Sprite sprite = go.GetComponent<Image>()?.sprite ?? go.GetComponent<SpriteRenderer>()?.sprite;
            if (!string.IsNullOrEmpty(text))
            {
                Console.WriteLine(path + ": " + text);
            }
            else if (sprite != null)
            {
                Console.WriteLine(path + ": [" + sprite.name + "]");
            }
            board = board ?? go.GetComponent<CrosswordBoard>();
        }
        if (board == null)
        {
            return;
        }
        // The board's cells are its children named "row,col", each with a TextMesh empty until revealed.
        Dictionary<(int, int), string> cells = new Dictionary<(int, int), string>();
        foreach (TextMesh cell in board.GetComponentsInChildren<TextMesh>())
        {
            string[] rc = cell.gameObject.name.Split(',');
            if (rc.Length == 2 && int.TryParse(rc[0], out int row) && int.TryParse(rc[1], out int col))
            {
                cells[(row, col)] = cell.text;
            }
        }
        int rows = cells.Count == 0 ? 0 : cells.Keys.Max(k => k.Item1) + 1;
        int cols = cells.Count == 0 ? 0 : cells.Keys.Max(k => k.Item2) + 1;
        for (int r = 0; r < rows; r++)
        {
            string line = string.Empty;
            for (int c = 0; c < cols; c++)
            {
                line += !cells.TryGetValue((r, c), out string s) ? "." : s == string.Empty ? "_" : s;
            }
            Console.WriteLine("board: " + line);
        }
    }

    /// <summary>The public parameterless void methods declared by the game's active components, in scene order.</summary>
    static List<(MonoBehaviour c, MethodInfo m)> Methods()
    {
        List<(MonoBehaviour, MethodInfo)> found = new List<(MonoBehaviour, MethodInfo)>();
        foreach (MonoBehaviour c in EngineLoop.Roots().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()))
        {
            if (!c.enabled || c.GetType().Assembly != Game)
            {
                continue;
            }
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (m.ReturnType == typeof(void) && m.GetParameters().Length == 0 && !m.IsSpecialName)
                {
                    found.Add((c, m));
                }
            }
        }
        return found;
    }

    /// <summary>True when the scene taps this method through a Button that is hidden or not interactable.</summary>
    static bool Refused(MonoBehaviour target, string method)
    {
        return EngineLoop.Roots().SelectMany(r => r.GetComponentsInChildren<Button>(true))
            .Any(b => b.clickTarget == target && b.clickMethod == method && (!b.gameObject.activeInHierarchy || !b.interactable));
    }

    static void Press(string spec, int n)
    {
        int dot = spec.LastIndexOf('.');
        string type = dot < 0 ? null : spec.Substring(0, dot);
        string method = spec.Substring(dot + 1);
        // Any public parameterless void method of an enabled game component can be pressed, even
        // one that no button taps, unlike a Unity scene, where touch reaches only what a button
        // calls; Refused blocks a method only when a button taps it and that button is hidden or
        // not interactable.
        var hits = Methods().Where(m => m.m.Name == method && (type == null || m.c.GetType().Name == type)).ToList();
        if (n < 1 || n > hits.Count)
        {
            Console.WriteLine("nothing to press: " + spec + (n > 1 ? " " + n : string.Empty));
            return;
        }
        var (c, m) = hits[n - 1];
        if (Refused(c, m.Name))
        {
            Console.WriteLine("refused: the button for " + c.GetType().Name + "." + m.Name + " is hidden or not interactable");
            return;
        }
        try
        {
            m.Invoke(c, null);
        }
        catch (TargetInvocationException e)
        {
            Console.Error.WriteLine(e.InnerException);
        }
        EngineLoop.Run(1);
    }

    static void Swipe(string letters)
    {
        CakeLettersController controller = Active().Select(a => a.go.GetComponent<CakeLettersController>()).FirstOrDefault(c => c != null);
        if (controller == null)
        {
            Console.WriteLine("no cake letters in this scene");
            return;
        }
        List<CakeLetter> path = new List<CakeLetter>();
        foreach (char ch in letters)
        {
            CakeLetter next = controller.GetCakeLetterList().FirstOrDefault(l => !path.Contains(l) && string.Equals(l.letter, ch.ToString(), StringComparison.OrdinalIgnoreCase));
            if (next == null)
            {
                Console.WriteLine("no cake letter " + ch + " left for " + letters);
                return;
            }
            path.Add(next);
        }
        foreach (CakeLetter letter in path)
        {
            Input.SetPointer(letter.transform.position, true);
            EngineLoop.Step();
        }
        Input.SetPointer(path[path.Count - 1].transform.position, false);
        EngineLoop.Step();
        EngineLoop.Run(1);
    }
}

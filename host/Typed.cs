// The player's input typed on standard input, one command a line, applied before the next frame:
// what the screen, mouse and keyboard would give the game's scripts.
//   click PATH | type PATH TEXT | key NAME [SECONDS] | axis NAME VALUE | slide PATH VALUE | pick PATH ITEM
//   | mouse X Y | gui LABEL | show [PATH] | wait SECONDS | quit
// PATH is an object's slash-separated path, or its end (down to a unique name).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace GameHost
{
    public static class Typed
    {
        static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        static readonly Dictionary<string, float> releases = new Dictionary<string, float>();
        static float waitUntil;
        public static bool Quit { get; private set; }

        public static void Start()
        {
            new Thread(() => { string line; while ((line = Console.In.ReadLine()) != null) lines.Enqueue(line); }) { IsBackground = true }.Start();
        }

        // Releases the keys held long enough, then applies the next line that has come, unless waiting:
        // one a frame, as a player's clicks come on frames of their own.
        public static void Apply()
        {
            foreach (KeyValuePair<string, float> r in releases.Where(r => Time.time >= r.Value).ToList())
            {
                Host.ReleaseKey(r.Key);
                releases.Remove(r.Key);
            }
            if (!Quit && Time.time >= waitUntil && lines.TryDequeue(out string line) && line.Trim().Length > 0) Do(line.Trim());
        }

        static void Do(string line)
        {
            string[] words = line.Split(' ', 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "click":
                    GameObject target = Resolve(rest);
                    if (target == null) return;
                    if (target.GetComponent<Collider>() != null && !target.GetComponent<Collider>().enabled) Debug.Log("Host: " + rest + " is disabled");
                    else Host.Click(target);
                    break;
                case "type":
                    UIInput input = Leading<UIInput>(args, out string text);
                    if (input == null) { Debug.Log("Host: no input at " + rest); return; }
                    input.selected = true;
                    input.text = text;
                    input.Submit();
                    break;
                case "slide":
                    // As a drag would: the slider's value set, its OnSliderChange sent.
                    UISlider slider = args.Length > 1 ? Leading<UISlider>(args.SkipLast(1).ToArray(), out _) : null;
                    if (slider == null || !float.TryParse(args[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out float to)) { Debug.Log("Host: slide PATH VALUE"); return; }
                    slider.sliderValue = to;
                    break;
                case "pick":
                    // As a click on the list's item would: the selection made, its OnSelectionChange sent.
                    UIPopupList list = Leading<UIPopupList>(args, out string item);
                    if (list == null) Debug.Log("Host: no list at " + rest);
                    else if (!list.items.Contains(item)) Debug.Log("Host: no item " + item + " in " + PathOf(list.transform));
                    else list.selection = item;
                    break;
                case "mouse":
                    if (args.Length != 2 || !float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) { Debug.Log("Host: mouse X Y"); return; }
                    Host.SetMousePosition(new Vector3(x, y, 0f));
                    break;
                case "key":
                    if (args.Length == 0 || !Enum.TryParse(args[0], true, out KeyCode key) || (args.Length > 1 && !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _))) { Debug.Log("Host: no key " + rest); return; }
                    Host.PressKey(key.ToString());
                    releases[key.ToString()] = Time.time + (args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 0f);
                    break;
                case "axis":
                    if (args.Length != 2 || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value)) { Debug.Log("Host: axis NAME VALUE"); return; }
                    Host.SetAxis(args[0], value);
                    break;
                case "gui": Host.PressButton(rest); break;
                case "show":
                    GameObject under = rest.Length == 0 ? null : Resolve(rest);
                    if (rest.Length > 0 && under == null) return;
                    foreach (MonoBehaviour shown in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)).Where(c => c is UILabel l ? l.alpha > 0f : c is UISlider))
                        if (under == null || shown.transform.IsChildOf(under.transform))
                            Debug.Log("  " + PathOf(shown.transform) + ": " + (shown is UILabel l ? l.text : ((UISlider)shown).sliderValue.ToString("0.00", CultureInfo.InvariantCulture)));
                    break;
                case "wait":
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) { Debug.Log("Host: wait SECONDS"); return; }
                    waitUntil = Time.time + seconds;
                    break;
                case "quit": Quit = true; break;
                default: Debug.Log("Host: unknown command " + words[0]); break;
            }
        }

        static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

        // The active objects whose path is PATH or ends with "/" + PATH.
        static IEnumerable<GameObject> Find(string path)
        {
            return UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>()
                .Where(g => { string p = PathOf(g.transform); return p == path || p.EndsWith("/" + path, StringComparison.Ordinal); });
        }

        // The control of type T at the longest leading words that name one; the words after them are the rest.
        static T Leading<T>(string[] args, out string after) where T : Component
        {
            for (int n = args.Length; n > 0; n--)
            {
                GameObject[] found = Find(string.Join(" ", args.Take(n))).Take(2).ToArray();
                T control = found.Length == 1 ? found[0].GetComponentInChildren<T>() : null;
                after = string.Join(" ", args.Skip(n));
                if (control != null) return control;
            }
            after = "";
            return null;
        }

        static GameObject Resolve(string path)
        {
            GameObject[] found = Find(path).Take(2).ToArray();
            if (found.Length == 1) return found[0];
            Debug.Log("Host: " + (found.Length == 0 ? "no object at " : "more than one object at ") + path);
            return null;
        }
    }
}

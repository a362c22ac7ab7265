/*
 * Turns one typed line into actions on the host. Run splits the line into words, Execute
 * dispatches on the first word, and most commands finish with Host.Step so their effect appears at
 * once. Find resolves names, paths or shown texts to live scene objects, and Path prints objects
 * back as slash-separated paths. The pointer position is kept between calls so that release reuses
 * the last press or drag point.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.ExternalServices.Ads;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The typed commands: each runs on the host and returns what was printed meanwhile (also written out).
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// The last point given to press or drag.
        /// </summary>
        static Vector3 pointer;

        public static string Run(string line)
        {
            var output = Console.Out;
            var captured = new StringWriter();
            // Output is redirected for the whole command, error lines included. The finally block
            // restores the writer even when Execute throws.
            Console.SetOut(captured);
            try
            {
                // Splits on whitespace and keeps quoted runs whole without the quotes. For
                // example, click "Privacy policy" gives click and Privacy policy.
                Execute(Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray());
            }
            catch (Exception e)
            {
                // Failures such as a missing argument (IndexOutOfRangeException) or an unknown
                // object are printed, not rethrown.
                Console.WriteLine($"[Error] {e.GetType().Name}: {e.Message}");
            }
            finally
            {
                Console.SetOut(output);
            }
            // The captured text is echoed to the real console as well as returned.
            output.Write(captured);
            return captured.ToString();
        }

        static void Execute(string[] args)
        {
            if (args.Length == 0) return;
            switch (args[0])
            {
                case "wait":
                    Host.RunSeconds(Number(args[1]));
                    return;
                case "click":
                    // Find may hit the label under a button, so GetComponentInParent climbs up to
                    // the Button.
                    var button = Find(args[1]).GetComponentInParent<Button>();
                    Console.WriteLine(Host.Click(button) ? $"clicked {Path(button.gameObject)}" : $"{args[1]} is not clickable");
                    break;
                case "press":
                case "drag":
                    pointer = new Vector3(Number(args[1]), Number(args[2]));
                    Host.SetPointer(true, pointer);
                    break;
                case "release":
                    Host.SetPointer(false, pointer);
                    break;
                case "touch":
                    // b is chosen nearest to a, so when two objects share a name the closer one is
                    // used.
                    GameObject a = Find(args[1]), b = Find(args[2], a);
                    // The contact uses a's velocity relative to b. An object with no Rigidbody
                    // counts as still.
                    Host.Contact(a.GetComponent<Collider>(), b.GetComponent<Collider>(), Velocity(a) - Velocity(b));
                    break;
                case "send":
                    Find(args[1]).SendMessage(args[2], args.Length > 3 ? Value(args[3]) : null);
                    break;
                case "load":
                    // A whole number loads by build index, and anything else loads by scene name.
                    if (int.TryParse(args[1], out int index)) SceneManager.LoadScene(index);
                    else SceneManager.LoadScene(args[1]);
                    Host.Step();
                    break;
                case "away":
                    // The app goes to the background that many hours: it loses focus and pauses, the saved collection
                    // time moves back, it resumes and gets focus again, and the race scene starts again.
                    Host.SetFocus(false);
                    Host.SetPause(true);
                    // For example, away 8 moves LastCollectedTime eight hours earlier. When no
                    // time is saved, the current time is used as the starting point.
                    DataSave.Set("LastCollectedTime", DataSave.Get("LastCollectedTime", DateTime.Now).AddHours(-Number(args[1])));
                    Host.SetPause(false);
                    Host.SetFocus(true);
                    SceneManager.LoadScene(0);
                    Host.Step();
                    break;
                case "nofill":
                    // The ad network has no ad to give until "nofill off".
                    MoPubProvider.NoFill = args.Length < 2 || args[1] != "off";
                    Console.WriteLine(MoPubProvider.NoFill ? "ads: no fill" : "ads: filled");
                    return;
                case "screen":
                    foreach (var go in Host.SceneObjects())
                    {
                        var text = go.GetComponent<Text>();
                        // Only enabled, active, non-empty texts are printed.
                        if (text != null && text.enabled && go.activeInHierarchy && text.text != "") Console.WriteLine($"{Path(go)}: {text.text}");
                    }
                    return;
                default:
                    Console.WriteLine($"unknown command {args[0]}");
                    return;
            }
            // Only the commands that break out of the switch reach this step. wait, nofill, screen
            // and unknown commands return earlier.
            Host.Step();
        }

        /// <summary>
        /// A live scene object by name (a copy's "(Clone)" left off), by path ("Parent/Child", ancestors in
        /// order) or by the text it shows; an active one first, then the one nearest to near.
        /// </summary>
        static GameObject Find(string key, GameObject near = null)
        {
            var parts = key.Split('/');
            // Active objects sort first. Within each group, objects sort by distance to near when
            // it is given.
            var objects = Host.SceneObjects().OrderBy(g => g.activeInHierarchy ? 0 : 1)
                .ThenBy(g => near == null ? 0 : Vector3.Distance(g.transform.position, near.transform.position)).ToList();
            var found = objects.FirstOrDefault(g => Matches(g, parts))
                        ?? objects.FirstOrDefault(g => g.GetComponent<Text>() is { } t && t.text == key);
            // When nothing matches, this throws ArgumentException, which Run prints as an error
            // line.
            return found ?? throw new ArgumentException($"no object {key}");
        }

        static bool Matches(GameObject go, string[] parts)
        {
            var t = go.transform;
            // The last part must name the object itself. Earlier parts must appear among its
            // ancestors in order, but not necessarily next to each other, so A/C matches A/B/C.
            if (!Named(t, parts[^1])) return false;
            int i = parts.Length - 2;
            for (t = t.parent; t != null && i >= 0; t = t.parent)
                if (Named(t, parts[i])) i--;
            return i < 0;
        }

        /// <summary>
        /// Also accepts an Instantiate copy, whose name ends in (Clone).
        /// </summary>
        static bool Named(Transform t, string name) => t.name == name || t.name == name + "(Clone)";

        static string Path(GameObject go) => go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;

        static Vector3 Velocity(GameObject go) => go.GetComponentInParent<Rigidbody>()?.velocity ?? Vector3.zero;

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>
        /// Tries int first, then float, and otherwise keeps the string: 3 becomes int 3, 2.5
        /// becomes float 2.5, and yes stays a string.
        /// </summary>
        static object Value(string s) => int.TryParse(s, out int i) ? i : float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : s;
    }
}

/*
 * Turns typed command lines into frames, key presses, clicks and touches on the Host player loop,
 * and prints back what the UI shows. Run splits a line into words and dispatches on the first one;
 * most input commands then run one or more Host frames so the effect takes hold. Resolve reads
 * slash paths with optional [n] sibling indices, and PathOf writes paths in the same form, so
 * paths printed by screen or show can be passed to click, type, slide, show and wait. Start must
 * run before any command so the scenes exist and the splash scene is loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The player's side: typed commands become frames, keys, clicks and touches, and
    /// what the screen shows is printed back.</summary>
    public static class Shell
    {
        public const string Help = "commands: frames N | key K | hold K N | click PATH | type PATH TEXT | slide PATH VALUE | stick NAME AXIS VALUE | screen | show PATH | wait PATH TEXT N | quit";

        /// <summary>Starts the game in its splash scene; the player's commands run it on.</summary>
        public static void Start()
        {
            // Registration has to come first, because Host.Start loads the scene straight from the
            // registered table.
            Scenes.Register();
            Host.Start("Splash");
        }

        public static string Run(string line)
        {
            // RemoveEmptyEntries collapses runs of spaces, so "type Box a  b" sets the text "a b".
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return string.Empty;
            // Rejoins the words from index from onward with single spaces, so multi-word key
            // names, paths and texts survive the split.
            string rest(int from) { return string.Join(" ", words.Skip(from)); }
            try
            {
                switch (words[0])
                {
                    case "frames":
                        Host.Frames(int.Parse(words[1]));
                        return string.Empty;
                    case "key":
                        // The key is down for one frame and up on the next, because a key set here
                        // only counts from the next Frame.
                        KeyCode key = Host.ParseKey(rest(1));
                        Host.SetKey(key, true);
                        Host.Frame();
                        Host.SetKey(key, false);
                        Host.Frame();
                        return string.Empty;
                    case "hold":
                        // The key name is every word between the command and the last word, so
                        // "hold left shift 30" holds "left shift" for 30 frames. One extra frame
                        // then registers the release.
                        KeyCode held = Host.ParseKey(string.Join(" ", words.Skip(1).Take(words.Length - 2)));
                        Host.SetKey(held, true);
                        Host.Frames(int.Parse(words[words.Length - 1]));
                        Host.SetKey(held, false);
                        Host.Frame();
                        return string.Empty;
                    case "click":
                        Button button = Get<Button>(rest(1));
                        // A button on a panel scrolled off-screen is refused even when it is
                        // active and interactable. The frame afterwards is needed because Host
                        // queues the click and fires onClick in the next frame's Update.
                        if (OffScreen(button.gameObject) || !Host.Click(button)) return "not clickable: " + rest(1);
                        Host.Frame();
                        return string.Empty;
                    case "type":
                        // Only the single word after the command is the path, because the rest is
                        // the text. A path containing spaces therefore works with click and show
                        // but not here. No frame is run after the text is set.
                        Get<InputField>(words[1]).text = rest(2);
                        return string.Empty;
                    case "slide":
                        // Invariant culture makes "0.5" parse the same under any locale.
                        Get<Slider>(words[1]).value = float.Parse(words[2], CultureInfo.InvariantCulture);
                        Host.Frame();
                        return string.Empty;
                    case "stick":
                        // No frame runs here; the stick value stays set until changed, so later
                        // frames read it.
                        Host.SetStick(words[1], words[2], float.Parse(words[3], CultureInfo.InvariantCulture));
                        return string.Empty;
                    case "screen":
                        return Screen();
                    case "show":
                        return Show(Resolve(rest(1)), rest(1));
                    case "wait":
                        string path = words[1];
                        // The text is every word between the path and the frame count: "wait
                        // /Canvas/Score Game Over 100" looks for "Game Over" for up to 100 frames.
                        // With no text words, the text is empty and any object that has a text
                        // matches.
                        string text = string.Join(" ", words.Skip(2).Take(words.Length - 3));
                        int frames = int.Parse(words[words.Length - 1]);
                        for (int i = 0; i < frames; i++)
                        {
                            // The path is resolved again on each try, so an object that appears or
                            // becomes active during the wait is found.
                            GameObject go = Resolve(path);
                            // Text that has faded out reads as empty, so it never matches a
                            // non-empty search.
                            if (go != null && TextOf(go) != null && TextOf(go).Contains(text)) return "ok";
                            Host.Frame();
                            Thread.Sleep(20);
                        }
                        return "timeout waiting for \"" + text + "\" in " + path;
                    case "help":
                        return Help;
                    default:
                        return "unknown command: " + words[0] + "\n" + Help;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is InvalidOperationException)
            {
                return "error: " + e.Message;
            }
        }

        static T Get<T>(string path) where T : Component
        {
            GameObject go = Resolve(path);
            // These throws are ArgumentExceptions so that Run's filter turns them into replies.
            if (go == null) throw new ArgumentException("no active object at " + path);
            T c = go.GetComponent<T>();
            if (c == null) throw new ArgumentException("no " + typeof(T).Name + " at " + path);
            return c;
        }

        static IEnumerable<GameObject> Roots()
        {
            // The [n] index among roots follows the order of this list; Resolve and PathOf both
            // use it, so their indices agree.
            return UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null);
        }

        static IEnumerable<Transform> Children(Transform t)
        {
            foreach (Transform child in t) yield return child;
        }

        /// <summary>An active object by its path from a root; "Name[2]" picks the third of the
        /// siblings that share a name.</summary>
        public static GameObject Resolve(string path)
        {
            IEnumerable<GameObject> level = Roots();
            GameObject found = null;
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string name = part;
                int index = 0;
                // Requiring bracket > 0 means a name that starts with "[" is not split. "Row[2]"
                // picks the third sibling named "Row", and a plain name picks the first.
                int bracket = part.LastIndexOf('[');
                if (bracket > 0 && part.EndsWith("]"))
                {
                    name = part.Substring(0, bracket);
                    index = int.Parse(part.Substring(bracket + 1, part.Length - bracket - 2));
                }
                found = level.Where(g => g.name == name).ElementAtOrDefault(index);
                // Fewer matching siblings than the index, or an inactive object anywhere along the
                // path, gives null. Only objects active in the hierarchy are ever returned.
                if (found == null || !found.activeInHierarchy) return null;
                level = Children(found.transform).Select(t => t.gameObject);
            }
            return found;
        }

        static string PathOf(GameObject go)
        {
            List<string> parts = new List<string>();
            // Walks from the object up to its root, putting each name at the front.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                IEnumerable<GameObject> siblings = t.parent == null ? Roots() : Children(t.parent).Select(c => c.gameObject);
                List<GameObject> same = siblings.Where(g => g.name == t.name).ToList();
                // An index is written only when names repeat. With two "Row" children under
                // "List", the second is written as "List/Row[1]" and a lone "Title" stays bare.
                // Inactive siblings are counted here, just as in Resolve.
                parts.Insert(0, same.Count > 1 ? t.name + "[" + same.IndexOf(t.gameObject) + "]" : t.name);
            }
            return "/" + string.Join("/", parts);
        }

        static string TextOf(GameObject go)
        {
            Text text = go.GetComponent<Text>();
            // A disabled Text is skipped. An enabled one whose colour alpha times crossFadeAlpha
            // is below 0.01 (for example alpha 1 with crossFadeAlpha 0) gives "" rather than null,
            // so screen leaves it out. TextMesh has no such fade test. Null means the object has
            // neither component.
            if (text != null && text.enabled) return text.color.a * text.crossFadeAlpha < 0.01f ? string.Empty : text.text;
            TextMesh mesh = go.GetComponent<TextMesh>();
            return mesh != null ? mesh.text : null;
        }

        /// <summary>A UI object moved left, right or above the 1280x800 screen (a panel scrolled
        /// away, the other score page); lists run on below it and stay reachable. A panel that
        /// settles a hair short of the left edge has arrived there.</summary>
        static bool OffScreen(GameObject go)
        {
            Vector3 p = go.transform.position;
            // Only RectTransform objects can be off-screen; world objects never are. An object
            // below the bottom edge does not count. With a width of 1280, x = -0.3 is on screen
            // and x = 1280 is off.
            return go.transform is RectTransform && (p.x < -0.5f || p.x >= UnityEngine.Screen.width || p.y > UnityEngine.Screen.height);
        }

        /// <summary>
        /// "A\nB\n" becomes "A | B | " and is trimmed to "A | B".
        /// </summary>
        static string OneLine(string text) { return text.Replace("\n", " | ").TrimEnd(' ', '|'); }

        /// <summary>Every active text that can be seen (not faded out) and every button, with its path.</summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            // Depth-first; an inactive object cuts off its whole subtree. Disabled and off-screen
            // buttons are still listed, with a mark.
            void Visit(GameObject go)
            {
                if (!go.activeInHierarchy) return;
                string path = PathOf(go);
                Button button = go.GetComponent<Button>();
                if (button != null && button.enabled) sb.AppendLine("[button] " + path + (button.interactable ? string.Empty : " (disabled)") + (OffScreen(go) ? " (off-screen)" : string.Empty));
                InputField input = go.GetComponent<InputField>();
                if (input != null) sb.AppendLine("[input] " + path + ": " + input.text);
                Slider slider = go.GetComponent<Slider>();
                // "0.##" prints 0.5 as "0.5" and 1 as "1".
                if (slider != null) sb.AppendLine("[slider] " + path + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
                string text = TextOf(go);
                if (!string.IsNullOrEmpty(text)) sb.AppendLine(path + (OffScreen(go) ? " (off-screen)" : string.Empty) + ": " + OneLine(text));
                foreach (Transform child in go.transform) Visit(child.gameObject);
            }
            foreach (GameObject root in Roots()) Visit(root);
            // TrimEnd removes the last line's newline.
            return sb.ToString().TrimEnd();
        }

        static string Show(GameObject go, string path)
        {
            if (go == null) return "no active object at " + path;
            StringBuilder sb = new StringBuilder();
            // Uses PathOf rather than the typed path, so the reply shows the indexed form.
            sb.AppendLine(PathOf(go) + " position " + go.transform.position + " rotation " + go.transform.eulerAngles);
            sb.AppendLine("components: " + string.Join(", ", go.GetComponents<Component>().Select(c => c.GetType().Name)));
            string text = TextOf(go);
            if (text != null) sb.AppendLine("text: " + OneLine(text));
            Graphic graphic = go.GetComponent<Graphic>();
            // Any Graphic, including Text, Image and RawImage, reports the same alpha product that
            // TextOf tests.
            if (graphic != null) sb.AppendLine("alpha: " + (graphic.color.a * graphic.crossFadeAlpha).ToString("0.##", CultureInfo.InvariantCulture));
            RawImage image = go.GetComponent<RawImage>();
            if (image != null) sb.AppendLine("texture: " + (image.texture != null ? image.texture.width + "x" + image.texture.height : "none"));
            Renderer renderer = go.GetComponent<Renderer>();
            if (renderer != null) sb.AppendLine("renderer: " + (renderer.enabled ? "on" : "off") + (renderer.sharedMaterial != null ? ", material " + renderer.sharedMaterial.name : string.Empty));
            // Unlike screen, inactive children are listed here, marked.
            sb.Append("children: " + string.Join(", ", Children(go.transform).Select(t => t.name + (t.gameObject.activeSelf ? string.Empty : " (inactive)"))));
            return sb.ToString();
        }
    }
}

// The player: opens a game's scene (host/Scenes/<Game>.cs), runs frames and turns typed commands into input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Holds the pointer state that lasts between commands (pressed, hovered). Everything else is
    /// static Engine state, which Open points at the newest player through Engine.output. Games
    /// keys drop the Scene suffix, so ApplePickingScene is opened as ApplePicking.
    /// </summary>
    public sealed class Player
    {
        // Each scene is a class named <Game>Scene with `static void Build(SceneBuilder b)`.
        public static readonly Dictionary<string, Type> Games = typeof(Player).Assembly.GetTypes()
            .Where(t => t.Namespace == "Host.Scenes" && t.Name.EndsWith("Scene") && t.GetMethod("Build") != null)
            .ToDictionary(t => t.Name.Substring(0, t.Name.Length - "Scene".Length));

        /// <summary>
        /// The sink for every message the player reports. It is never null after Open, because Open
        /// passes a no-op when the caller gives none.
        /// </summary>
        readonly Action<string> output;
        /// <summary>
        /// pressed is the raycast hit of the last down command and is cleared by up. hovered is the
        /// object that last got pointer-enter, so the next hover knows whom to send pointer-exit.
        /// </summary>
        GameObject pressed, hovered;

        /// <summary>
        /// Private, so Open is the only way to get a player, and the scene is always built first.
        /// </summary>
        Player(Action<string> output) { this.output = output; }

        /// <summary>
        /// Engine.output is set and BeginScene(seed) is called before the scene's Build runs.
        /// EndScene, SetScreen and one Step follow before any command. An unknown game name throws
        /// KeyNotFoundException from Games, and an unknown platform name throws from Enum.Parse.
        /// </summary>
        public static Player Open(string game, string platform = null, int? seed = null, Action<string> output = null)
        {
            // Fixes number formatting for this thread, so Show prints 0.5 rather than 0,5 on any
            // machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            var player = new Player(output ?? (_ => { }));
            Engine.output = player.output;
            Engine.BeginScene(seed);
            // The platform is set before Build, so scene code that reads Application.platform
            // while building sees the chosen value.
            if (platform != null) Application.platform = Enum.Parse<RuntimePlatform>(platform);
            // Build is static, so Invoke gets a null target. An exception thrown inside it comes
            // back wrapped in TargetInvocationException.
            Games[game].GetMethod("Build").Invoke(null, new object[] { new SceneBuilder() });
            Engine.EndScene();
            Engine.SetScreen(Screen.width, Screen.height);
            Engine.Step();
            return player;
        }

        public IReadOnlyList<string> Errors => Engine.errors;

        // One command; false on quit.
        public bool Execute(string line)
        {
            // Words split on spaces; a name with spaces goes in double quotes.
            var tokens = System.Text.RegularExpressions.Regex.Matches(line.Trim(), "\"([^\"]*)\"|\\S+");
            // Group 1 holds a quoted word without its quotes. For example, click "Start Button"
            // gives the parts click and Start Button.
            string[] parts = tokens.Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
            // Blank lines and lines beginning with # do nothing and keep the run going.
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            try
            {
                // Commands that break reach the single Engine.Step after the switch. Those that
                // return true skip it; wait and type run the engine themselves, and drag steps it
                // itself.
                switch (parts[0])
                {
                    case "quit": return false;
                    // wait 1.5 runs 1.5 seconds. A missing argument raises
                    // IndexOutOfRangeException and is reported as a bad command.
                    case "wait": Engine.Run(float.Parse(parts[1], CultureInfo.InvariantCulture)); return true;
                    case "show": output(Show()); return true;
                    case "key":
                        Input.Tap(Key(parts[1]));
                        // Besides tapping the key, Backspace deletes directly in whichever field
                        // holds the focus, if any.
                        if (Key(parts[1]) == KeyCode.Backspace) InputField.focused?.Backspace();
                        break;
                    case "hold": Input.Hold(Key(parts[1])); break;
                    case "release": Input.Release(Key(parts[1])); break;
                    case "joy":
                        // joy [<object>] <x> <y>: the named joystick, or every active one.
                        var sticks = (parts.Length > 3 ? new[] { Find(parts[1]) } : Engine.SceneObjects())
                            .Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<UltimateJoystick>()).ToList();
                        // Only with four words is an object named. Find already fails for an
                        // unknown name, so this catches a named object that is inactive or has no
                        // joystick.
                        if (parts.Length > 3 && sticks.Count == 0) throw new PlayerException($"{parts[1]} is not an active joystick.");
                        foreach (UltimateJoystick j in sticks)
                        {
                            // The last two words are always the axes, each clamped to -1..1. For
                            // example, joy 2 -3 sets every active stick to horizontal 1, vertical
                            // -1.
                            j.horizontal = Mathf.Clamp(Float(parts[^2]), -1f, 1f);
                            j.vertical = Mathf.Clamp(Float(parts[^1]), -1f, 1f);
                        }
                        break;
                    case "click": Click(Find(parts[1])); break;
                    case "down": Down(Find(parts[1])); break;
                    case "up": Up(Find(parts[1])); break;
                    case "drag":
                        Drag(Find(parts[1]), parts.Length > 3 ? new Vector2(Float(parts[2]), Float(parts[3])) : Center(Find(parts[2])));
                        return true;
                    // The text is cut from the trimmed line, starting one character after the
                    // second token, so inner spaces and quotes stay as written: type Name hello
                    // world types "hello world". With nothing after the name, Substring throws
                    // ArgumentOutOfRangeException, which is caught as a bad command.
                    case "type": Type(Find(parts[1]), line.Trim().Substring(tokens[1].Index + tokens[1].Length + 1)); return true;
                    // An unknown word is reported but is not an error, so the run goes on.
                    default: output($"Unknown command: {parts[0]}"); return true;
                }
                Engine.Step();
            }
            catch (PlayerException e)
            {
                // PlayerException messages are meant for the user and are printed unchanged.
                output(e.Message);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                // Number parse failures, missing words and unknown key names (Enum.Parse throws
                // ArgumentException) all end here. Any other exception reaches the caller.
                output($"Bad command: {line.Trim()}");
            }
            // A failed command never stops the run; only quit returns false.
            return true;
        }

        /// <summary>
        /// Ignores Execute's result, so lines after a quit line still run.
        /// </summary>
        public void Run(params string[] lines)
        {
            foreach (string l in lines) Execute(l);
        }

        /// <summary>
        /// Separates user-facing failures, such as no such object or nothing under the pointer,
        /// from malformed commands, which Execute reports differently.
        /// </summary>
        sealed class PlayerException : Exception
        {
            public PlayerException(string message) : base(message) { }
        }

        static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);
        /// <summary>
        /// Case-insensitive, so "key space" gives KeyCode.Space.
        /// </summary>
        static KeyCode Key(string s) => Enum.Parse<KeyCode>(s, true);

        /// <summary>
        /// Builds the path from the root down by recursion. A segment gets a 1-based [N] only when
        /// siblings share its name: the second of two Button children under Panel becomes
        /// Panel/Button[2], which Find accepts back.
        /// </summary>
        public static string PathOf(GameObject g)
        {
            List<Transform> twins = SameNamed(g.transform);
            string name = twins.Count > 1 ? $"{g.name}[{twins.IndexOf(g.transform) + 1}]" : g.name;
            return g.transform.parent == null ? name : PathOf(g.transform.parent.gameObject) + "/" + name;
        }

        // An object by its path (or the end of its path) or by a unique name; active objects win a tie. Among children
        // of the same name, name[N] is the N-th of them in sibling order, as `show` numbers them.
        public static GameObject Find(string spec)
        {
            // Segments are matched from the end, so Panel/Button also matches Canvas/Panel/Button.
            string[] segments = spec.Split('/');
            var found = Engine.SceneObjects().Where(g => Matches(g.transform, segments)).ToList();
            // Inactive matches are dropped only when some match is active, so an inactive object
            // is still found when it is the only one.
            if (found.Any(g => g.activeInHierarchy)) found = found.Where(g => g.activeInHierarchy).ToList();
            if (found.Count == 0) throw new PlayerException($"No object {spec}.");
            // Lists every candidate's full path, which can be pasted back as an exact spec.
            if (found.Count > 1) throw new PlayerException($"{spec} is ambiguous: " + string.Join(", ", found.Select(PathOf)));
            return found[0];
        }

        static bool Matches(Transform t, string[] segments)
        {
            // Moves one parent up per segment, starting with the last segment. Running out of
            // parents fails, but ancestors above the first segment are not checked.
            for (int i = segments.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null) return false;
                // Splits "Button[2]" into the name Button and the index 2; a segment without
                // brackets is used whole.
                var m = System.Text.RegularExpressions.Regex.Match(segments[i], @"^(.*)\[(\d+)\]$");
                string name = m.Success ? m.Groups[1].Value : segments[i];
                // A bare name matches any of its twins. [N] must equal the object's 1-based
                // position among siblings of the same name.
                if (t.name != name || (m.Success && SameNamed(t).IndexOf(t) + 1 != int.Parse(m.Groups[2].Value))) return false;
            }
            return true;
        }

        /// <summary>
        /// Top-level objects compare against the scene roots. The list keeps sibling order and
        /// includes t itself, so a count of 1 means the name is unique there.
        /// </summary>
        static List<Transform> SameNamed(Transform t) =>
            (t.parent != null ? t.parent.children : Engine.roots.Select(r => r.transform).ToList()).Where(s => s.name == t.name).ToList();

        // Unity's ExecuteEvents: the nearest object up the hierarchy with an active handler, and every handler on it.
        static GameObject Target<T>(GameObject g) where T : class
        {
            // Returns the first object up the chain with a live handler, or null when none up to
            // the root has one.
            for (Transform t = g.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        /// <summary>
        /// Disabled or inactive Behaviours are skipped, while a component that is not a Behaviour
        /// always counts. The list is built in full before any handler is called.
        /// </summary>
        static IEnumerable<T> Handlers<T>(GameObject g) where T : class =>
            g.components.OfType<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();

        static void Send<T>(GameObject g, Action<T> call) where T : class
        {
            // A null object, such as a drop with no target, sends nothing.
            GameObject target = g != null ? Target<T>(g) : null;
            if (target != null)
                foreach (T h in Handlers<T>(target)) call(h);
        }

        /// <summary>
        /// UI objects use the rect's screen centre. Others use their world position cast to 2D,
        /// which drops z.
        /// </summary>
        static Vector2 Center(GameObject g) => g.transform is RectTransform rt ? rt.ScreenCenter : (Vector2)g.transform.position;

        static PointerEventData Pointer(Vector2 at) => new PointerEventData(EventSystem.current) { position = at, pressPosition = at };

        // The pointer on the object's centre reaches what Unity's raycast finds there: the front-most raycast target.
        static GameObject Hit(GameObject g)
        {
            // Checked before the raycast, because an inactive object cannot be hit.
            if (!g.activeInHierarchy) throw new PlayerException($"{g.name} is not active.");
            var hits = new List<RaycastResult>();
            EventSystem.current?.RaycastAll(Pointer(Center(g)), hits);
            // No current EventSystem leaves hits empty, so it fails here too.
            if (hits.Count == 0) throw new PlayerException($"Nothing under the pointer at {g.name}.");
            // The hit can be an object other than the one named, for example an overlay in front
            // of it; that object then gets every event.
            return hits[0].gameObject;
        }

        // The pointer moves onto the object: exit from the one it was over, enter this one.
        void Hover(GameObject g)
        {
            // Hovering the same object again sends nothing.
            if (hovered == g) return;
            PointerEventData e = Pointer(Center(g));
            // Exit goes only to a previous object that is still active.
            if (hovered != null && hovered.activeInHierarchy) Send<IPointerExitHandler>(hovered, h => h.OnPointerExit(e));
            hovered = g;
            Send<IPointerEnterHandler>(g, h => h.OnPointerEnter(e));
        }

        void Down(GameObject target)
        {
            GameObject g = Hit(target);
            Hover(g);
            pressed = g;
            // Mouse0 stays held until the matching up, so game code that polls Input sees the
            // press in between.
            Input.Hold(KeyCode.Mouse0);
            Send<IPointerDownHandler>(g, h => h.OnPointerDown(Pointer(Center(g))));
        }

        void Up(GameObject target)
        {
            GameObject g = Hit(target);
            Hover(g);
            Input.Release(KeyCode.Mouse0);
            PointerEventData e = Pointer(Center(g));
            // Up goes to the object pressed earlier, even when released over another. A click
            // follows only when down and up hit the same object and it is still active.
            Send<IPointerUpHandler>(pressed ?? g, h => h.OnPointerUp(e));
            if (pressed == g && g.activeInHierarchy) Send<IPointerClickHandler>(g, h => h.OnPointerClick(e));
            pressed = null;
        }

        /// <summary>
        /// Press and release happen in one command without touching pressed or Mouse0, so an
        /// unfinished earlier down stays pending.
        /// </summary>
        void Click(GameObject target)
        {
            GameObject g = Hit(target);
            Hover(g);
            PointerEventData e = Pointer(Center(g));
            Send<IPointerDownHandler>(g, h => h.OnPointerDown(e));
            Send<IPointerUpHandler>(g, h => h.OnPointerUp(e));
            // The click is skipped if the down or up handlers deactivated the object.
            if (g.activeInHierarchy) Send<IPointerClickHandler>(g, h => h.OnPointerClick(e));
        }

        // Press on the object, move to the point in a few frames, drop on what is under it (OnDrop before OnEndDrag).
        void Drag(GameObject target, Vector2 to)
        {
            GameObject g = Hit(target);
            Hover(g);
            Vector2 from = Center(g);
            PointerEventData e = Pointer(from);
            Input.Hold(KeyCode.Mouse0);
            Send<IPointerDownHandler>(g, h => h.OnPointerDown(e));
            // The drag belongs to the nearest begin-drag handler upward, else the nearest drag
            // handler, else the hit itself.
            e.pointerDrag = Target<IBeginDragHandler>(g) ?? Target<IDragHandler>(g) ?? g;
            Send<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
            Engine.Step();
            const int steps = 5;
            for (int i = 1; i <= steps; i++)
            {
                // Five evenly spaced positions that end exactly on the target, one frame each.
                // From (0,0) to (100,0) the pointer visits x 20, 40, 60, 80, 100.
                e.position = Vector2.Lerp(from, to, i / (float)steps);
                Send<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
                Engine.Step();
            }
            var hits = new List<RaycastResult>();
            EventSystem.current?.RaycastAll(e, hits);
            // Raycasts at the final position. The first hit that has a drop handler in its
            // ancestry receives OnDrop; if none does, nobody does.
            GameObject drop = hits.Select(hit => Target<IDropHandler>(hit.gameObject)).FirstOrDefault(t => t != null);
            Send<IDropHandler>(drop, h => h.OnDrop(e));
            Send<IEndDragHandler>(e.pointerDrag, h => h.OnEndDrag(e));
            Input.Release(KeyCode.Mouse0);
            // Pointer-up goes to the pressed object only if it survived the drag.
            if (g.activeInHierarchy) Send<IPointerUpHandler>(g, h => h.OnPointerUp(e));
            Engine.Step();
        }

        // Clicks into the field, then types a character every 0.1 s into whichever field has the focus by then.
        static void Type(GameObject g, string text)
        {
            if (!g.activeInHierarchy) throw new PlayerException($"{g.name} is not active.");
            InputField field = g.GetComponentInChildren<InputField>() ?? throw new PlayerException($"{g.name} has no input field.");
            field.ActivateInputField();
            // The two characters backslash-n in a command become a real newline.
            foreach (char c in text.Replace("\\n", "\n"))
            {
                // Each character goes to the field focused at that moment, which may change while
                // typing goes on; with no focused field, characters are dropped.
                InputField.focused?.Type(c);
                Engine.Run(0.1f);
            }
        }

        // The active objects, indented by depth, with their texts, values and images; a script's object with its position.
        public static string Show()
        {
            var sb = new StringBuilder();
            // Iterates over a copy of the roots.
            foreach (GameObject root in Engine.roots.ToArray())
                Show(root.transform, 0, sb);
            // Removes only the final line break.
            return sb.ToString().TrimEnd('\n');
        }

        static void Show(Transform t, int depth, StringBuilder sb)
        {
            GameObject g = t.gameObject;
            // An inactive object and its whole subtree are left out.
            if (!g.activeInHierarchy) return;
            List<Transform> twins = SameNamed(t);
            // Two spaces per depth level, with the same [N] naming as PathOf, so listed names work
            // in Find.
            sb.Append(' ', depth * 2).Append(twins.Count > 1 ? $"{g.name}[{twins.IndexOf(t) + 1}]" : g.name);
            foreach (Component c in g.components)
            {
                // Disabled graphics show nothing.
                if (c is Graphic graphic && !graphic.enabled) continue;
                switch (c)
                {
                    // Newlines print as \n so each object stays on one line.
                    case TMP_Text tmp: sb.Append(" \"").Append(tmp.text.Replace("\n", "\\n")).Append('"'); break;
                    case Text text: sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"'); break;
                    case Image img: sb.Append(img.sprite != null ? $" [image {img.sprite.name}]" : " [image]"); break;
                    case RawImage raw when raw.texture != null:
                        // An unnamed texture shows its size instead, for example [raw image
                        // 256x128].
                        sb.Append(raw.texture.name != "" ? $" [raw image {raw.texture.name}]" : $" [raw image {raw.texture.width}x{raw.texture.height}]");
                        break;
                    case RawImage: sb.Append(" [raw image]"); break;
                    case Button b: sb.Append(b.interactable ? " (button)" : " (button, off)"); break;
                    // 0.## drops trailing zeros, so a value of 0.5 on a 0..1 slider prints [slider
                    // 0.5 of 0..1].
                    case Slider s: sb.Append($" [slider {s.value:0.##} of {s.minValue:0.##}..{s.maxValue:0.##}]"); break;
                    case InputField f: sb.Append($" [input \"{f.text}\"]"); break;
                }
            }
            // The position is printed only for UI objects that carry a 2D collider or a
            // MonoBehaviour from an assembly other than Engine's, and it is rounded to whole
            // units.
            if (t is RectTransform rt && g.components.Any(c => c is Collider2D || c is MonoBehaviour && c.GetType().Assembly != typeof(Engine).Assembly))
            {
                sb.Append($" @({rt.anchoredPosition.x:0}, {rt.anchoredPosition.y:0})");
                // Euler z in 0..360 maps to -180..180, so 350 prints as -10°. Angles under half a
                // degree are omitted.
                float z = rt.localEulerAngles.z > 180f ? rt.localEulerAngles.z - 360f : rt.localEulerAngles.z;
                if (Math.Abs(z) >= 0.5f) sb.Append($" {z:0}°");
            }
            sb.Append('\n');
            // Children are copied first, then shown one level deeper.
            foreach (Transform child in t.children.ToArray()) Show(child, depth + 1, sb);
        }
    }
}

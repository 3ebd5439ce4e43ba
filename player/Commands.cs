// The command language of the terminal screen: show, tap, hold, swipe, type, key, wait, pause/resume, quit.
// tap/hold/swipe play the event system's part: pointer down goes to the nearest object up the hierarchy that
// handles it (a Selectable handles it too), up and click go to that pressed object, exit to the whole chain.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    class CommandError : Exception { public CommandError(string message) : base(message) { } }

    static class Commands
    {
        // Runs one command line; false when the line holds none (blank or # comment).
        public static bool Run(string line)
        {
            string rest = line.Trim();
            if (rest.Length == 0 || rest[0] == '#') return false;
            string command = Token(ref rest);
            switch (command)
            {
                case "show": if (rest.Length == 0) ShowAll(); else { string p = Token(ref rest); Show(Find(p), p, true); } break;
                case "tap": Press(Token(ref rest), 0, false); break;
                case "hold": Press(Token(ref rest), Number(rest), false); break;
                case "swipe": Press(Token(ref rest), 0, true, rest); break;
                case "type":
                    {
                        string p = Token(ref rest);
                        var field = Active(p).GetComponent<InputField>();
                        if (!field) throw new CommandError("no InputField: " + p);
                        if (!field.IsActive() || !field.IsInteractable()) throw new CommandError("not interactable: " + p);
                        field.text = rest.Length > 1 && rest[0] == '"' && rest[rest.Length - 1] == '"' ? rest.Substring(1, rest.Length - 2) : rest;
                        field.onEndEdit.Invoke(field.text);
                        break;
                    }
                case "key":
                    {
                        KeyCode key;
                        if (!Enum.TryParse(rest, true, out key) || !Enum.IsDefined(key)) throw new CommandError("unknown key: " + rest);
                        Input.PressKey(key);
                        break;
                    }
                case "wait": Engine.Run(Number(rest)); break;
                case "pause": Engine.SendPause(true); break;
                case "resume": Engine.SendPause(false); break;
                case "quit": Application.Quit(); break;
                default: throw new CommandError("unknown command: " + command);
            }
            return true;
        }

        static string Token(ref string rest)
        {
            int end = rest.StartsWith("\"") ? rest.IndexOf('"', 1) : rest.IndexOfAny(new[] { ' ', '\t' });
            if (end < 0) end = rest.Length;
            string token = rest.StartsWith("\"") ? rest.Substring(1, Math.Max(end - 1, 0)) : rest.Substring(0, end);
            rest = rest.Substring(Math.Min(end + 1, rest.Length)).Trim();
            return token;
        }

        static float Number(string s)
        {
            float f;
            if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) throw new CommandError("not a number: " + s);
            return f;
        }

        // Path: names from the root joined by '/'; name[2] is the third object of that name among its siblings.
        static GameObject Find(string path)
        {
            GameObject current = null;
            foreach (string part in path.Split('/'))
            {
                string name = part;
                int index = 0, open = part.LastIndexOf('[');
                if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out index)) name = part.Substring(0, open);
                current = (current == null ? Engine.Roots : Children(current)).Where(g => g.name == name).ElementAtOrDefault(index);
                if (!current) throw new CommandError("no object: " + path);
            }
            return current;
        }

        static GameObject Active(string path)
        {
            var go = Find(path);
            if (!go.activeInHierarchy) throw new CommandError("not active: " + path);
            return go;
        }

        static IEnumerable<GameObject> Children(GameObject go)
        {
            for (int i = 0; i < go.transform.childCount; i++) yield return go.transform.GetChild(i).gameObject;
        }

        static void ShowAll() { foreach (var (go, name) in Named(Engine.Roots)) Show(go, name, false); }

        static IEnumerable<(GameObject, string)> Named(IEnumerable<GameObject> objects)
        {
            var seen = new Dictionary<string, int>();
            foreach (var go in objects.ToList())
            {
                int n;
                seen[go.name] = n = seen.TryGetValue(go.name, out n) ? n + 1 : 0;
                yield return (go, n == 0 ? go.name : go.name + "[" + n + "]");
            }
        }

        // One line per active object that shows something: path, Text value, Button, Toggle, InputField, Image fill.
        static void Show(GameObject go, string path, bool always)
        {
            if (!go.activeInHierarchy) { if (always) Engine.Out.WriteLine(path + "  (inactive)"); return; }
            var line = new StringBuilder();
            var text = go.GetComponent<Text>();
            if (text && text.enabled && text.text.Length > 0) line.Append("  \"" + text.text.Replace("\n", "\\n") + "\"");
            var button = go.GetComponent<Button>();
            if (button) line.Append(button.IsActive() && button.IsInteractable() ? "  [button]" : "  [button off]");
            var toggle = go.GetComponent<Toggle>();
            if (toggle) line.Append(toggle.isOn ? "  [toggle on]" : "  [toggle off]");
            var input = go.GetComponent<InputField>();
            if (input) line.Append("  [input \"" + input.text + "\"]");
            var image = go.GetComponent<Image>();
            if (image && image.fillAmount != 1) line.Append("  [fill " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) + "]");
            if (!go.GetComponent<Selectable>() && Handlers<IEventSystemHandler>(go).Any()) line.Append("  [tap]");
            if (always || line.Length > 0) Engine.Out.WriteLine(path + line);
            foreach (var (child, name) in Named(Children(go))) Show(child, path + "/" + name, false);
        }

        static IEnumerable<T> Handlers<T>(GameObject go) where T : class
        {
            return go.GetComponents<MonoBehaviour>().Where(c => c && c.enabled && go.activeInHierarchy).OfType<T>();
        }

        static GameObject Handler<T>(GameObject go) where T : class
        {
            for (var t = go.transform; t; t = t.parent) if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        static void Send<T>(GameObject go, Action<T> call) where T : class
        {
            foreach (var h in Handlers<T>(go).ToList())
                try { call(h); } catch (Exception e) { Debug.LogError(e.ToString()); }
        }

        // A finger on the object: down, (held for seconds, or moved up, left or right over a few frames: a drag), up,
        // click, exit.
        static void Press(string path, float seconds, bool swipe, string direction = "")
        {
            var go = Active(path);
            var at = new Vector3(540, swipe ? 400 : 960, 0);
            int dx = direction == "left" ? -200 : direction == "right" ? 200 : direction is "" or "up" ? 0 : throw new CommandError("unknown direction: " + direction);
            Input.SetMousePosition(at);
            var data = new PointerEventData { pressPosition = at, position = at };
            var dragged = swipe ? Handler<IBeginDragHandler>(go) : null;
            var pressed = Handler<IPointerDownHandler>(go);
            if (pressed) Send<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
            else pressed = Handler<IPointerClickHandler>(go);
            if (!pressed && !dragged) Engine.Out.WriteLine("nothing takes the press: " + path);
            if (dragged) Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
            for (int i = 1; swipe && i <= 5; i++) { Engine.Frame(); Input.SetMousePosition(data.position = new Vector3(at.x + dx * i, at.y + (dx == 0 ? 200 * i : 0), 0)); }
            if (dragged) Send<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
            else if (seconds > 0) Engine.Run(seconds);
            if (pressed)
            {
                Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
                if (!dragged && Handler<IPointerClickHandler>(go) == pressed) Send<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
            }
            for (var t = go.transform; t; t = t.parent) Send<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
        }
    }
}

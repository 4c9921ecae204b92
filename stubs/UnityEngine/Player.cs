// Stand-in for the Unity player's screen, keyboard and mouse (not the real engine): reads commands,
// one a line, acts on the scene and runs its frames. `show` prints the active objects as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        public static void Run(string scene, TextReader input)
        {
            Engine.Load(scene);
            Step(0);
            string line;
            while (!Engine.Stopped && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "" || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                var w = line.Split(new[] { ' ' }, 2);
                string rest = w.Length > 1 ? w[1] : "";
                int frames = 1;
                switch (w[0])
                {
                    case "click": Click(rest); break;
                    case "type":
                        var p = rest.Split(new[] { ' ' }, 2);
                        Type(p[0], p.Length > 1 ? p[1] : "");
                        break;
                    case "key":
                        foreach (var k in rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) Press((KeyCode)Enum.Parse(typeof(KeyCode), k, true));
                        break;
                    case "keys":
                        foreach (char c in rest)
                        {
                            Press(c == ' ' ? KeyCode.Space : char.IsDigit(c) ? KeyCode.Alpha0 + (c - '0') : (KeyCode)char.ToLower(c));
                            Input.inputString = c.ToString();
                            Step(1);
                        }
                        frames = 0;
                        break;
                    case "mouse":
                        var m = rest.Split(' ');
                        // A mouse press calls OnMouseDown on the named object directly, with no
                        // raycast, so the object needs no collider; Unity sends OnMouseDown only
                        // to an object whose collider is under the pointer.
                        if (m[0] == "down") { Input.mouseHeld = true; Engine.MouseDown(Engine.FindLive(m[1])); }
                        else if (m[0] == "move") Input.mousePosition = new Vector3(float.Parse(m[1], CultureInfo.InvariantCulture), float.Parse(m[2], CultureInfo.InvariantCulture));
                        else Input.mouseHeld = false;
                        break;
                    case "wait": frames = Math.Max(1, (int)Math.Round(double.Parse(rest, CultureInfo.InvariantCulture) / Engine.FrameTime)); break;
                    case "show": Show(); break;
                    case "quit": return;
                    default: Console.WriteLine("unknown command: " + w[0]); break;
                }
                Step(frames);
            }
        }

        static void Step(int frames)
        {
            for (int i = 0; i < frames && !Engine.Stopped; i++) Engine.Step();
            if (Engine.Fresh && !Engine.Stopped) Engine.Step();     // a new scene shows its first frame
        }

        static void Press(KeyCode key)
        {
            Input.down.Add(key);
            if (key == KeyCode.Space || key == KeyCode.Backspace || key == KeyCode.Return || key >= KeyCode.Alpha0 && key <= KeyCode.Z && (key <= KeyCode.Alpha9 || key >= KeyCode.A))
                Input.inputString += key == KeyCode.Backspace ? "\b" : key == KeyCode.Return ? "\n" : ((char)key).ToString();
        }

        static Selectable Control(string name)
        {
            var go = Engine.FindLive(name);
            var s = go == null ? null : go.GetComponent<Selectable>();
            if (s == null) Console.WriteLine("no active control " + name);
            else if (!s.IsInteractable()) { Console.WriteLine(name + " is not interactable"); s = null; }
            return s;
        }

        static void Click(string name)
        {
            var s = Control(name);
            if (s is Button b) b.onClick.Invoke();
            else if (s is Toggle t) t.isOn = !t.isOn;
        }

        static void Type(string name, string text)
        {
            if (Control(name) is InputField f)
            {
                f.Select();
                f.text = text;
                Input.typed = true;
            }
        }

        public static void Show()
        {
            Console.WriteLine("== show " + Engine.Scene + " at " + Engine.Time.ToString("0.00", CultureInfo.InvariantCulture) + " s");
            foreach (var root in Engine.Roots()) Show(root, 0);
        }

        static void Show(GameObject go, int depth)
        {
            if (!go.activeSelf || go.name == "Text" && go.GetComponent<Text>() is Text label && label.text == "") return;
            var parts = new List<string> { new string(' ', depth * 2) + go.name };
            foreach (var c in go.GetComponents<Component>())
            {
                if (c is Text t) parts.Add("\"" + t.text.Replace("\r", "").Replace("\n", "\\n") + "\"");
                if (c is InputField f) parts.Add("input \"" + f.text + "\"");
                if (c is Button) parts.Add("[button]");
                if (c is Toggle o) parts.Add(o.isOn ? "[on]" : "[off]");
                if (c is Selectable s && !s.interactable) parts.Add("not-interactable");
                if (c is Behaviour b && !b.enabled) parts.Add("disabled");
                var sprite = c is Image i ? i.overrideSprite ?? i.sprite : null;
                if (sprite != null && sprite.name != "") parts.Add("sprite=" + sprite.name);
                else if (sprite != null && sprite.texture != null) parts.Add("sprite=texture " + sprite.texture.width + "x" + sprite.texture.height + " dark=" + sprite.texture.Dark);
                if (c is RectTransform r && (r.anchoredPosition.x != 0 || r.anchoredPosition.y != 0)) parts.Add("at=" + r.anchoredPosition);
                if (c is Animator a && a.state != null) parts.Add("animator=" + a.state);
                if (c is AudioSource au && au.clip != null) parts.Add("clip=" + au.clip.name + (au.isPlaying ? " playing" : ""));
                if (c is Graphic g && g.mesh != null) parts.Add("vertices=" + g.mesh.currentVertCount);
            }
            Console.WriteLine(string.Join(" ", parts));
            foreach (Transform child in go.transform) Show(child.gameObject, depth + 1);
        }
    }
}

/*
 * Stand-in for Unity's renderer and input devices: a text screen and typed commands. The screen
 * shows the visible texts, every grid of clickable tiles (sibling objects with a sprite and a
 * BoxCollider2D filling a lattice, drawn by their sprites' names, lettered A, B, ...), the other
 * visible sprites by position ("A 3,4" on a tile of grid A), and the clickable objects. Commands:
 *   click NAME | click GRID ROW COL    left click on an object or a tile (rclick: right click)
 *   hover NAME | hover GRID ROW COL    move the mouse there
 *   key K                              press a key for one frame (escape, 1, 2, ...)
 *   slider NAME VALUE                  set a slider
 *   wait SECONDS                       let time pass
 *   screen                             show the screen again
 *   quit
 * After each command the screen is printed.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace UnityEngine {
    public static class TextScreen {
        class Grid {
            public string letter;
            public string label;
            public Transform[,] cells;
        }

        /// <summary>Frame length when a test runs commands on the simulated clock.</summary>
        public static float frameTime = 0.02f;

        /// <summary>Runs the command on the simulated clock and returns the screen after it.</summary>
        public static string Execute(string command) {
            string error;
            float seconds = Apply(command, out error);
            if (error != null)
                return error;
            if (seconds > 0)
                PlayerLoop.Run(seconds, frameTime);
            return Render();
        }

        /// <summary>The programs' loop: frames in real time, commands from input, the screen and
        /// the log to output, until quit.</summary>
        public static void Run(TextReader input, TextWriter output) {
            PlayerLoop.output = output;
            var commands = new ConcurrentQueue<string>();
            var reader = new Thread(() => {
                string line;
                while ((line = input.ReadLine()) != null)
                    commands.Enqueue(line);
            });
            reader.IsBackground = true;
            reader.Start();
            var clock = System.Diagnostics.Stopwatch.StartNew();
            double last = 0, printAt = 0.05;
            while (true) {
                double now = clock.Elapsed.TotalSeconds;
                string command;
                if (printAt < 0 && commands.TryDequeue(out command)) {
                    string error;
                    float seconds = Apply(command, out error);
                    if (seconds < 0)
                        break;
                    if (error != null)
                        output.WriteLine(error);
                    else
                        printAt = now + System.Math.Max(seconds, 0.1);
                }
                // Each frame's deltaTime is the real time since the last frame, held between 0.001
                // and 0.1 s, while Unity caps Time.deltaTime only by Time.maximumDeltaTime, a
                // third of a second by default, and sets no floor.
                PlayerLoop.Step((float)System.Math.Min(System.Math.Max(now - last, 0.001), 0.1));
                last = now;
                if (printAt >= 0 && now >= printAt) {
                    output.WriteLine(Render());
                    output.Flush();
                    printAt = -1;
                }
                Thread.Sleep(15);
            }
            Network.Shutdown();
        }

        /// <summary>Sets the input for the next frame; returns the seconds to run before the
        /// screen is shown, or -1 to quit.</summary>
        static float Apply(string command, out string error) {
            error = null;
            string[] words = command.Trim().Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0] == "screen")
                return 0;
            string verb = words[0];
            string[] rest = words.Skip(1).ToArray();
            float number;
            switch (verb) {
                case "quit":
                    return -1;
                case "wait":
                    if (rest.Length == 1 && float.TryParse(rest[0], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        return number;
                    break;
                case "key":
                    if (rest.Length == 1) {
                        Input.HoldKey(rest[0]);
                        return 0.1f;
                    }
                    break;
                case "slider":
                    if (rest.Length >= 2 && float.TryParse(rest[rest.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out number)) {
                        string name = string.Join(" ", rest.Take(rest.Length - 1));
                        foreach (GameObject go in PlayerLoop.Live(true)) {
                            UI.Slider s = go.GetComponent<UI.Slider>();
                            if (s != null && go.name == name) {
                                s.value = number;
                                return 0.1f;
                            }
                        }
                        error = "no slider " + name;
                        return 0;
                    }
                    break;
                case "click":
                case "rclick":
                case "hover":
                    Vector2 point;
                    if (!Target(rest, out point)) {
                        error = "nothing to " + verb + " at " + string.Join(" ", rest);
                        return 0;
                    }
                    Input.mouseWorldPosition = point;
                    if (verb != "hover")
                        Input.PressMouseButton(verb == "click" ? 0 : 1);
                    return 0.1f;
            }
            error = "unknown command: " + command;
            return 0;
        }

        static bool Target(string[] words, out Vector2 point) {
            point = new Vector2();
            int row, col;
            if (words.Length >= 3 && int.TryParse(words[words.Length - 2], out row) && int.TryParse(words[words.Length - 1], out col)) {
                string which = string.Join(" ", words.Take(words.Length - 2));
                List<Grid> grids = Grids(PlayerLoop.Live(true));
                Grid g = grids.FirstOrDefault(x => x.letter == which) ?? grids.FirstOrDefault(x => x.label.Contains(which));
                if (g == null || row < 0 || col < 0 || row >= g.cells.GetLength(0) || col >= g.cells.GetLength(1) || g.cells[row, col] == null)
                    return false;
                point = g.cells[row, col].position;
                return true;
            }
            string name = string.Join(" ", words);
            foreach (KeyValuePair<string, Collider2D> c in Clickables())
                if (c.Key == name) {
                    Vector2 min, max;
                    c.Value.Bounds(out min, out max);
                    point = new Vector2((min.x + max.x) / 2, (min.y + max.y) / 2);
                    return true;
                }
            return false;
        }

        public static string Render() {
            List<GameObject> live = PlayerLoop.Live(true);
            List<Grid> grids = Grids(live);
            var inGrid = new HashSet<Transform>();
            foreach (Grid g in grids)
                foreach (Transform t in g.cells)
                    if (t != null)
                        inGrid.Add(t);
            var sb = new StringBuilder();
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "==== screen at {0:0.00} s ====", Time.time));
            foreach (GameObject go in live) {
                GUIText g = go.GetComponent<GUIText>();
                UI.Text t = go.GetComponent<UI.Text>();
                UI.Slider s = go.GetComponent<UI.Slider>();
                if (g != null && g.enabled && g.text.Length > 0)
                    sb.AppendLine("text " + go.name + ": " + g.text);
                if (t != null && t.enabled && t.text.Length > 0)
                    sb.AppendLine("text " + go.name + ": " + t.text);
                if (s != null)
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "slider {0}: {1:0.00}", go.name, s.value));
            }
            foreach (Grid g in grids) {
                int rows = g.cells.GetLength(0), cols = g.cells.GetLength(1);
                int width = 1;
                foreach (Transform t in g.cells)
                    width = System.Math.Max(width, Face(t).Length);
                sb.AppendLine("grid " + g.letter + " " + g.label + " (" + rows + " rows, " + cols + " cols)");
                sb.Append("    ");
                for (int c = 0; c < cols; c++)
                    sb.Append((c % 10).ToString(CultureInfo.InvariantCulture).PadLeft(width) + " ");
                sb.AppendLine();
                for (int r = 0; r < rows; r++) {
                    sb.Append(r.ToString(CultureInfo.InvariantCulture).PadLeft(3) + " ");
                    for (int c = 0; c < cols; c++)
                        sb.Append(Face(g.cells[r, c]).PadLeft(width) + " ");
                    sb.AppendLine();
                }
            }
            // Sprites under one parent: a row of different ones (digits) reads left to right,
            // others are grouped by picture.
            var byParent = new Dictionary<string, List<SpriteRenderer>>();
            foreach (GameObject go in live) {
                SpriteRenderer r = go.GetComponent<SpriteRenderer>();
                if (inGrid.Contains(go.transform) || !Visible(r))
                    continue;
                string path = Path(go.transform.parent);
                if (!byParent.ContainsKey(path))
                    byParent[path] = new List<SpriteRenderer>();
                byParent[path].Add(r);
            }
            foreach (KeyValuePair<string, List<SpriteRenderer>> group in byParent) {
                List<SpriteRenderer> list = group.Value;
                float y = list[0].transform.position.y;
                if (list.Count > 1 && list.Count <= 12 && list.All(r => System.Math.Abs(r.transform.position.y - y) < 0.05f) && list.Select(r => r.sprite.name).Distinct().Count() > 1) {
                    List<SpriteRenderer> row = list.OrderBy(r => r.transform.position.x).ToList();
                    sb.AppendLine("sprites " + string.Join(" ", row.Select(r => r.sprite.name + Tint(r.color))) + " in " + group.Key + ": " + Where(row[0].transform.position, grids));
                    continue;
                }
                foreach (IGrouping<string, SpriteRenderer> same in list.GroupBy(r => r.sprite.name + Tint(r.color))) {
                    List<string> at = same.Select(r => Where(r.transform.position, grids)).ToList();
                    sb.AppendLine("sprite " + same.Key + " in " + group.Key + (at.Count > 1 ? " x" + at.Count : "") + ": " + string.Join(" ", at.Take(8)) + (at.Count > 8 ? " ..." : ""));
                }
            }
            var shown = new List<string>();
            foreach (KeyValuePair<string, Collider2D> c in Clickables()) {
                Vector2 min, max;
                c.Value.Bounds(out min, out max);
                bool onTile = max.x - min.x <= 0.5f && !Where(new Vector2((min.x + max.x) / 2, (min.y + max.y) / 2), grids).StartsWith("(");
                if (!onTile)
                    shown.Add(c.Key);
            }
            sb.AppendLine("clickable: " + string.Join(", ", shown));
            return sb.ToString();
        }

        static bool Visible(SpriteRenderer r) {
            return r != null && r.enabled && r.sprite != null && r.color.a > 0;
        }

        static string Face(Transform t) {
            SpriteRenderer r = t == null ? null : t.GetComponent<SpriteRenderer>();
            return Visible(r) ? r.sprite.name : "";
        }

        static string Tint(Color c) {
            if (c.r == 1 && c.g == 1 && c.b == 1 && c.a == 1)
                return "";
            var s = string.Format("#{0:X2}{1:X2}{2:X2}", (int)System.Math.Round(c.r * 255), (int)System.Math.Round(c.g * 255), (int)System.Math.Round(c.b * 255));
            return " " + (c.a < 1 ? s + ((int)System.Math.Round(c.a * 255)).ToString("X2") : s);
        }

        static string Path(Transform t) {
            if (t == null)
                return "scene";
            string path = t.name;
            for (Transform p = t.parent; p != null; p = p.parent)
                path = p.name + "/" + path;
            return path;
        }

        /// <summary>"A 3,4" when the point is on a tile of grid A, else the position.</summary>
        static string Where(Vector2 p, List<Grid> grids) {
            foreach (Grid g in grids)
                for (int r = 0; r < g.cells.GetLength(0); r++)
                    for (int c = 0; c < g.cells.GetLength(1); c++) {
                        Transform t = g.cells[r, c];
                        if (t != null && Mathf.Abs((int)System.Math.Round((t.position.x - p.x) * 100)) < 15 && Mathf.Abs((int)System.Math.Round((t.position.y - p.y) * 100)) < 15)
                            return g.letter + " " + r + "," + c;
                    }
            return p.ToString().Replace(" ", "");
        }

        static List<Grid> Grids(List<GameObject> live) {
            var byParent = new Dictionary<Transform, List<Transform>>();
            var parents = new List<Transform>();
            foreach (GameObject go in live) {
                Transform parent = go.transform.parent;
                if (parent == null || go.GetComponent<SpriteRenderer>() == null || go.GetComponent<BoxCollider2D>() == null)
                    continue;
                if (!byParent.ContainsKey(parent)) {
                    byParent[parent] = new List<Transform>();
                    parents.Add(parent);
                }
                byParent[parent].Add(go.transform);
            }
            var grids = new List<Grid>();
            foreach (Transform parent in parents) {
                List<Transform> tiles = byParent[parent];
                if (tiles.Count < 9)
                    continue;
                List<int> xs = tiles.Select(t => (int)System.Math.Round(t.position.x * 100)).Distinct().OrderBy(x => x).ToList();
                List<int> ys = tiles.Select(t => (int)System.Math.Round(t.position.y * 100)).Distinct().OrderByDescending(y => y).ToList();
                if (xs.Count * ys.Count != tiles.Count)
                    continue;
                var g = new Grid { letter = ((char)('A' + grids.Count)).ToString(), label = Path(parent), cells = new Transform[ys.Count, xs.Count] };
                foreach (Transform t in tiles)
                    g.cells[ys.IndexOf((int)System.Math.Round(t.position.y * 100)), xs.IndexOf((int)System.Math.Round(t.position.x * 100))] = t;
                grids.Add(g);
            }
            return grids;
        }

        /// <summary>The objects that take mouse messages, named NAME, NAME#2, ... in scene order;
        /// those moved out of the camera's view are left out.</summary>
        static List<KeyValuePair<string, Collider2D>> Clickables() {
            var list = new List<KeyValuePair<string, Collider2D>>();
            var seen = new Dictionary<string, int>();
            foreach (Collider2D c in PlayerLoop.Colliders()) {
                Vector2 min, max;
                if (!c.Bounds(out min, out max) || max.x < -9 || min.x > 9 || max.y < -6 || min.y > 6)
                    continue;
                bool takesMouse = false;
                foreach (Component m in c.gameObject.components)
                    if (m is MonoBehaviour && (PlayerLoop.Method(m.GetType(), "OnMouseDown") != null || PlayerLoop.Method(m.GetType(), "OnMouseOver") != null))
                        takesMouse = true;
                if (!takesMouse)
                    continue;
                int n;
                seen.TryGetValue(c.name, out n);
                seen[c.name] = ++n;
                list.Add(new KeyValuePair<string, Collider2D>(n == 1 ? c.name : c.name + "#" + n, c));
            }
            return list;
        }
    }
}

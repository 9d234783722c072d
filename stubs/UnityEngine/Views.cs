// Stand-in of the Unity engine (not Unity's code): AssetBundle and Resources, which load view files in
// place of prefabs, and TextAsset for any other file.
//
// The view format. A view file (NAME.prefab, UTF-8) holds one node tree; it is loaded as a prefab asset
// (no lifecycle runs until it is instantiated).
//   # a comment                    blank lines and comments are skipped
//   NAME [!] [| TYPE key=value ...]...
//                                  a node: a GameObject with a RectTransform. Its depth is its indent,
//                                  two spaces a level; the first line is the root. "!" makes it inactive.
//                                  Each "| TYPE ..." adds a component (short or full type name) and sets
//                                  its members; "| RectTransform ..." sets the node's own rect. A name
//                                  with spaces is written in quotes.
//   + TYPE key=value ...           on its own line, one level deeper than its node: one more component.
// A key is a field or property of the component (public or not, base classes too). Shortcuts on
// RectTransform: size=(w,h) for sizeDelta, pos=(x,y) for anchoredPosition, anchors=(x0,y0,x1,y1).
// Values: 12, -3.5, true, "text" (with \" \n \\), (x,y) or (x,y,z) for vectors, (l,r,t,b) for a
// RectOffset, (x,y,w,h) for a Rect, #RRGGBB or #RRGGBBAA for colours, an enum member by name,
// @a/b (a node of this view by its path under the root; @ alone is the root: a GameObject, Transform or
// component field gets the node, its transform or its component of that type), $name or $name(w,h)
// (a blank sprite: art is not shipped), and [v, v, ...] for an array or a List. An event takes
// @a/b.Method, a persistent listener: that node's GameObject method called with the event's argument
// (onValueChanged=@a/b.SetActive shows the node while a toggle is on).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }
        public byte[] bytes { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public class AssetBundleCreateRequest : AsyncOperation { public AssetBundle assetBundle { get; internal set; } }

    /// <summary>A bundle of one file: a view file gives a prefab, any other file a TextAsset.</summary>
    public class AssetBundle : Object
    {
        public Object mainAsset { get; private set; }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var asset = path.EndsWith(".prefab") ? (Object)ViewLoader.Load(path) : new TextAsset { bytes = File.ReadAllBytes(path) };
            asset.name = Path.GetFileNameWithoutExtension(path);
            return new AssetBundle { mainAsset = asset, name = Path.GetFileName(path) };
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
        public Object LoadAsset(string name) => mainAsset;
        public T LoadAsset<T>(string name) where T : Object => mainAsset as T;
    }

    /// <summary>Loads Assets/Resources/PATH.prefab (a view) or Assets/Resources/PATH.* (a TextAsset).</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            var dir = Path.Combine(Application.dataPath, "Resources");
            var prefab = Path.Combine(dir, path + ".prefab");
            if (File.Exists(prefab)) return AssetBundle.LoadFromFile(prefab).mainAsset;
            var folder = Path.GetDirectoryName(Path.Combine(dir, path));
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : AssetBundle.LoadFromFile(file).mainAsset;
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    static class ViewLoader
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        class Pending { public Component target; public string key; public string value; public int line; }

        public static GameObject Load(string path)
        {
            var lines = File.ReadAllLines(path);
            var stack = new List<(int depth, GameObject node)>();
            var pending = new List<Pending>();
            GameObject root = null;
            for (int n = 0; n < lines.Length; n++)
            {
                var raw = lines[n];
                var trimmed = raw.TrimStart();
                if (trimmed.Length == 0 || trimmed.StartsWith("#")) continue;
                int depth = (raw.Length - trimmed.Length) / 2;
                var tokens = Tokenize(trimmed, path, n + 1);
                while (stack.Count > 0 && stack[stack.Count - 1].depth >= depth) stack.RemoveAt(stack.Count - 1);
                if (tokens[0] == "+")
                {
                    if (stack.Count == 0) throw Error(path, n + 1, "a component line must be under a node");
                    AddComponents(stack[stack.Count - 1].node, tokens, 0, pending, path, n + 1);
                    continue;
                }
                var go = new GameObject(Unquote(tokens[0]), true, true);
                int i = 1;
                if (i < tokens.Count && tokens[i] == "!") { go.SetActive(false); i++; }
                if (root == null) root = go;
                else
                {
                    if (stack.Count == 0) throw Error(path, n + 1, "a second root");
                    go.transform.AttachTo(stack[stack.Count - 1].node.transform);
                }
                stack.Add((depth, go));
                if (i < tokens.Count) AddComponents(go, tokens, i, pending, path, n + 1);
            }
            if (root == null) throw Error(path, 0, "an empty view");
            foreach (var p in pending) Assign(root, p, path);
            return root;
        }

        static Exception Error(string path, int line, string what) => new FormatException(path + ":" + line + ": " + what);

        static void AddComponents(GameObject go, List<string> tokens, int start, List<Pending> pending, string path, int line)
        {
            Component current = null;
            for (int i = start; i < tokens.Count; i++)
            {
                var t = tokens[i];
                if (t == "|" || t == "+")
                {
                    if (++i >= tokens.Count) throw Error(path, line, "a component type is missing");
                    var type = FindType(tokens[i]) ?? throw Error(path, line, "no component type " + tokens[i]);
                    current = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.GetComponent(type) is Component c && type == c.GetType() ? c : go.AddComponent(type);
                    continue;
                }
                int eq = t.IndexOf('=');
                if (current == null || eq <= 0) throw Error(path, line, "expected key=value, found " + t);
                pending.Add(new Pending { target = current, key = t.Substring(0, eq), value = t.Substring(eq + 1), line = line });
            }
        }

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            var found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .Where(x => typeof(Component).IsAssignableFrom(x) && (x.FullName == name || x.Name == name)).ToList();
            return types[name] = found.FirstOrDefault(x => x.FullName == name) ?? found.FirstOrDefault();
        }

        static void Assign(GameObject root, Pending p, string path)
        {
            var target = p.target;
            string key = p.key;
            if (target is RectTransform rt)
            {
                if (key == "size") key = "sizeDelta";
                else if (key == "pos") key = "anchoredPosition";
                else if (key == "anchors")
                {
                    var v = Numbers(p.value);
                    rt.anchorMin = new Vector2(v[0], v[1]); rt.anchorMax = new Vector2(v[2], v[3]);
                    return;
                }
            }
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var f = type.GetField(key, all);
                if (f != null) { f.SetValue(target, Convert(root, p.value, f.FieldType, path, p.line)); return; }
                var prop = type.GetProperty(key, all);
                if (prop != null && prop.CanWrite) { prop.SetValue(target, Convert(root, p.value, prop.PropertyType, path, p.line)); return; }
            }
            throw Error(path, p.line, target.GetType().Name + " has no member " + key);
        }

        static float[] Numbers(string v) => v.Trim('(', ')').Split(',').Select(s => float.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();

        static object Convert(GameObject root, string v, Type type, string path, int line)
        {
            if (v == "null") return null;
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = Tokenize(v.Substring(1, v.Length - 2), path, line).Where(x => x != ",").Select(x => Convert(root, x, elem, path, line)).ToList();
                if (type.IsArray) { var a = Array.CreateInstance(elem, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var x in items) list.Add(x);
                return list;
            }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type))
            {
                int dot = v.LastIndexOf('.');
                if (!v.StartsWith("@") || dot < 0) throw Error(path, line, "expected @node.Method, found " + v);
                var ev = (Events.UnityEventBase)Activator.CreateInstance(type, true);
                ev.persistent.Add(((GameObject)Convert(root, v.Substring(0, dot), typeof(GameObject), path, line), v.Substring(dot + 1)));
                return ev;
            }
            if (v.StartsWith("@"))
            {
                var t = v.Length == 1 ? root.transform : root.transform.Find(v.Substring(1)) ?? throw Error(path, line, "no node " + v);
                if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
                if (typeof(Transform).IsAssignableFrom(type)) return t;
                return t.gameObject.GetComponent(type) ?? throw Error(path, line, v + " has no " + type.Name);
            }
            if (v.StartsWith("$"))
            {
                var name = v.Substring(1); int w = 100, h = 100;
                int open = name.IndexOf('(');
                if (open > 0) { var n = Numbers(name.Substring(open)); w = (int)n[0]; h = (int)n[1]; name = name.Substring(0, open); }
                var s = Sprite.Blank(name, w, h);
                return type == typeof(Texture2D) || type == typeof(Texture) ? (object)s.texture : s;
            }
            if (type == typeof(string)) return Unquote(v);
            if (type.IsEnum) return Enum.Parse(type, v);
            if (type == typeof(bool)) return bool.Parse(v);
            if (type == typeof(Color) || type == typeof(Color32))
            {
                var hex = v.TrimStart('#');
                byte B(int i) => byte.Parse(hex.Substring(i, 2), NumberStyles.HexNumber);
                var c = new Color32(B(0), B(2), B(4), hex.Length >= 8 ? B(6) : (byte)255);
                return type == typeof(Color) ? (object)(Color)c : c;
            }
            if (type == typeof(Vector2)) { var n = Numbers(v); return new Vector2(n[0], n[1]); }
            if (type == typeof(Vector3)) { var n = Numbers(v); return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0); }
            if (type == typeof(Rect)) { var n = Numbers(v); return new Rect(n[0], n[1], n[2], n[3]); }
            if (type == typeof(UI.RectOffset)) { var n = Numbers(v); return new UI.RectOffset((int)n[0], (int)n[1], (int)n[2], (int)n[3]); }
            return System.Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
        }

        static string Unquote(string s)
        {
            if (s.Length < 2 || s[0] != '"') return s;
            var sb = new StringBuilder();
            for (int i = 1; i < s.Length - 1; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length - 1) { i++; sb.Append(s[i] == 'n' ? '\n' : s[i]); }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>Splits on spaces outside quotes, brackets and parentheses; "|" and "," stand alone.</summary>
        static List<string> Tokenize(string s, string path, int line)
        {
            var tokens = new List<string>();
            var sb = new StringBuilder();
            int nest = 0; bool quote = false;
            void Flush() { if (sb.Length > 0) { tokens.Add(sb.ToString()); sb.Clear(); } }
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (quote)
                {
                    sb.Append(c);
                    if (c == '\\' && i + 1 < s.Length) sb.Append(s[++i]);
                    else if (c == '"') quote = false;
                    continue;
                }
                if (c == '"') { quote = true; sb.Append(c); continue; }
                if (c == '(' || c == '[') nest++;
                if (c == ')' || c == ']') nest--;
                if (nest == 0 && (c == ' ' || c == '\t')) { Flush(); continue; }
                if (nest == 0 && (c == '|' || c == ',') && sb.Length == 0) { tokens.Add(c.ToString()); continue; }
                if (nest == 0 && c == ',') { Flush(); tokens.Add(","); continue; }
                sb.Append(c);
            }
            if (quote || nest != 0) throw Error(path, line, "an unclosed quote or bracket");
            Flush();
            return tokens;
        }
    }
}

// Stand-in for the Unity 4 engine (UnityEngine): textures (real PNG size round trip), Resources, sprites, renderers, Camera and Animator.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32, ARGB32, RGB24 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>A texture that only knows its size; its pixels are always blank.</summary>
    public class Texture2D : Texture
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
        }

        public void Apply() { }

        /// <summary>A real PNG of the texture's size (blank RGBA pixels).</summary>
        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(Signature);
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;  // bit depth
            header[9] = 6;  // colour type RGBA
            WriteChunk(png, "IHDR", header);
            var raw = new byte[(long)height * (1 + width * 4)]; // each row: filter byte 0, then zero pixels
            var packed = new MemoryStream();
            using (var z = new ZLibStream(packed, CompressionLevel.Fastest, true)) z.Write(raw);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Takes the size from a PNG's IHDR; false (size unchanged) if the data is not a PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(Signature)) return false;
            if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') return false;
            width = ReadInt(data, 16);
            height = ReadInt(data, 20);
            return true;
        }

        static int ReadInt(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

        static void WriteInt(byte[] d, int i, int v)
        {
            d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            WriteInt(len, 0, data.Length);
            s.Write(len);
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body);
            var crc = new byte[4];
            WriteInt(crc, 0, (int)Crc32(body));
            s.Write(crc);
        }

        static uint[] _crcTable;

        static uint Crc32(byte[] bytes)
        {
            if (_crcTable == null)
            {
                _crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    _crcTable[n] = c;
                }
            }
            uint crc = 0xFFFFFFFFu;
            foreach (var b in bytes) crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }

    public static class Resources
    {
        /// <summary>&lt;AppContext.BaseDirectory&gt;/Resources/&lt;path&gt;.png as a Texture2D named after the last path segment, or null.</summary>
        public static Object Load(string path)
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (!File.Exists(file)) return null;
            var texture = new Texture2D(0, 0) { name = path.Split('/').Last() };
            return texture.LoadImage(File.ReadAllBytes(file)) ? texture : null;
        }
    }

    public class Sprite : Object
    {
        string _name;

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        internal Vector2 pivot;
        internal float pixelsPerUnit;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }

        /// <summary>The texture's name unless set.</summary>
        public override string name
        {
            get { return _name ?? (texture is null ? "" : texture.name); }
            set { _name = value; }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        /// <summary>Centred on the position; size = sprite rect / pixels per unit.</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite is null || sprite.pixelsPerUnit == 0) return base.bounds;
                var size = new Vector3(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit, 0);
                return new Bounds(transform.position, size);
            }
        }
    }

    public class Camera : Behaviour
    {
        float? _aspect;

        public float orthographicSize = 5f;

        /// <summary>The first enabled camera on an active scene object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                return Engine.SceneComponents(true).OfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
            }
        }

        /// <summary>Screen width / height unless set.</summary>
        public float aspect
        {
            get { return _aspect ?? (float)Screen.width / Screen.height; }
            set { _aspect = value; }
        }

        /// <summary>Plain orthographic mapping: one screen height spans 2 * orthographicSize world units.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            var pos = transform.position;
            return new Vector3(pos.x + (p.x - Screen.width / 2f) * unitsPerPixel,
                               pos.y + (p.y - Screen.height / 2f) * unitsPerPixel,
                               pos.z + p.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), new Vector3(0, 0, 1));
        }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName, stateTag;

        public bool IsName(string name) { return stateName == name; }
        public bool IsTag(string tag) { return stateTag == tag; }
    }

    /// <summary>A tiny controller given by the host: trigger -> state (tag, length); a state with a length
    /// plays to its end (ignoring triggers), then goes back to Entry.</summary>
    public class Animator : Behaviour
    {
        class StateDef { public string name, tag; public float length; }

        Dictionary<string, StateDef> _byTrigger = new Dictionary<string, StateDef>();
        List<StateDef> _states = new List<StateDef>();
        Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        string _entry;
        StateDef _current;
        float _time;

        /// <summary>Host: the trigger t leads to state (with its tag and its length in seconds; 0 = no end).</summary>
        public void AddState(string trigger, string state, string tag, float length)
        {
            var def = new StateDef { name = state, tag = tag, length = length };
            _byTrigger[trigger] = def;
            _states.Add(def);
        }

        /// <summary>The first state (current at start); the first added state's name unless set.</summary>
        public string Entry
        {
            get { return _entry ?? (_states.Count > 0 ? _states[0].name : ""); }
            set { _entry = value; }
        }

        /// <summary>Host: the current state's name.</summary>
        public string State { get { return Current.name; } }

        StateDef Current
        {
            get
            {
                if (_current != null) return _current;
                return _states.FirstOrDefault(s => s.name == Entry) ?? new StateDef { name = Entry, tag = "" };
            }
        }

        public void SetTrigger(string name)
        {
            var cur = Current;
            if (cur.length > 0 && _time < cur.length) return; // a clip plays to its end
            if (_byTrigger.TryGetValue(name, out var next))
            {
                _current = next;
                _time = 0;
            }
        }

        public void SetBool(string name, bool value) { _bools[name] = value; }

        /// <summary>Host: a value given to SetBool (false if never set).</summary>
        public bool GetBool(string name) { return _bools.TryGetValue(name, out var v) && v; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var cur = Current;
            return new AnimatorStateInfo { stateName = cur.name, stateTag = cur.tag };
        }

        internal void Advance(float dt)
        {
            _time += dt;
            var cur = Current;
            if (cur.length > 0 && _time >= cur.length)
            {
                _current = null;
                _time = 0;
            }
        }

        internal override void ResetForClone()
        {
            _byTrigger = new Dictionary<string, StateDef>(_byTrigger);
            _states = new List<StateDef>(_states);
            _bools = new Dictionary<string, bool>(_bools);
        }
    }
}

// Stand-in for Unity's Resources, TextAsset, Texture, Texture2D and AsyncOperation: files from the Resources folder beside the program.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        // path + ".json"/".txt" as a TextAsset, path + ".png" as a Texture2D; null when missing.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in new[] { ".json", ".txt" })
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllText(file + ext)) { name = name };
            if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)) && File.Exists(file + ".png"))
            {
                Texture2D tex = Texture2D.Decode(File.ReadAllBytes(file + ".png"));
                if (tex is not null) tex.name = name;
                return tex;
            }
            return null;
        }

        /// <summary>
        /// Does nothing in this stub; Unity releases the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// The operation reports done at once here, whereas Unity's unload runs asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }

    public class AsyncOperation
    {
        public bool isDone { get { return true; } }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // A texture of a PNG's or JPEG's size (read from its header), or null for other bytes.
        internal static Texture2D Decode(byte[] b)
        {
            if (b == null) return null;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                return new Texture2D(Int(b, 16, 4), Int(b, 20, 4));
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return null;
            for (int i = 2; i + 9 < b.Length;)
            {
                if (b[i] != 0xFF) return null;
                int m = b[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    return new Texture2D(Int(b, i + 7, 2), Int(b, i + 5, 2));
                i += 2 + Int(b, i + 2, 2);
            }
            return null;
        }

        static int Int(byte[] b, int at, int n)
        {
            int v = 0;
            for (int i = 0; i < n; i++) v = (v << 8) | b[at + i];
            return v;
        }
    }
}

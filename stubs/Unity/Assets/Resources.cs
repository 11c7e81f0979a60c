// Stand-in for Unity's Resources (UnityEngine): loads assets from the files under UnityHost.ResourcesRoot.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path) => Load<Object>(path);

        // The file whose path under the root, without extension, is path: .png/.jpg give a Sprite (its Texture2D
        // when a texture is asked for), .wav/.ogg/.mp3 an AudioClip, .txt a TextAsset; else null. As in Unity, the
        // same file gives the same object again.
        public static T Load<T>(string path) where T : Object
        {
            string file = new[] { ".png", ".jpg", ".wav", ".ogg", ".mp3", ".txt" }
                .Select(ext => Path.GetFullPath(Path.Combine(UnityHost.ResourcesRoot ?? "", path + ext))).FirstOrDefault(File.Exists);
            string name = Path.GetFileName(path);
            switch (Path.GetExtension(file))
            {
                case ".png":
                case ".jpg":
                    var texture = (Texture2D)Cached(file, () =>
                    {
                        var (w, h) = ImageSize(File.ReadAllBytes(file));
                        return new Texture2D(w, h) { name = name };
                    });
                    return typeof(T) == typeof(Texture2D) ? texture as T : Cached(file + "#sprite", () =>
                    {
                        var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                        sprite.name = name;
                        return sprite;
                    }) as T;
                case ".txt":
                    return Cached(file, () => new TextAsset(File.ReadAllText(file)) { name = name }) as T;
                case null:
                    return null;
                default:
                    return Cached(file, () => new AudioClip { name = name }) as T;
            }
        }

        private static Object Cached(string key, Func<Object> create)
        {
            if (!loaded.TryGetValue(key, out Object asset) || asset == null)
            {
                loaded[key] = asset = create();
            }
            return asset;
        }

        // Width and height from the PNG header or the JPEG start-of-frame segment.
        private static (int, int) ImageSize(byte[] b)
        {
            if (b[0] == 0x89)
            {
                return (BigEndian(b, 16, 4), BigEndian(b, 20, 4));
            }
            int i = 2;
            while (b[i + 1] < 0xC0 || b[i + 1] > 0xC3)
            {
                i += 2 + BigEndian(b, i + 2, 2);
            }
            return (BigEndian(b, i + 7, 2), BigEndian(b, i + 5, 2));
        }

        private static int BigEndian(byte[] b, int at, int count) => b.Skip(at).Take(count).Aggregate(0, (v, x) => v << 8 | x);
    }
}

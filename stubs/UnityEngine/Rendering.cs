// Stand-in for the Unity engine's rendering types: renderers, materials, textures (blank placeholders that keep
// their size; PNG encoding writes a blank image), sprites, particle systems, lights, lens flares, render settings, Screen,
// DynamicGI, SystemInfo and Gizmos. Nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material material_;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }

        /// <summary>The renderer's own copy of its shared material, made on first use.</summary>
        public Material material
        {
            // The copy keeps the source's name, unlike Unity, which names a renderer's instanced
            // material with an (Instance) suffix.
            get => material_ ??= sharedMaterial = sharedMaterial == null ? new Material() : new Material(sharedMaterial);
            set => material_ = sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Nothing is rendered, so the pixels read stay blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply(bool updateMipmaps = true) { }

        /// <summary>Takes the size from a PNG header; other data is accepted only as JPEG (size unchanged).</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 4) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16);
                height = BigEndian(data, 20);
                return true;
            }
            return data[0] == 0xFF && data[1] == 0xD8;
        }

        /// <summary>A valid PNG of the texture's size with blank (transparent) pixels.</summary>
        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            var header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8; // bit depth
            header[9] = 6; // RGBA
            Chunk(png, "IHDR", header);
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * 4]; // filter byte 0, then blank pixels
                for (int y = 0; y < height; y++) z.Write(row);
            }
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            data.CopyTo(body, 4);
            var len = new byte[4];
            WriteBigEndian(len, 0, data.Length);
            s.Write(len);
            s.Write(body);
            var crc = new byte[4];
            WriteBigEndian(crc, 0, (int)Crc32(body));
            s.Write(crc);
        }

        static uint Crc32(byte[] bytes)
        {
            uint c = 0xFFFFFFFF;
            foreach (var b in bytes)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            return ~c;
        }

        static int BigEndian(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

        static void WriteBigEndian(byte[] b, int i, int v)
        {
            b[i] = (byte)(v >> 24);
            b[i + 1] = (byte)(v >> 16);
            b[i + 2] = (byte)(v >> 8);
            b[i + 3] = (byte)v;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool enableEmission { get; set; } = true;

        public void Play(bool withChildren = true)
        {
            // No particles are simulated, so isPlaying stays true once set, unlike Unity, where a
            // non-looping system stops playing when its particles end.
            foreach (var p in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }) p.isPlaying = true;
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1, shadowStrength = 1;
    }

    public class LensFlare : Behaviour
    {
        public float brightness = 1;
    }

    public static class DynamicGI
    {
        /// <summary>No lighting is computed, so there is nothing to update.</summary>
        public static void UpdateEnvironment() { }
    }

    public static class RenderSettings
    {
        public static float fogStartDistance, fogEndDistance = 300;
        public static Color fogColor = Color.white;
        public static Material skybox;
    }

    /// <summary>A portrait phone screen; the host may change the size.</summary>
    public static class Screen
    {
        public static int width = 1080, height = 1920;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The gyroscope is reported as present on every host in this stub, unlike Unity, which
        /// reports whether the device has one.
        /// </summary>
        public static bool supportsGyroscope = true;
        public static string deviceUniqueIdentifier =
            Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color;

        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}

// Stand-in for the few Unity engine types the plug-in uses, which no registry serves. Nothing is
// rendered: a texture only learns its size from the PNG header.
using System;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class MonoBehaviour : Object
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public static class ImageConversion
    {
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        // The size is read from the IHDR chunk, which a PNG always has first, at bytes 16 to 23.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            // Only a PNG header is checked and nothing is decoded here, whereas Unity's LoadImage
            // also takes JPG data and fills the texture's pixels.
            if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(PngSignature))
            {
                return false;
            }

            tex.width = ReadBigEndian(data, 16);
            tex.height = ReadBigEndian(data, 20);
            return true;
        }

        private static int ReadBigEndian(byte[] data, int offset)
        {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; }
        public float y { get; }
        public float width { get; }
        public float height { get; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// Pivot and pixelsPerUnit are dropped here, while Unity's sprite keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}

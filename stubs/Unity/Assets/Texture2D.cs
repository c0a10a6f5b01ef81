// Stand-in for UnityEngine.Texture2D and UnityEngine.Sprite (engine substitute for running the scripts outside Unity).
using System;
using System.Buffers.Binary;
using System.IO;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        /// <summary>
        /// Only a name and a size are kept, with no pixels, and the constructor is internal.
        /// Unity's Texture2D holds pixel data and has public constructors.
        /// </summary>
        internal Texture2D(string name, int width, int height)
        {
            this.name = name;
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }

        // The size comes from the PNG header (the IHDR chunk right after the signature).
        internal static Texture2D FromFile(string path)
        {
            var header = new byte[24];
            using (var stream = File.OpenRead(path))
                stream.ReadExactly(header);
            if (header[0] != 0x89 || header[1] != (byte)'P' || header[2] != (byte)'N' || header[3] != (byte)'G' ||
                header[12] != (byte)'I' || header[13] != (byte)'H' || header[14] != (byte)'D' || header[15] != (byte)'R')
                throw new InvalidDataException($"{path} is not a PNG file");
            return new Texture2D(Path.GetFileNameWithoutExtension(path),
                BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20)));
        }
    }

    public class Sprite : Object
    {
        internal Sprite(Texture2D texture, string name)
        {
            this.texture = texture;
            this.name = name;
        }

        public Texture2D texture { get; }
    }
}

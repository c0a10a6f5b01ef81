// Stand-in for UnityEngine.U2D.SpriteAtlas (engine substitute for running the scripts outside Unity).
using System.IO;
using System.Linq;
using UnityEngine.AddressableAssets;

namespace UnityEngine.U2D
{
    // Packs every PNG of one folder; the atlas file's first line names that folder as a project
    // path (e.g. "Assets/Features/UI/Items").
    public class SpriteAtlas : Object
    {
        private Texture2D[] textures = new Texture2D[0];

        public int spriteCount => textures.Length;

        // Fills the array with new sprites named "<file name>(Clone)", sorted by file name, and
        // returns how many were written.
        public int GetSprites(Sprite[] sprites)
        {
            int count = System.Math.Min(sprites.Length, textures.Length);
            for (int i = 0; i < count; i++)
                sprites[i] = new Sprite(textures[i], textures[i].name + "(Clone)");
            return count;
        }

        internal static SpriteAtlas FromFile(string path)
        {
            string packed = File.ReadLines(path).Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? "";
            string folder = Addressables.PathOf(packed);
            if (packed.Length == 0 || !Directory.Exists(folder))
                throw new DirectoryNotFoundException($"{path}: packed folder '{packed}' not found");
            var files = Directory.GetFiles(folder, "*.png").OrderBy(f => Path.GetFileName(f), System.StringComparer.Ordinal);
            return new SpriteAtlas
            {
                name = Path.GetFileNameWithoutExtension(path),
                textures = files.Select(Texture2D.FromFile).ToArray(),
            };
        }
    }
}

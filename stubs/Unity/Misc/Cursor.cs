// Stand-in for UnityEngine.Cursor, CursorMode and Screen (engine substitute for running the scripts outside Unity).
namespace UnityEngine
{
    public enum CursorMode
    {
        Auto,
        ForceSoftware,
    }

    public static class Cursor
    {
        // The texture last set; null is the system cursor (for the host and tests).
        public static Texture2D Current { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => Current = texture;

        internal static void Clear() => Current = null;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}

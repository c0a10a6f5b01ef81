// Stand-in for UnityEngine.JsonUtility (engine substitute for running the scripts outside Unity).
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Public fields, names matched case-sensitively.
        private static readonly JsonSerializerOptions options = new() { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}

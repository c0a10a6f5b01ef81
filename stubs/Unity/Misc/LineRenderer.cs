// Stand-in for UnityEngine.Renderer, LineRenderer, Material and Shader (engine substitute for running the scripts outside Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public Material material;
    }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public float startWidth = 1f;
        public float endWidth = 1f;
        public bool loop;
        public bool useWorldSpace = true;
        [SerializeField] private Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, Math.Max(0, value));
        }

        // The drawn points (for the host and tests).
        public IReadOnlyList<Vector3> Positions => positions;

        public void SetPositions(Vector3[] points) =>
            Array.Copy(points, positions, Math.Min(points.Length, positions.Length));

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader ? shader.name : "";
        }

        public Shader shader { get; set; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> builtIn = new();

        private Shader()
        {
        }

        // A built-in shader by name; the same name gives the same shader.
        public static Shader Find(string name)
        {
            if (!builtIn.TryGetValue(name, out var shader) || !shader)
                builtIn[name] = shader = new Shader { name = name };
            return shader;
        }
    }
}

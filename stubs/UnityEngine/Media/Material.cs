// Stand-in for UnityEngine's Material and Shader (part of the engine stand-in, see README): named shaders and property values as state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        // For the asset loader.
        internal Shader()
        {
        }

        // There is no shader compiler here, so any name gives that shader (the same object each time).
        public static Shader Find(string name)
        {
            // Unity returns null for a shader name it cannot find; this stub never does, so a
            // caller that tests the result of Find for null always gets an object here.
            Shader shader;
            if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                s_Shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        // For the asset loader.
        internal Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        // A copy of the source's shader and property values.
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, Color> pair in source.m_Colors)
            {
                m_Colors[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, float> pair in source.m_Floats)
            {
                m_Floats[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, Vector4> pair in source.m_Vectors)
            {
                m_Vectors[pair.Key] = pair.Value;
            }
            foreach (KeyValuePair<string, Texture> pair in source.m_Textures)
            {
                m_Textures[pair.Key] = pair.Value;
            }
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(string name, Color value)
        {
            m_Colors[name] = value;
        }

        public Color GetColor(string name)
        {
            Color value;
            m_Colors.TryGetValue(name, out value);
            return value;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            m_Floats.TryGetValue(name, out value);
            return value;
        }

        // Unity keeps ints as floats on materials.
        public void SetInt(string name, int value)
        {
            m_Floats[name] = value;
        }

        public int GetInt(string name)
        {
            return (int)GetFloat(name);
        }

        public void SetVector(string name, Vector4 value)
        {
            m_Vectors[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture value;
            m_Textures.TryGetValue(name, out value);
            return value;
        }
    }
}

// Stand-in for the Unity engine (UnityEngine) rendering: Renderer, SpriteRenderer, Sprite, Shader, Material, ParticleSystem, Animator, CanvasGroup. Plain state holders, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        // The material in the slot (shared with copies, as in Unity).
        public Material sharedMaterial;

        // The instance this renderer made for itself (not copied by Instantiate).
        private Material ownMaterial;

        // As in Unity: the first read makes a copy of the shared material for this renderer alone.
        public Material material
        {
            get
            {
                if (ownMaterial == null || !ReferenceEquals(ownMaterial, sharedMaterial))
                {
                    ownMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material(Shader.Find("Sprites/Default"));
                    sharedMaterial = ownMaterial;
                }
                return ownMaterial;
            }
        }
    }

    public class Sprite : Object
    {
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        // The same shader for a name every time (a new one if the last was destroyed).
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out Shader shader) || shader == null)
            {
                shader = new Shader();
                shader.name = name;
                found[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        // A copy of source (Unity's new Material(material)).
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
        }
    }

    // Only the legacy emission switches the scripts use.
    public class ParticleSystem : Component
    {
        public float emissionRate = 10f;
        public bool enableEmission = true;
    }

    // Parameters only (no state machine): a set trigger reads true from then on.
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetTrigger(string name)
        {
            parameters[name] = true;
        }

        public void SetBool(string name, bool value)
        {
            parameters[name] = value;
        }

        public bool GetBool(string name)
        {
            return parameters.TryGetValue(name, out bool value) && value;
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        // Kept in 0..1, as in Unity.
        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }
    }
}

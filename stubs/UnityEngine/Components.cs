// A stand-in for Unity: the built-in components that the scripts touch. Nothing is drawn, simulated
// or heard; each keeps the state that the scripts set and read.
using System;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
            name = source.name + " (Instance)";
        }

        public bool HasProperty(string propertyName) => propertyName == "_Color";
    }

    public class Renderer : Component
    {
        [SerializeField] private bool isEnabled = true;
        [SerializeField] private Material shared;
        private Material instance;

        public bool enabled
        {
            get => isEnabled;
            set => isEnabled = value;
        }

        public Material sharedMaterial
        {
            get => shared;
            set
            {
                shared = value;
                instance = null;
            }
        }

        /// <summary>
        /// This renderer's own copy, made on first use, so that tinting it leaves the others alone.
        /// </summary>
        public Material material => instance ??= shared != null ? new Material(shared) : new Material();

        public Material[] materials => new[] { material };

        internal Color ShownColor => (instance ?? shared)?.color ?? Color.white;
    }

    public class Collider : Component
    {
        [SerializeField] private bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set => isEnabled = value;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// A silent clip of the given length.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float spatialBlend;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Sprite : Object
    {
    }

    /// <summary>
    /// A perspective camera, 60 degrees vertical, on a 1280x720 screen.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public int pixelWidth => 1280;
        public int pixelHeight => 720;

        /// <summary>
        /// The loaded scene's first active camera.
        /// </summary>
        public static Camera main => Engine.FindMainCamera();

        private float HalfHeight => (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        private float Aspect => (float)pixelWidth / pixelHeight;

        public Ray ScreenPointToRay(Vector3 screenPoint)
        {
            Vector3 local = new Vector3(
                (screenPoint.x / pixelWidth * 2f - 1f) * HalfHeight * Aspect,
                (screenPoint.y / pixelHeight * 2f - 1f) * HalfHeight,
                1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToScreenPoint(Vector3 worldPoint)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (worldPoint - transform.position);
            return new Vector3(
                (local.x / (local.z * HalfHeight * Aspect) + 1f) * 0.5f * pixelWidth,
                (local.y / (local.z * HalfHeight) + 1f) * 0.5f * pixelHeight,
                local.z);
        }
    }
}

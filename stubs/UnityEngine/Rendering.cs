// Stands in for the Unity engine: render, audio, particle and animation records. Nothing is drawn
// or heard; each keeps the state that the scripts set and read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Records that keep only the values scripts set: ParticleSystem's module structs read and
    /// write the owning system's fields, and whether the system plays is worked out from the engine
    /// clock, the time of the last Play and the duration.
    /// </summary>
    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
    }

    public enum RenderTextureFormat
    {
        ARGB32
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
        }
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Material : Object
    {
    }

    public sealed class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField]
        Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    public class Renderer : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public sealed class MeshRenderer : Renderer
    {
        [SerializeField]
        Material[] m_Materials = new Material[0];

        public Material[] sharedMaterials { get { return m_Materials; } set { m_Materials = value; } }
        /// <summary>
        /// Returns the same array as sharedMaterials, unlike Unity, where reading materials gives
        /// this renderer its own copies of the materials.
        /// </summary>
        public Material[] materials { get { return m_Materials; } set { m_Materials = value; } }
    }

    public sealed class LineRenderer : Renderer
    {
        readonly Vector3[] m_Positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        // Nothing is heard: a played sound prints its clip's name.
        public void Play()
        {
            m_Playing = true;
            Debug.Log("Sound: " + (clip != null ? clip.name : name));
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField]
        float m_Duration = 5f;
        [SerializeField]
        int m_MaxParticles = 1000;
        [SerializeField]
        float m_StartSpeedMultiplier = 1f;
        [SerializeField]
        Burst[] m_Bursts = new Burst[0];
        [SerializeField]
        Mesh m_ShapeMesh;
        double m_PlayedAt = double.NegativeInfinity;
        bool m_Stopped = true;

        bool Running
        {
            // Playing and emitting both end once duration has passed since Play, with no looping,
            // unlike Unity, where a looping system keeps playing until it is stopped.
            get { return !m_Stopped && Engine.s_Time - m_PlayedAt < m_Duration; }
        }

        public bool isPlaying { get { return Running; } }
        public bool isEmitting { get { return Running; } }
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public void Play()
        {
            m_Stopped = false;
            m_PlayedAt = Engine.s_Time;
        }

        public void Play(bool withChildren)
        {
            // withChildren is ignored, so child systems are not started, unlike Unity, which plays
            // them too when it is true.
            Play();
        }

        public void Stop()
        {
            m_Stopped = true;
        }

        public void Emit(int count)
        {
            Play();
        }

        public struct Burst
        {
            public int cycleCount { internal get; set; }
            public short minCount { internal get; set; }
            public short maxCount { internal get; set; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration { internal get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public int maxParticles { get { return m_System.m_MaxParticles; } }
            public float startSpeedMultiplier { set { m_System.m_StartSpeedMultiplier = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public int burstCount { get { return m_System.m_Bursts.Length; } }

            public int GetBursts(Burst[] bursts)
            {
                int count = Math.Min(bursts.Length, m_System.m_Bursts.Length);
                Array.Copy(m_System.m_Bursts, bursts, count);
                return count;
            }

            public void SetBursts(Burst[] bursts)
            {
                m_System.m_Bursts = (Burst[])bursts.Clone();
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_System;

            internal ShapeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public Mesh mesh { set { m_System.m_ShapeMesh = value; } }
        }
    }

    public sealed class RuntimeAnimatorController : Object
    {
    }

    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public void SetTrigger(string name)
        {
            m_Parameters[name] = true;
        }

        public void SetBool(string name, bool value)
        {
            m_Parameters[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            m_Parameters[name] = value;
        }
    }

    public struct AnimatorStateInfo
    {
    }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixerGroup : Object
    {
    }

    public sealed class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            m_Parameters[name] = value;
            // Always reports success, unlike Unity, which returns false when the name is not an
            // exposed parameter of the mixer.
            return true;
        }
    }
}

namespace UnityEngine.PostProcessing
{
    public sealed class PostProcessingProfile : Object
    {
    }

    public sealed class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : UnityEngine.MonoBehaviour
    {
    }
}

// Stand-in for Unity's Universal Render Pipeline volume framework (UnityEngine.Rendering and .Universal): a plain
// replacement for this project's tests, not Unity's code. Nothing is drawn; volumes, profiles and effect
// parameters are kept and read back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        VolumeProfile instance;
        public float weight = 1f;
        public VolumeProfile sharedProfile;
        // First read gives this volume its own copy of the shared profile, as Unity does.
        public VolumeProfile profile
        {
            get
            {
                if (instance == null)
                {
                    instance = ScriptableObject.CreateInstance<VolumeProfile>();
                    if (sharedProfile != null) foreach (VolumeComponent c in sharedProfile.components) instance.components.Add(Instantiate(c));
                }
                return instance;
            }
            set => instance = value;
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
        public T Add<T>() where T : VolumeComponent
        {
            if (components.OfType<T>().Any()) throw new InvalidOperationException("Component already exists in the volume");
            T c = CreateInstance<T>();
            components.Add(c);
            return c;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    [Serializable]
    public class VolumeParameter<T>
    {
        protected T m_Value;
        public bool overrideState;
        public VolumeParameter(T value, bool overrideState = false) { m_Value = value; this.overrideState = overrideState; }
        public virtual T value { get => m_Value; set => m_Value = value; }
    }

    [Serializable]
    public class ClampedFloatParameter : VolumeParameter<float>
    {
        public float min, max;
        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState) { this.min = min; this.max = max; }
        public override float value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        /// <summary>
        /// The flag is only stored; in URP it turns post-processing on or off for that camera.
        /// </summary>
        public bool renderPostProcessing { get; set; }
    }

    /// <summary>
    /// These effects carry none of the parameters that the URP classes have, such as Bloom's
    /// intensity or ColorAdjustments' saturation; only the two below have one field each.
    /// </summary>
    public sealed class Bloom : VolumeComponent { }
    public sealed class MotionBlur : VolumeComponent { }
    public sealed class ShadowsMidtonesHighlights : VolumeComponent { }
    public sealed class WhiteBalance : VolumeComponent { }
    public sealed class ColorAdjustments : VolumeComponent { }
    public sealed class ChromaticAberration : VolumeComponent { public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f); }
    public sealed class DepthOfField : VolumeComponent { public ClampedFloatParameter aperture = new ClampedFloatParameter(5.6f, 1f, 32f); }
}

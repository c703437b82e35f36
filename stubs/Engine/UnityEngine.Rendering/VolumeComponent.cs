// Stand-in for the render pipeline's volume settings (UnityEngine.Rendering): a volume component asset and its parameters keep their values (a clamped float stays within its min and max); nothing is rendered.
using System;

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
    }

    [Serializable]
    public class VolumeParameter<T>
    {
        [SerializeField] protected T parameterValue;
        public bool overrideState;

        public VolumeParameter(T value, bool overrideState)
        {
            parameterValue = value;
            this.overrideState = overrideState;
        }

        public virtual T value
        {
            get => parameterValue;
            set => parameterValue = value;
        }
    }

    [Serializable]
    public class BoolParameter : VolumeParameter<bool>
    {
        public BoolParameter(bool value, bool overrideState = false) : base(value, overrideState)
        {
        }
    }

    [Serializable]
    public class ClampedFloatParameter : VolumeParameter<float>
    {
        public float min;
        public float max;

        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(Mathf.Clamp(value, min, max), overrideState)
        {
            this.min = min;
            this.max = max;
        }

        public override float value
        {
            get => parameterValue;
            set => parameterValue = Mathf.Clamp(value, min, max);
        }
    }
}

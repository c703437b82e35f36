/*
 * Exposes an on/off switch and horizontal and vertical blur amounts (default 0.05, clamped to
 * 0–0.5) as volume settings.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

[Serializable]
public class CustomVolumeComponent : VolumeComponent
{
    public BoolParameter isActive = new BoolParameter(true, false);
    public ClampedFloatParameter horizontalBlur = new ClampedFloatParameter(0.05f, 0f, 0.5f);
    public ClampedFloatParameter verticalBlur = new ClampedFloatParameter(0.05f, 0f, 0.5f);
}

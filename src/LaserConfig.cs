using UnityEngine;
using HfxGraphics.Effects.Flares;

/// <summary>
/// Defines visual configuration for lasers
/// </summary>
public class LaserConfig : ScriptableObject
{
    /// <summary>
    /// Material for the laser beam.
    /// </summary>
    public Material beamMaterial;
    /// <summary>
    /// Material for the laser bloom.
    /// </summary>
    public Material bloomMaterial;
    /// <summary>
    /// Flare asset
    /// </summary>
    public FlareStyle flareStyle;
    /// <summary>
    /// Determines color of effect.
    /// </summary>
    public Color vertexColor;
    /// <summary>
    /// Scale depends on how far from the camera it is
    /// </summary>
    [Tooltip("Scale depends on how far from the camera it is")]
    public AnimationCurve scaleFromDistance;
    /// <summary>
    /// The beam width.
    /// X: beam start width
    /// Y: beam end width
    /// </summary>
    [Tooltip("X: beam start width "+
             "Y: beam end width")]
    public Vector2 beamWidth = new Vector2(0.025f, 0.025f);
    /// <summary>
    /// The bloom width.
    /// X: beam start width
    /// Y: beam end width
    /// </summary>
    [Tooltip("X: beam start width " +
             "Y: beam end width")]
    public Vector2 bloomWidth = new Vector2(1f, 1f);
    /// <summary>
    /// The cloud tiling scale.
    /// </summary>
    public Vector2 cloudTilingScale = new Vector2(1f, 1f);
    /// <summary>
    /// The bloom fov bounds.
    /// </summary>
    public Vector2 bloomFovBounds = new Vector2(6f, 40f);
    /// <summary>
    /// The bloom scale.
    /// </summary>
    public Vector2 bloomScale = new Vector2(0.1f, 0.1f);
    /// <summary>
    /// The bloom pulse scale.
    /// </summary>
    public Vector2 bloomPulseScale = new Vector2(8f, 2.5f);
    /// <summary>
    /// The bloom pulse time minimum max.
    /// </summary>
    public Vector2 bloomPulseTimeMinMax = new Vector2(0.01f, 0.2f);
    /// <summary>
    /// The length scale when we're pointed at the sniper
    /// </summary>
    public float lengthScale = 1f;
}

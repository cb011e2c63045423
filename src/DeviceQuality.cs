/// <summary>
/// High, Medium, Low
/// </summary>
public enum DeviceQuality
{
    /// <summary>
    /// Higher quality has the lower value: High 0, Medium 1, Low 2.
    /// </summary>
    High,
    Medium,
    Low,
}

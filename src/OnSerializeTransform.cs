/// <summary>
/// Options to define how Transforms are serialized in OnSerializeTransform.
/// </summary>
public enum OnSerializeTransform
{
    /// <summary>
    /// These are not flags: PositionAndRotation is 3, while OnlyPosition | OnlyRotation is 1.
    /// </summary>
    OnlyPosition = 0,
    OnlyRotation = 1,
    OnlyScale = 2,
    PositionAndRotation = 3,
    All = 4
}

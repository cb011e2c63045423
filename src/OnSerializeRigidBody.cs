/// <summary>
/// Options to define how Rigidbodies are serialized in OnSerializeRigidBody.
/// </summary>
public enum OnSerializeRigidBody
{
    /// <summary>
    /// All, value 2, means both kinds of velocity, not a flag combination.
    /// </summary>
    OnlyVelocity = 0,
    OnlyAngularVelocity = 1,
    All = 2
}

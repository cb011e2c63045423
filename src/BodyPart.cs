/// <summary>
/// Adding a part before All shifts All's numeric value in serialized data.
/// </summary>
public enum BodyPart
{
    None,
    Head,
    Scarf,
    Body,
    Arms,
    Belt,
    Legs,

    //Used for damageparams, not an actual body part
    All
}

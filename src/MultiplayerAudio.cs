/// <summary>
/// String constants naming the small, medium, large and distant explosion sounds.
/// </summary>
public static class MultiplayerAudio
{
    public const string ExplosionSmall = "Explosion Small";
    public const string ExplosionMedium = "Explosion Medium";
    public const string ExplosionLarge = "Explosion Large";
    public const string ExplosionDistant = "Explosion Distant";
}

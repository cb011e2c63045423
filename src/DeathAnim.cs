/// <summary>
/// Death animation choices; None is the zero default, followed by crumple, final bullet, explosion
/// and shotgun variants.
/// </summary>
public enum DeathAnim
{
    None,
    Default_SniperHit,
    Crumple_A,
    Crumple_B,
    FinalBullet_Front,
    FinalBullet_Back,
    Leaning,
    Falling,
    Explosion_Back_A,
    Explosion_Back_B,
    Explosion_Front_A,
    Explosion_Front_B,
    Explosion_Left_A,
    Explosion_Right_A,
    Shotgun_A,
    Shotgun_B,
}

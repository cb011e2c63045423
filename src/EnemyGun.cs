/// <summary>
/// Enemy weapon kinds; Null is the zero default, and WeaponController switches over the others.
/// </summary>
public enum EnemyGun
{
    Null,
    AssaultRifle,
    ShotGun,
    SniperRifle,
    RocketLauncher,
    SawGun,
    Minigun
}

/*
 * Holds the track, channel and default clip names for sniper sounds, and Initialize registers, for
 * one gun, the clips each track plays. Initialize caches sounds under three tracks: the golden
 * bullet (only when a MultiplayerManager instance exists), the gun shot, and the bullet hit.
 * Several clips are cached under the same shoot track, each with its own channel and delay, and
 * most of the gun clips are given a default clip name as fallback.
 */
using UnityEngine;

public static class SniperAudio
{
    //Tracks
    public const string SniperChannel = "FX";

    public const string GoldenBulletTrack = "Golden Bullet";
    public const string ShootGunTrack = "Shoot Gun";
    public const string BulletHitTrack = "Bullet Hit";

    //Sounds
    public const string DefaultGun = "Default Gun";
    public const string DefaultGoodGuyGun = "Default Good Guy Gun";
    public const string DefaultBadGuyGun = "Default Bad Guy Gun";
    public const string DefaultBulletHit = "Default Bullet Hit";
    public const string DefaultExplosion = "Small Explosion";
    public const string DefaultSniperShoot = "Default Sniper Shot";

    public const string DefaultShotgunShellDrop = "Default Shotgun Shell Drop";
    public const string DefaultBulletShellDrop = "Default Shell Drop";
    public const string DefaultMagOut = "Default Mag Out";
    public const string DefaultMagIn = "Default Mag In";
    public const string DefaultBoltCycle = "Default Bolt Cycle";
    public const string DefaultBoltIn = "Default Bolt In";
    public const string DefaultBoltOut = "Default Bolt Out";
    public const string DefaultPumpAction = "Default Pump Action";
    public const string DefaultPumpActionScoped = "Default Pump Action Scoped";

    public const string DefaultReloadIn = "Default Reload In";
    public const string DefaultReloadLoop = "Default Reload Loop";
    public const string DefaultReloadOut = "Default Reload Out";

    public const string DefaultPouchOut = "Default Mag Pouch Out";

    public const string DefaultReverbTail = "Default Reverb Tail";

    public const string SniperBodyFall = "Sniper Body Drop";
    public const string SniperSlapGun = "Sniper Slap Gun";

    /// <summary>
    /// Requires AudioManager.Instance and gun to be non-null.
    /// </summary>
    public static void Initialize(Gun gun)
    {
        //golden
        if (MultiplayerManager.Instance != null)
        {
            // Caches two entries under the golden bullet track: a looping clip with a quadratic
            // fade over 5 seconds, and an in/loop/out set whose loop clip is null.
            AudioManager.Instance.CacheSound(SniperAudio.GoldenBulletTrack, "Golden Bullet Loop", Sound.Channel(SniperChannel), Sound.Fade(t=>t*t, 5f), Sound.Loop);
            AudioManager.Instance.CacheSound(SniperAudio.GoldenBulletTrack, Sound.Channel(SniperChannel), Sound.LoopWithInOut("Golden Bullet In", null, "Golden Bullet Out"));
        }

        //shoot gun
        AudioManager.Instance.CacheSound(SniperAudio.ShootGunTrack, gun.FireSound, Sound.Channel(SniperChannel), Sound.FallbackClip(DefaultSniperShoot));

        // Drones get no reverb tail and no shell drop. Every other type gets a reverb tail on the
        // Outdoor channel, delayed by 0.5 seconds.
        if (gun.Type != Gun.GunType.Drone)
        {
            AudioManager.Instance.CacheSound(SniperAudio.ShootGunTrack, gun.ReverbTailSound, Sound.Channel("Outdoor"), Sound.Delay(0.5f), Sound.FallbackClip(DefaultReverbTail));
        }

        // Shell drops are delayed by 0.15 seconds. Shotguns fall back to the shotgun shell clip,
        // and other non-drone types fall back to the bullet shell clip.
        if (gun.Type == Gun.GunType.Shotgun)
        {
            AudioManager.Instance.CacheSound(SniperAudio.ShootGunTrack, gun.ShellDropSound, Sound.Channel(SniperChannel), Sound.Delay(0.15f), Sound.FallbackClip(DefaultShotgunShellDrop));                
        }
        else if (gun.Type != Gun.GunType.Drone)
        {
            AudioManager.Instance.CacheSound(SniperAudio.ShootGunTrack, gun.ShellDropSound, Sound.Channel(SniperChannel), Sound.Delay(0.15f), Sound.FallbackClip(DefaultBulletShellDrop));
        }

        //bullet hit
        AudioManager.Instance.CacheSound(SniperAudio.BulletHitTrack, gun.BulletHitSound, Sound.Channel(SniperChannel), Sound.Delay(0.25f), Sound.FallbackClip(DefaultBulletHit));
    }
}

// Stand-in for the GBGamesPlugin's Behaviors.HitPayload: only its nested enums are named, through aliases, and none of their values.
namespace GBGamesPlugin.Behaviors
{
    public class HitPayload
    {
        public enum EDamageSource
        {
        }

        public enum EWeaponUsed
        {
        }
    }
}

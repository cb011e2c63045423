/// <summary>
/// Mission reward kinds: cash, experience or a crate, with Cash as zero.
/// </summary>
public enum MissionReward
{
    Cash,
    Experience,
    Crate
}

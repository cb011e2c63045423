/// <summary>
/// Defines how verbose PUN is meant to be on log output.
/// </summary>
/// <remarks>
/// Chose between Informational to full (all possible debug output)
/// </remarks>
public enum PhotonLogLevel
{
    /// <summary>
    /// Show only errors. Minimal output. Note: Some might be "runtime errors" that you have to expect.
    /// </summary>
    ErrorsOnly,
    /// <summary>
    /// Logs some associated workflow and debug info.
    /// </summary>
    Informational,
    /// <summary>
    /// Every available log call gets into output. Only recommended for debugging.
    /// </summary>
    Full,
}

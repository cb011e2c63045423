/// <summary>
/// Defines the available AuthModes (an OnceWss mode which will switch to AuthOnce when failing).
/// </summary>
public enum AuthModeOption
{
    /// <summary>
    /// Numbering starts at 0 explicitly: AuthOnce is 1 and AuthOnceWss is 2. Reordering changes
    /// them.
    /// </summary>
    Auth = 0,
    AuthOnce,
    AuthOnceWss
}

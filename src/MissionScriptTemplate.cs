/// <summary>
/// DesignLib subclass that declares no members of its own.
/// </summary>
public class MissionScriptTemplate : DesignLib {
}

using System.Collections.Generic;
using ScriptCommand;
using UnityEngine;
using Xunit;

public class MissionScriptTests
{
    /// <summary>
    /// A mission script's block runs its commands in order: ';' and brackets inside quotes stay in
    /// the parameter, a nested { } body runs in place, a // comment and an unknown command do
    /// nothing.
    /// </summary>
    [Theory]
    [InlineData("Debug.Log(\"a;b\"); Debug.Log(\"c\");", "a;b|c")]
    [InlineData("Debug.Log(\"f(x, y)\");", "f(x, y)")]
    [InlineData("Debug.Log(\"1\"); { Debug.Log(\"2\"); } Debug.Log(\"3\");", "1|2|3")]
    [InlineData("Debug.Log(\"1\");\n// Debug.Log(\"2\");\nShoot(Guard); Debug.Log(\"3\");", "1|3")]
    public void TheMissionBlockRunsItsCommandsInOrder(string body, string expected)
    {
        Assert.Equal(expected, World.Run<string, string>(RunMissionBlock, "IEnumerator MissionScript()\n{\n" + body + "\n}"));
    }

    private static string RunMissionBlock(string script)
    {
        GameHost.Configure(World.TempFolder());
        EngineLoop.Start(GameHost.k_firstScene);
        ScriptParser parser = new GameObject("ScriptParser").AddComponent<ScriptParser>();
        var known = new List<ScriptSyntax>
        {
            ScriptableObject.CreateInstance<ScriptCommand.IEnumerator>(),
            ScriptableObject.CreateInstance<If>(),
            ScriptableObject.CreateInstance<DebugLog>(),
        };
        List<CommandBlock> blocks = ScriptBuilder.Instance.BuildScript(script, known);
        // One break flag per block, as ScriptParser.LoadScript gives them (it reads the mission's script from MissionManager).
        parser.Breaks.Add(false);
        var logged = new List<string>();
        Application.logMessageReceived += (text, stack, type) => logged.Add(text);

        blocks[0].Execute();
        return string.Join("|", logged);
    }
}

using System.Collections.Generic;
using ScriptCommand;
using UnityEngine;
using Xunit;

public class MissionScriptTests
{
    /// <summary>
    /// A mission script, built with the commands the script builder registers itself, runs its
    /// commands in order: ';' and brackets inside quotes stay in the parameter, a nested { } body
    /// runs in place, a // comment does nothing; a foreach runs its body once a value, where a true
    /// branch of an if / else if / else chain skips the rest of the chain and an unknown command
    /// does nothing.
    /// </summary>
    [Theory]
    [InlineData("Debug.Log(\"a;b\"); Debug.Log(\"c\");", "a;b|c")]
    [InlineData("Debug.Log(\"f(x, y)\");", "f(x, y)")]
    [InlineData("Debug.Log(\"1\"); { Debug.Log(\"2\"); } Debug.Log(\"3\");", "1|2|3")]
    [InlineData("Debug.Log(\"1\");\n// Debug.Log(\"2\");\nDebug.Log(\"3\");", "1|3")]
    [InlineData("foreach(string enemy in \"Guard01, Sniper, Guard02\")\n{\nif(IsAlive(enemy)) { Debug.Log(\"alive\"); }\n"
        + "else if(Exists(enemy)) { Debug.Log(\"dead\"); }\nelse { Debug.Log(\"none\"); }\nShoot(enemy);\n}", "none|alive|dead")]
    public void TheMissionBlockRunsItsCommandsInOrder(string body, string expected)
    {
        Assert.Equal(expected, World.Run<string, string>(RunMissionBlock, "IEnumerator MissionScript()\n{\n" + body + "\n}"));
    }

    private static string RunMissionBlock(string script)
    {
        GameHost.Configure(World.TempFolder());
        EngineLoop.Start(GameHost.k_firstScene);
        // The mission scene's script manager and two of its characters: Sniper alive, Guard02 dead.
        new GameObject("ScriptManager").AddComponent<ScriptManager>().GameScriptTemplate = ScriptableObject.CreateInstance<GameScript>();
        new GameObject("Sniper").AddComponent<SceneInteractiveObject>().HitPoints = 100;
        new GameObject("Guard02").AddComponent<SceneInteractiveObject>();
        EngineLoop.Step();
        ScriptParser parser = new GameObject("ScriptParser").AddComponent<ScriptParser>();

        List<CommandBlock> blocks = ScriptBuilder.Instance.BuildScript(script);
        // The per-block entries that ScriptParser.LoadScript gives (it reads the mission's script from MissionManager).
        parser.Breaks.Add(false);
        parser.ReplacementSource.Add(string.Empty);
        parser.ReplacementTarget.Add(string.Empty);
        var logged = new List<string>();
        Application.logMessageReceived += (text, stack, type) => logged.Add(text);

        blocks[0].Execute();
        return string.Join("|", logged);
    }
}

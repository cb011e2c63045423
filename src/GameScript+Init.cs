/*
 * Init resets the intro flags, camera list and script variables, reruns OnEnable and lets the
 * current mission set up its lose conditions. Build keeps the text only if it yields commands
 * without errors.
 */
using System.Collections.Generic;
using UnityEngine;
using ScriptCommand;

public partial class GameScript : ScriptableObject
{
    public virtual void Init()
    {
		m_EnvironmentIntroAnimPlaying = false;
		m_StartedEnvironmentIntroAnim = false;

        CameraClampingList = new List<CameraClamping>();

        RunOnceDict = new Dictionary<string, bool>();
        BoolDict = new Dictionary<string, bool>();
        IntDict = new Dictionary<string, int>();

        // OnEnable rebuilds the ten wait slots and clears the onboarding flags.
        OnEnable();
        
        MissionManager.Instance.CurrentMission.InitLoseConditions(this);
    }

	public bool Build(string scriptText)
	{
		var commands = ScriptBuilder.Instance.BuildScript(scriptText, null);
		if (commands.Count > 0 && !ScriptBuilder.Instance.HasError)
		{
			Script = scriptText;
			return true;
		}
		return false;
	}
}

/*
 * Drives the fourth onboarding step. PopulateMission spawns the two snipers and six bases, and the
 * onboarding coroutine pauses play, shows two prompts and waits for an auto-deploy event before
 * resuming. Two seconds after resuming it pauses again for a final prompt.
 */
using System.Collections;

public class PVP_Onboarding4 : MultiplayerMission
{
	#region Member Data
	private float enemyHurtTimer;
    private bool setAutodeploy;
	#endregion

	#region Public Functions
    public PVP_Onboarding4()
    {
    }

    public override bool IsOnboardingMission()
    {
        return true;
    }

    /// <summary>
    /// Both fields are reset as soon as the method is called, since it has no yield and only
    /// returns the base enumerator.
    /// </summary>
    public override IEnumerator MissionScript()
    {
        this.enemyHurtTimer = 0.0f;
        this.setAutodeploy = false;
        return base.MissionScript();
    }
	#endregion

    #region Protected Functions
    protected override void EnableHUD()
    {
        base.EnableHUD();
    }

    protected override void UpdateUI()
    {
        base.UpdateUI();
    }

    protected override IEnumerator PVPOnboardingBehavior()
    {
        yield return this.Onboarding4();
    }

    protected override IEnumerator PopulateMission()
    {
        while (!this.IsResourceReady("Player_PVP_A"))
            yield return 0;
        this.SpawnSniper(0);
        this.SpawnSniper(1);
        TugOWar.Instance.DisplayPlayerHealth();
        this.SpawnBase(0, false, "Blue_R_Base", 2, 1f);
        this.SpawnBase(0, false, "Blue_L_Base", 1, 1f);
        this.SpawnBase(0, true, "Blue_Main_Base", 0, 1f);
        this.SpawnBase(1, false, "Red_R_Base", 2, 0.5f);
        this.SpawnBase(1, false, "Red_L_Base", 1, 0.5f);
        this.SpawnBase(1, true, "Red_Main_Base", 0, 0.5f);
    }
	#endregion
    
	#region Private Functions
    private IEnumerator Onboarding4()
    {
        yield return this.PauseMission(1f);
        while (this.ShowOnboarding("$[1118]", "center", 0.0f, string.Empty, false, true, string.Empty))
            yield return null;
        while (this.ShowOnboarding("$[1319]", "center", 0.0f, "AutoDeploy", true, false, string.Empty))
            yield return null;
        // The handler is added after the auto-deploy prompt and before the wait loop; in this
        // class only Callback_SetAutodeploy sets setAutodeploy, so that loop depends on this
        // subscription to exit.
        OnboardingEventManager.Event_AutoDeploySet += new OnboardingEventManager.AutoDeploySet(this.Callback_SetAutodeploy);
        while (!this.setAutodeploy)
            yield return 0;
        this.AdvanceOnboardingTrigger();
        yield return this.UnpauseMission(1f);
        while (!this.Wait(2f))
            yield return 0;
        yield return this.PauseMission(1f);
        // Two text keys, joined by '|', are passed in a single call.
        while (this.ShowOnboarding("$[1119]|$[1320]", "center", 0.0f, string.Empty, false, true, string.Empty))
            yield return null;
        yield return this.UnpauseMission(1f);
    }

    private IEnumerator PlayerStatic()
    {
        bool stayInLoop = true;
        while (stayInLoop)
        {
            // Delta time is added to enemyHurtTimer on each pass until it reaches 45; at 0.25 per
            // pass that takes 180 passes.
            this.enemyHurtTimer += ScriptManager.Instance.DeltaTime;
            if (this.enemyHurtTimer >= 45.0)
                stayInLoop = false;
            yield return null;
        }
    }

    /// <summary>
    /// buttonIndex is ignored; any firing of the event sets the flag.
    /// </summary>
    private void Callback_SetAutodeploy(int buttonIndex)
    {
        this.setAutodeploy = true;
    }
	#endregion
}

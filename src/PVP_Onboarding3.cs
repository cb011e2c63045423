/*
 * Drives the third player-versus-player onboarding step on top of MultiplayerMission.
 * PopulateMission spawns both snipers and six bases, and the onboarding coroutine pauses play,
 * locks four vantages and steps through prompts while toggling map interaction. The "Lane Change"
 * element is hidden when the HUD is enabled and shown again partway through the prompts. The
 * counters and flags are reset when MissionScript is called, and the callbacks set them from
 * troop, vantage and death events.
 */
using System.Collections;

public class PVP_Onboarding3 : MultiplayerMission
{
	#region Member Data
	private float enemyHurtTimer;
    private int trooperCount;
    private bool troopDeployed;
    private bool switchVantage;
    private bool unitKilled;
    private bool killedByPlayer;
	#endregion

	#region Public Functions
    public PVP_Onboarding3()
    {
    }

    public override bool IsOnboardingMission()
    {
        return true;
    }

    /// <summary>
    /// The method has no yield, so the field resets run as soon as it is called, before the base
    /// enumerator is returned.
    /// </summary>
    public override IEnumerator MissionScript()
    {
        this.enemyHurtTimer = 0.0f;
        this.troopDeployed = false;
        this.trooperCount = 0;
        this.switchVantage = false;
        this.unitKilled = false;
        return base.MissionScript();
    }
	#endregion

    #region Protected Functions
    protected override void EnableHUD()
    {
        base.EnableHUD();
        this.HideUIElements(new string[1] { "Lane Change" });
    }

    protected override void UpdateUI()
    {
        base.UpdateUI();
    }

    protected override IEnumerator PVPOnboardingBehavior()
    {
        yield return this.Onboarding3();
    }

    protected override IEnumerator PopulateMission()
    {
        while (!this.IsResourceReady("Player_PVP_A"))
            yield return 0;
        this.SpawnSniper(0);
        this.SpawnSniper(1);
        this.ToggleTimerPaused(true);
        TugOWar.Instance.DisplayPlayerHealth();
        this.SpawnBase(0, false, "Blue_R_Base", 2, 1f);
        this.SpawnBase(0, false, "Blue_L_Base", 1, 1f);
        this.SpawnBase(0, true, "Blue_Main_Base", 0, 1f);
        // The final argument is 1 for every team 0 base, while team 1 gets 0.3 for its side bases
        // and 0.5 for its main base.
        this.SpawnBase(1, false, "Red_R_Base", 2, 0.3f);
        this.SpawnBase(1, false, "Red_L_Base", 1, 0.3f);
        this.SpawnBase(1, true, "Red_Main_Base", 0, 0.5f);
    }
	#endregion
    
	#region Private Functions
    private IEnumerator Onboarding3()
    {
        this.PauseTrainingAI(false);
        this.ToggleMapInteractable(false);
        while (!this.Wait(4f))
            yield return 0;
        yield return this.PauseMission(1f);
        // Vantages 0, 2, 3 and 4 are locked; index 1 is not in this set.
        TugOWar.Instance.LockVantage(0, 1f);
        TugOWar.Instance.LockVantage(2, 1f);
        TugOWar.Instance.LockVantage(3, 1f);
        TugOWar.Instance.LockVantage(4, 1f);
        // Each prompt loop keeps yielding while ShowOnboarding returns true, so the script moves
        // on only after it returns false; map interaction is switched on or off between the
        // prompts.
        while (this.ShowOnboarding("$[1114]", "center", 0.0f, string.Empty, false, true, string.Empty))
            yield return null;
        this.ToggleMapInteractable(true);
        while (this.ShowOnboarding("$[1115]", "center", 0.0f, "Field", true, false, string.Empty))
            yield return null;
        this.ToggleMapInteractable(false);
        while (this.ShowOnboarding("$[1116]", "center", 0.0f, "Vantage Left", true, false, string.Empty))
            yield return null;
        this.ToggleMapInteractable(true);
        this.ShowUIElements(new string[1] { "Lane Change" });
        yield return this.UnpauseMission(1f);
        this.PauseTrainingAI(false);
        while (!this.Wait(2f))
            yield return 0;
        while (this.ShowOnboarding("$[1117]", "center", 0.0f, string.Empty, false, true, string.Empty))
            yield return null;
    }

    private IEnumerator PlayerStatic()
    {
        bool stayInLoop = true;
        while (stayInLoop)
        {
            // Delta time is summed into enemyHurtTimer until it reaches 45; at a steady 0.5 per
            // pass, the loop exits on the 90th pass.
            this.enemyHurtTimer += ScriptManager.Instance.DeltaTime;
            if (this.enemyHurtTimer >= 45.0)
                stayInLoop = false;
            yield return null;
        }
    }

    #region Event Callbacks
    private void Callback_TroopDeployed(string unit, int team)
    {
        // Only events for the enemy team count; each one sets troopDeployed and adds one to
        // trooperCount.
        if (team != MultiplayerManager.Instance.EnemyTeam)
            return;
        this.troopDeployed = true;
        ++this.trooperCount;
    }
    
    private void Callback_VantageChanged(int team, int newVantage)
    {
        // Only changes for MultiplayerManager.Instance.Team set the flag; the new vantage index is
        // not stored.
        if (team != MultiplayerManager.Instance.Team)
            return;
        this.switchVantage = true;
    }

    private void Callback_NPCDeath(string name, bool killedByPlayer)
    {
        this.unitKilled = true;
    }
    #endregion
	#endregion
}

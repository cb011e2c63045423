/*
    The results screen for missions
*/

using UnityEngine;
using System;
using System.Collections;
using Cyvemex.UI;
using GameClient.Analytics;
using HfxLocalization;

using System.Linq;
using System.Collections.Generic;

using SniperRemote.Client;

/// <summary>
/// Shows the single-player mission result, tallies bonuses into the cash and XP boxes, and chooses
/// between retry, next and the consumables prompt.
/// </summary>
public class ResultScreen : MonoBehaviour 
{
    public delegate void OnFinishConsumablePrompt();
    private OnFinishConsumablePrompt onFinishConsumablePrompt = null;
    
    //How many misison fails it takes before we try to show the consumables
    public int NumToFailForConsumablePopup = 2;
    
    //Number of fails we have had in a row
    private static int NumFails = 0; 
    
    public GameObject singleplayerResultsRoot;
    
    //Multiplayer post mission screen
    public ResultScreenPVP multiplayerResults;
    
    //Challenge results screen
    public ChallengeCrateSummaryScreen challengeSummaryScreen;

    public ResultScreenTallyBox CashTallyBox; 
    public ResultScreenTallyBox XPTallyBox; 

    public Sprite HeadShotSpriteDefault;
    public Sprite MultiKillSpriteDefault;

    public UnityEngine.UI.Text FlavorText;
    public UnityEngine.UI.Text MissionTitle;
    public UnityEngine.UI.Text MissionResult; 

    public GameObject ConsumablePrompt;
    public UnityEngine.UI.Button ConsumableNoThanksButton;
    public UnityEngine.UI.Button ConsumableBuyButton; 

    public GameObject RetryHighlight;
    public GameObject NextHighlight; 

    public GameObject MenuButtonsRoot;
    public GameObject NextButton;
    public GameObject RetryButton;
    public GameObject BigNextButton; 

    void OnDisable()
    {
        // Keeps this object inactive once disabled, so a parent being switched off leaves it
        // hidden when the parent returns.
        gameObject.SetActive( false ); 
    }

    public void ShowResult( string ResultString, bool success )
    {
        //If we are playing a multiplayer mission, exit out now 
        if(MissionManager.Instance.PlayingMultiplayerMission)
        {
            return; 
        }
    
        AudioManager.Instance.CacheSound( "ui_score_scrolling", "ui_score_scrolling", new Sound.Option( Sound.Loop ) );

        gameObject.SetActive( true );

        singleplayerResultsRoot.SetActive(true);

		MissionData data = MissionManager.Instance.CurrentMission; 
		MissionStatus status = MissionManager.Instance.CurrentMissionStatus;

        //Show / Hide buttons 
        RetryHighlight.SetActive( !success ); 
        NextHighlight.SetActive( success ); 

        // With RetryAlwaysAvailable set, a success neither counts toward NumberMissionsPVE nor
        // resets NumFails, and it keeps the small retry and next buttons.
        if (success && !SaveData.Instance.RetryAlwaysAvailable) 
        {
            SaveData.Instance.NumberMissionsPVE += 1;
            NumFails = 0;

            RetryButton.SetActive( false ); 
            NextButton.SetActive( false ); 
            BigNextButton.SetActive( true ); 
        }
        else 
        {
            if (!success)
            {
                //Add to the number of times we have failed
                NumFails += 1;
            }

            RetryButton.SetActive( true );
            NextButton.SetActive( true );
            BigNextButton.SetActive( false ); 
        }


        // null status or data can be caused by a natural timeout which returns to the front screen
        // with null player credentials. ShowResults is then called and triggered which can result 
        // in a scene stuck needing restart. 
		if (status == null || data == null)
        {
            // A value of -1 makes each tally box show the N/A text in place of a number.
            CashTallyBox.Value = -1;
            XPTallyBox.Value = -1;
        }
		else
		{
            // get the player's current progress value from the player data in the save file
            int progress = SaveData.Instance.GetProgress( data.Package.Region, data.Package.Type );

			// The last argument is true when this mission is at or past the saved progress for its
			// region and type; for example MissionID 5 with progress 5 gives true.
			CashTallyBox.Value = data.GetReward( MissionReward.Cash, success, data.MissionID >= progress );
			XPTallyBox.Value = data.GetReward( MissionReward.Experience, success, data.MissionID >= progress );

			FlavorText.text = TextLocalizationHelper.ExpandLocPlaceholders( ResultString );
			MissionTitle.text = TextLocalizationHelper.ExpandLocPlaceholders( MissionManager.Instance.CurrentMission.Title );

			if (success)
			{
				// Random.Range with int bounds excludes the upper bound, so this picks index 0, 1
				// or 2 of SuccessMusic.
				AudioManager.Instance.PlaySound( UIAudio.SuccessMusic[UnityEngine.Random.Range( 0, 3 )], Sound.Channel( "Music" ) );
				MissionResult.text = TextLocalizationHelper.ExpandLocPlaceholders( "$[52:MISSION COMPLETED]" );
			}
			else 
			{
				// Range(0, 1) always returns 0, so only the first fail track plays.
				AudioManager.Instance.PlaySound( UIAudio.FailMusic[UnityEngine.Random.Range( 0, 1 )], Sound.Channel( "Music" ) );
				MissionResult.text = TextLocalizationHelper.ExpandLocPlaceholders( "$[53:MISSION FAILED]" );
			}

			UpdateMissionResults();
		}

        this.gameObject.SetActive( true ); 
               
        // Only a success starts the tally; on a fail the tally boxes keep the base values set
        // above.
        if(success) 
        {   
            MenuButtonsRoot.SetActive( true );
        
            //Play the score tally music
            AudioManager.Instance.PlayCachedSound("ui_score_scrolling");

            StartCoroutine( TallyResults() ); 	
        }
    }

/*
 * UpdateMissionResults: Registers mission complete if player is winning
 */

	public void UpdateMissionResults()
	{
        if(MissionManager.Instance.CurrentMissionStatus != null)
		    MissionManager.Instance.CurrentMissionStatus.CompleteMission();
	}

/*
 * ResetMissionResults: Undo UpdateMissionResults
 */

	public void ResetMissionResults()
	{
        if(MissionManager.Instance.CurrentMissionStatus != null)
		    MissionManager.Instance.CurrentMissionStatus.Reinitialize();
	}

/*
 * PressRetry: Called when retry button clicked
 */

    public void PressRetry()
    {
        AudioManager.Instance.PlaySound("ui_button_click_strong");   
             
        // When the prompt is shown, PressRetry is handed in as its finish callback so the retry
        // can run again once the prompt closes.
        if (ShowConsumablesOnNumFails( PressRetry ))
            return; 
        
        AnalyticsManager.valueStore.OnMissionRestarted();
        
        FlowManager.BootFromMission = false;
        
        // Hides the parent, which holds this screen and the challenge summary.
        gameObject.transform.parent.gameObject.SetActive( false ); 
        ScriptManager.Instance.UninitAll(); 

        LoadingScreen.ReloadLevel( );
    }

/*
 * PressNext: Go to next level or return to play screen
 */
    
    public void PressNext( )
    {
        //Enable ResultScreen if necessary 
        if( !gameObject.GetActive() )
            gameObject.SetActive(true); 

        HideButtons();
    
        FlowManager.BootFromMission = false;
        
        // Comes after HideButtons so the prompt never shows over the retry and next buttons.
        if (ShowConsumablesOnNumFails( PressNext )) 
            return; 

        //Toggle to Challenge results if necessary
        if( ChallengeManager.Instance.trackingChallenges &&
            ChallengeManager.Instance.GetViewData().progressMade &&
            !challengeSummaryScreen.gameObject.activeSelf)
        {
            //Hide MP results
            if(MissionManager.Instance.PlayingMultiplayerMission)
                multiplayerResults.gameObject.SetActive(false);
            //Else hide SP results
            else
                singleplayerResultsRoot.gameObject.SetActive(false);

            BigNextButton.SetActive(true);

            //Challenge summary screen is child of main results screen
            challengeSummaryScreen.gameObject.SetActive(true);
            challengeSummaryScreen.ShowScreen();
            
            return;
        }
    
        AudioManager.Instance.PlayCachedSound("ui_button_click_basic");
    
        //Hide consumables
        ConsumablePrompt.SetActive(false);
        
        //Hide result screen
        gameObject.transform.parent.gameObject.SetActive( false ); 

        ScriptManager.Instance.UninitAll();
        
        if(MultiplayerManager.Instance != null)
        {
            //Update best of series options now
            MultiplayerMission.SingletonInstance.OnEndRound();
        }

        // PVP matches are not reported as completed missions here.
        if (MissionManager.Instance.CurrentMissionType != MissionPackage.MissionType.PVP)
            AnalyticsManager.eventProcessor.OnMissionCompleted("Complete", string.Empty, "Cash: " + this.CashTallyBox.Value);
         
        LoadingScreen.LoadFrontEnd();
    }

/*
 * ShowConsumablesOnNumFails: Shows the consumables if we failed a few times and a trade is available
 */

    private bool ShowConsumablesOnNumFails( ConsumablesAd.OnFinishConsumablesPrompt finishedCallback ) 
    {
        if (NumFails >= NumToFailForConsumablePopup)
        {
            ConsumablesAd ad = ConsumablePrompt.GetComponent<ConsumablesAd>();
            ad.InitForCategory( "consumablePack" );
        
            if (ad.IsTradeAvailable()) 
            {
                HideButtons(); 
            
                ad.SetFinishedCallback( finishedCallback );

                // Resets the count so the prompt returns only after another run of fails.
                NumFails = 0;
                ConsumablePrompt.SetActive( true );
                
                return true;
            }
        }

        ConsumablePrompt.SetActive( false );
        return false;
    }

/*
 * Update: Called during each frame
 */

    public void Update( )
    {
        // Slows the game down each frame behind the results at 0.25 per second, never below 0;
        // from speed 1 it stops after 4 seconds.
        if(ScriptManager.Instance.GameSpeed > 0.0f)
            ScriptManager.Instance.GameSpeed = Math.Max(0f, ScriptManager.Instance.GameSpeed - (Time.deltaTime * 0.25f));
    }

/*
 * HideButtons: Hide retry / next buttons
 */
    private void HideButtons()
    {
        RetryButton.SetActive( false ); 
        NextButton.SetActive( false ); 
        
        BigNextButton.SetActive( false ); 
    }

/*
 * GetDefaultBonusIcon: Returns icon for bonus type
 */
    
    private Sprite GetDefaultBonusIcon( MissionStatus.BonusType type )
    {
        switch( type )
        {
        case MissionStatus.BonusType.MultiKill: return MultiKillSpriteDefault;
        case MissionStatus.BonusType.Headshot: return HeadShotSpriteDefault;
        }
        
        return null; 
    }

/*
 * TallyResults: Iterates through each bonus, displaying it before summing it
 */
    
    IEnumerator TallyResults()
    {
        // The first bonus appears one second after the screen opens, and each later bonus one
        // second after the one before.
        yield return new WaitForSeconds( 1f ); 
    
        MissionStatus.BonusIterator bonusIterator = MissionManager.Instance.CurrentMissionStatus.GetBonusIterator(); 
    
        MissionStatus.BonusType bonusType;
        string bonusTitle;
        
        Sprite icon; 
        
        int sc, xp, intel; 
        
        //Iterate all bonuses
        while( bonusIterator( out bonusType, out bonusTitle, out icon, out sc, out xp, out intel ) )
        {
            //If we don't have an icon, use default
            if (icon == null)
            {
                icon = GetDefaultBonusIcon( bonusType ); 
                
                // This sound plays only for bonuses that fall back to a default icon.
                AudioManager.Instance.PlaySound( "ui_awarded_medium" );
            }
      
            //Add cash
            if (sc > 0)
            {
                CashTallyBox.ShowResultBonus( icon, bonusTitle, sc );  
            
                AudioManager.Instance.PlaySound( "ui_awarded_light" );
            }
            
            //Add XP
            if (xp > 0)
            {
                XPTallyBox.ShowResultBonus( icon, bonusTitle, xp );
                
                AudioManager.Instance.PlaySound( "ui_awarded_light" );
            }

			yield return new WaitForSeconds( 1f );
        }         
        
        // Stops the looping tally sound that ShowResult started.
        AudioManager.Instance.StopSound( "ui_score_scrolling" );
    }
}

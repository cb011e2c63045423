/*
 * Turns a PvP match into a test setup. When the PvP game-start flow event arrives, it moves the
 * camera to this object, shows the red reinforcement panel loaded with the enemy deck, moves the
 * other panel aside, and hides stats, emotes and cheat controls. Start must run before that event,
 * because the handler reuses the red panel that Start found. Every frame, Update restores the six
 * named bases' hit points, fills both sides' mana and resets cooldowns. On a left click, Update
 * also hits whatever non-base object with a TargetController lies under the cursor for 999999
 * damage.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVPUnitTest : MonoBehaviour 
{
	/// <summary>
	/// Found by name in Start and kept hidden until the PvP game starts; the event handler reuses
	/// this reference rather than searching again.
	/// </summary>
	GameObject redReinforcement;
	/// <summary>
	/// Set at game start to the parent of TugOWar's mana meter; that panel is then shifted aside
	/// and its meter hidden.
	/// </summary>
	GameObject blueReinforcement;

	/// <summary>
	/// Buttons assigned in the Inspector for the red side. The game-start loop indexes them from 0
	/// to TroopDeckSize - 1, so the list needs at least that many entries or List throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public List<TugOWar.ButtonInfo> RedButtons;
	/// <summary>
	/// Static, so the last PVPUnitTest to run Start decides its contents for every reader of the
	/// class member; it is a separate list from TugOWar.Instance.DeploymentButtons.
	/// </summary>
	public static List<TugOWar.ButtonInfo> DeploymentButtons;

	void Start()
	{
		// Registered before the match starts so that OnFlowEvent can catch the game-start event;
		// the handler removes itself once that event arrives.
		FlowManager.Register(OnFlowEvent, 0u);
        // GameObject.Find returns null when no active object has this name, so the next line
        // throws if the scene lacks it. Find also skips inactive objects, which is why the panel
        // is captured here before it is hidden.
        redReinforcement = GameObject.Find("RedReinforcements");
        redReinforcement.gameObject.SetActive(false);

        //Assign RedButtons to the TugOwar Object
        DeploymentButtons = RedButtons;
	}

	void OnFlowEvent(FlowEvent onEvent)
	{
		if(onEvent == FlowEvent.OnPVPGameStarted)
		{
			// Unregistering first keeps later flow events from repeating the camera move and the
			// UI changes below.
			FlowManager.Unregister(OnFlowEvent);

            //change the camera
			CameraManager.Instance.transform.SetParent(transform.parent);
			// The camera is reparented to this object's parent and takes this object's world
			// position and rotation, so where this object sits in the scene sets the test view.
			CameraManager.Instance.transform.position = transform.position;
			CameraManager.Instance.transform.eulerAngles = transform.eulerAngles;

			// The panel is reached through the mana meter's parent rather than by name. It is then
			// shifted to x = 750 in its anchor space, and its Meter child is hidden.
			blueReinforcement = TugOWar.Instance.ManaMeter.gameObject.transform.parent.gameObject;
			blueReinforcement.GetComponent<RectTransform>().anchoredPosition = new Vector2(750, 0);
			blueReinforcement.transform.FindChild("Meter").gameObject.SetActive(false);

            //Hide Stats
			TugOWar.Instance.transform.FindChild("PlayerInfo").gameObject.SetActive(false);
            TugOWar.Instance.transform.FindChild("EmoteDispay").gameObject.SetActive(false);
            TugOWar.Instance.transform.FindChild("MPFeedContainer").gameObject.SetActive(false);
            TugOWar.Instance.transform.FindChild("EmoteMenuButton").gameObject.SetActive(false);


            //Hide Cheats
            UIManager.Instance.HUD.transform.FindChild("ZoomSlider").gameObject.SetActive(false);
            UIManager.Instance.HUD.transform.FindChild("CHEAT_WIN").gameObject.SetActive(false);
            UIManager.Instance.HUD.transform.FindChild("Firing").gameObject.SetActive(false);
            Transform hud = UIManager.Instance.HUD.transform.parent.FindChild("MPPermanentHUD");
            hud.FindChild("PauseButton").gameObject.SetActive(false);
            hud.FindChild("Timer").gameObject.SetActive(false);
			
			//Enable Reinforcements
			redReinforcement.gameObject.SetActive(true);

			// The opponent's deck fills the red buttons, so the red side shows the enemy's cards.
			MultiplayerProfile.Deck deck = MultiplayerManager.Instance.missionStatus.EnemyPlayerInfo.deck;
			// Both sides are handled slot by slot. An empty slot still gets its labels cleared and
			// its icons hidden, so no stale text from the prefab remains.
			for(int i = 0; i < MultiplayerProfile.Deck.TroopDeckSize; i++)
			{
				// The null check guards only AssignButton; the level lines below check for an
				// empty slot on their own.
				if (deck[i] != null)
				{
					TugOWar.Instance.AssignButton(deck[i], RedButtons, i);
				}

				// The cost label is reused to show the card's level, or left blank for an empty
				// slot; for example, a level 3 card shows "3".
				RedButtons[i].CostLabel.text = deck[i] != null ? deck[i].level.ToString() : string.Empty;
				RedButtons[i].AutoSpawnIcon.gameObject.SetActive(false);
				RedButtons[i].MaxLabel.text = string.Empty;
				// Deploy is found as a sibling of the cost label, through the label's parent.
				RedButtons[i].CostLabel.transform.parent.FindChild("Deploy").gameObject.SetActive(false);

				//Hide Buttons
				TugOWar.Instance.DeploymentButtons[i].CostLabel.text = MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.deck[i] != null ? MultiplayerManager.Instance.missionStatus.LocalPlayerInfo.deck[i].level.ToString() : string.Empty;
                // TugOWar's own buttons get the same treatment as the red ones, with levels read
                // from the local player's deck instead of the enemy's.
                TugOWar.Instance.DeploymentButtons[i].AutoSpawnIcon.gameObject.SetActive(false);
                TugOWar.Instance.DeploymentButtons[i].MaxLabel.text = string.Empty;
                TugOWar.Instance.DeploymentButtons[i].CostLabel.transform.parent.FindChild("Deploy").gameObject.SetActive(false);
			}
		}
	}

    
	/// <summary>
	/// Looks up each of the six bases by name in the spawned-instance table and sets both
	/// CurrentHitPoints and LocalHitPoints to the object's HitPoints value.
	/// </summary>
	void FullyHealOutposts()
	{
        string[] outputNames = { "Blue_Main_Base", "Blue_L_Base", "Blue_R_Base", "Red_Main_Base", "Red_L_Base", "Red_R_Base" };

        for (int i = 0; i < outputNames.Length; i++ )
        {
            InteractiveObject outpost = ScriptManager.Instance.SpawnedInstances[outputNames[i]];
            outpost.CurrentHitPoints = outpost.HitPoints;
            outpost.LocalHitPoints = outpost.HitPoints;
        }
		
	}

	void Update()
	{
		// Because this runs every frame, any damage the six bases take is undone on the following
		// frame.
		FullyHealOutposts();		

        // Mana and cooldowns are reset every frame, so they never limit spawning. The null checks
        // cover frames before TugOWar or either AI exists.
        if (TugOWar.Instance != null)
        {
            if (TugOWar.Instance.PlayerAI != null)
            {
                TugOWar.Instance.PlayerAI.Mana = MultiplayerMissionData.Instance.MaximumMana;
            }

            if (TugOWar.Instance.EnemyAI != null)
            {
                TugOWar.Instance.EnemyAI.Mana = MultiplayerMissionData.Instance.MaximumMana;
            }

            TugOWar.Instance.ResetCooldownTimers();
        }

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 startPos = Camera.main.transform.position;
            // The click point is projected onto the near clip plane, and the ray runs from the
            // camera position through it, so under a perspective camera it follows the cursor into
            // the scene.
            Vector3 screenPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.nearClipPlane));
            
            Vector3 dir = (screenPos - startPos).normalized;

            RaycastHit hit;

            if( Physics.Raycast(startPos, dir, out hit, Mathf.Infinity ) )
            {
                GameObject obj = hit.collider.gameObject;
                if( obj != null )
                {
                    // Searching parents lets a click on a child collider still reach the
                    // InteractiveObject that owns it.
                    InteractiveObject iObj = obj.GetComponentInParent<InteractiveObject>();
                    if (iObj != null )
                    {
                        // Bases (MPBase) and objects without a TargetController are skipped; every
                        // other clicked InteractiveObject is hit for 999999 damage.
                        if (iObj.TargetController != null &&
                            !(iObj is MPBase))
                        {
                            iObj.Hit(999999, null, new Ray(), string.Empty, false, false, true);
                        }
                    }
                }
            }
        }
    }
}

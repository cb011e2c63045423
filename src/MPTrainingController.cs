/*
 * Drives a computer-controlled opponent in a multiplayer training match. Each Tick it rebuilds the
 * list of visible enemies and runs or picks an action from the TrainingAI profile, then separately
 * chooses and deploys cards or card combos. Assign must run before Tick, because it builds the
 * cooldown dictionary and the deployment options that Tick and SelectDeploymentOption read. The
 * nested DeploymentOption scores one card or combo for one lane and checks affordability against
 * the owner's Mana. When it deploys, it writes back into the controller's per-card and global
 * cooldown timers.
 */
using AI.Actions;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public class MPTrainingController : IOComponent
{
	public bool Verbose = true;

	[System.Diagnostics.Conditional("HFX_ENABLE_TRACE"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public void Log(string msg)
	{
		if (Verbose)
		{
		}
	}

	public MPTrainingAI TrainingAI;
	private float m_LastRepositionTime = 0.0f;
	/// <summary>
	/// Reads true only for a random linger window after being set true; for example, set at
	/// Time.time 10 with a rolled linger of 3, it stays true until 13. Setting false zeroes the
	/// timestamp, so it reads false once Time.time exceeds the linger duration. Each set, true or
	/// false, re-rolls the duration from LingerFactor.x to LingerFactor.y.
	/// </summary>
	public bool HasRepositionedRecently
	{
		get { return Time.time - m_LastRepositionTime < m_LingerDuration; }
		set 
		{ 
			m_LastRepositionTime = value ? Time.time : 0.0f;
			m_LingerDuration = UnityEngine.Random.Range(TrainingAI.LingerFactor.x, TrainingAI.LingerFactor.y);
		}
	}
	float m_LingerDuration = 0.0f;
	public bool Aiming = false;
	[NonSerialized]
	public bool KilledLastTarget = false;
	public InteractiveObject Target;
	public InteractiveObject PlayerSniper;
	public int LastVantagePlayerShot = -1;
	public int NumTimesPlayerShotAtLastVantage = 0;
	public int ChangeVantageIndex = 0;
	/// <summary>
	/// Filled from TrainingAI.Ammo in Assign.
	/// </summary>
	public int CurrentAmmo = 0;
	[NonSerialized]
	public AI.Actions.AIAction CurrentAction;
	[NonSerialized]
	public AI.Actions.AIAction LastAction;
	[NonSerialized]
	public bool RepositionToSeeTarget;

	public List<InteractiveObject> Enemies = new List<InteractiveObject>();

	ComboDeploymentStats m_CurrentCombo;
	int m_ComboIndex;  //track this for combo that has partially executed
	int m_ComboLane = 0;	//Which lane should this combo should go down
	int m_CurrentLane;		//Slam cards will target lane of the last target we attacked

	// how long before auto-respawning
	[Tooltip("Contains time for death animation + respawn")]
	public float RespawnTimer = 9.0f;
	int TargetButton;
	/// <summary>
	/// Accumulates DeltaTime while the owner is dead and is reset to zero on every living tick.
	/// </summary>
	float DeathTimer = 0.0f;

	/// <summary>
	/// Holds one entry per distinct card in the AI deck, created in Assign. Lookups use the
	/// indexer, so every card queried must have come from that deck list. Values count down each
	/// Tick and may go negative; a card is ready when its value is at or below zero.
	/// </summary>
	Dictionary<DeploymentCard, float> m_CardCooldownTimers;
	/// <summary>
	/// Restarted after every successful single-card spawn, including each combo piece. New options
	/// are only selected while it is at or below zero, which spaces out deployments.
	/// </summary>
	float m_GlobalCooldownTimer;
	List<MultiplayerMissionData.VantageData> m_VantageData;
	public Text DebugTextPrefab;
	Text m_DebugText;
	Text m_TargetText;

	public MPPlayerAIController PlayerAIController
	{
		// Looks up the component on every access.
		get { return GetComponent<MPPlayerAIController>(); }
	}

	/// <summary>
	/// Current deployment option.  If set, we will reattempt to deploy the card.
	/// </summary>
	class DeploymentOption
	{
		public bool IsCombo { get { return Card == null && Combo != null; } }
		public ComboDeploymentStats Combo { get; private set; }
		public DeploymentCard Card { get; private set; }
		public int Lane = 0;
		public float Value = 0.0f;
		/// <summary>
		/// Index of the next combo piece to deploy. It persists between Deploy calls so a combo can
		/// finish over several ticks, and EvaluateCombo resets it to zero.
		/// </summary>
		int m_ComboIndex = 0;
		MPTrainingController m_Controller;

		public DeploymentOption(MPTrainingController controller, ComboDeploymentStats combo, int lane)
		{
			m_Controller = controller;
			Combo = combo;
			Card = null;
			Lane = lane;
		}

		public DeploymentOption(MPTrainingController controller, DeploymentCard card, int lane)
		{
			m_Controller = controller;
			Card = card;
			Combo = null;
			Lane = lane;
		}

		/// <summary>
		/// Read live from the owner's Mana, so each check sees spending made by earlier
		/// deployments.
		/// </summary>
		float m_CurrentEnergy { get { return m_Controller.GetComponent<MPPlayerAIController>().Mana; } }
		MPTrainingAI m_TrainingAI { get { return m_Controller.TrainingAI; } }
		float m_ThriftFactor { get { return m_TrainingAI.ThirftFactor; } }
		int m_Team { get { return MultiplayerManager.Instance.Team; } }

		public bool CanAfford
		{
			// we can save towards combos.
			get
			{ 
				// Before a combo starts, the whole combo's total cost must fit, so the AI saves up
				// for it. Once pieces have gone out, only the next piece's cost is checked. For
				// example, with pieces costing 3 and 4 and Mana 5, the combo cannot start, but
				// after the first piece it needs Mana above 4.
				if (IsCombo)
				{
					if (m_ComboIndex == 0)
					{
						return (Combo.TotalEnergyCost() <= m_CurrentEnergy);
					}
					else
					{
						return ((DeploymentCardServerData)Combo.ComboPieces[m_ComboIndex].ServerData).DeploymentCost < m_CurrentEnergy;
					}
				}
				else
				{
					return ((DeploymentCardServerData)Card.ServerData).DeploymentCost <= m_CurrentEnergy;
				}
			}
		}

		public bool Deploy()
		{
			return IsCombo ? DeployCombo() : DeployCard(Card);
		}

		/// <summary>
		/// Deploys at most one piece per call and returns true only once the last piece has
		/// spawned. A false result keeps the option current in Tick, so it is retried on later
		/// ticks. A failed piece leaves the index unchanged.
		/// </summary>
		bool DeployCombo()
		{
			// get next card in combo
			DeploymentCard deployedCard = Combo.ComboPieces[m_ComboIndex];
			if (DeployCard(deployedCard))
			{
				++m_ComboIndex;
				if (m_ComboIndex == Combo.ComboPieces.Count)
				{
					// we're done.
					return true;
				}
			}

			return false;
		}

		bool DeployCard(DeploymentCard card)
		{
			// Repeats the cooldown and energy checks here, because CanAfford ignores cooldowns
			// and, mid-combo, only covers the next piece.
			if (m_Controller.m_CardCooldownTimers[card] > 0.0f
				|| m_CurrentEnergy < ((DeploymentCardServerData)card.ServerData).DeploymentCost)
			{
				return false;
			}

			if (!m_TrainingAI.CanDeployUnits)
				return false;

			// The spawn call identifies the card by its position in the AI deck rather than by the
			// card object.
			int buttonIndex = m_Controller.TrainingAI.AIDeck.GetIndexOfCard(card);

			// Spawns for team 1 - Team, the same side Tick respawns. Mana and cooldowns change
			// only after the spawn succeeds.
			if (MultiplayerMission.SingletonInstance.TrySpawnReinforcements(1 - MultiplayerManager.Instance.Team, buttonIndex, Lane))
			{
				m_Controller.GetComponent<MPPlayerAIController>().Mana -= ((DeploymentCardServerData)card.ServerData).DeploymentCost;
				m_Controller.m_CardCooldownTimers[card] = ((DeploymentCardServerData)card.ServerData).Cooldown;
				m_Controller.m_GlobalCooldownTimer = MultiplayerManager.Instance.GlobalCooldown;
				return true;
			}
			return false;
		}

		public int Compare(DeploymentOption otherOption)
		{
			return this.Value.CompareTo(otherOption.Value);
		}

		public void Evaluate(List<InteractiveObject> unitsInLane)
		{
			Value = IsCombo ? EvaluateCombo(unitsInLane) : EvaluateCard(unitsInLane);
		}

		float EvaluateCard(List<InteractiveObject> unitsInLane)
		{
			return Card.ShouldAIUseCard(unitsInLane, m_CurrentEnergy, m_ThriftFactor, m_Team);
		}

		/// <summary>
		/// Restarts combo progress; evaluation runs only while no option is current, so a combo
		/// already in progress is not reset.
		/// </summary>
		float EvaluateCombo(List<InteractiveObject> unitsInLane)
		{
			m_ComboIndex = 0;
			return Combo.ShouldUseCombo(unitsInLane, m_CurrentEnergy, m_Team, m_TrainingAI);
		}
	}

	/// <summary>
	/// Holds one option per deck card or complete combo for each lane allowed by
	/// OnboardingLaneOverride.
	/// </summary>
	List<DeploymentOption> m_DeploymentOptions;
	DeploymentOption m_CurrentDeploymentOption = null;

	// Use this for initialization
	public override void Init()
	{
		// Resets vantage tracking, picks a random deployment button index, and loads vantage data.
		// It also creates optional debug labels under the first Canvas found: the action name at
		// bottom-left and the target name at top-left. Both stay hidden until Tick updates them.
		LastVantagePlayerShot = -1;
		ChangeVantageIndex = 0;
		m_CurrentLane = 1;

		TargetButton = UnityEngine.Random.Range(0, TugOWar.Instance.DeploymentButtons.Count);
		DeathTimer = 0.0f;

		InitVantagePoints();

		// add debug text overlay.
		if(DebugTextPrefab != null)
		{
			m_DebugText = GameObject.Instantiate<Text>(DebugTextPrefab);
			m_DebugText.transform.SetParent(FindObjectOfType<Canvas>().transform);
			m_DebugText.rectTransform.localScale = Vector3.one;
			m_DebugText.rectTransform.anchorMax = Vector2.zero;
			m_DebugText.rectTransform.anchorMin = Vector2.zero;			
			m_DebugText.rectTransform.pivot = Vector2.zero;
			m_DebugText.rectTransform.position = Vector3.zero;
			m_DebugText.enabled = false;
			m_DebugText.name = "ActionDebugText";

			m_TargetText = GameObject.Instantiate<Text>(DebugTextPrefab);
			m_TargetText.transform.SetParent(m_DebugText.transform.parent);
			m_TargetText.rectTransform.localScale = Vector3.one;
			m_TargetText.rectTransform.anchorMax = new Vector2(0.0f, 1.0f);
			m_TargetText.rectTransform.anchorMin = new Vector2(0.0f, 1.0f);
			m_TargetText.rectTransform.pivot = new Vector2(0.0f, 1.0f);
			m_TargetText.rectTransform.position = Vector3.zero;
			m_TargetText.enabled = false;
			m_TargetText.name = "TargetDebugText";
		}
	}

	/// <summary>
	/// Picks BlueVantageData when MultiplayerManager's Team is nonzero and RedVantageData when it
	/// is zero.
	/// </summary>
	void InitVantagePoints()
	{
		// for AI, this is the enemy vantage points.
		m_VantageData = (MultiplayerManager.Instance.Team != 0)
			? MultiplayerMissionData.Instance.BlueVantageData
			: MultiplayerMissionData.Instance.RedVantageData;
	}

	public void SetCardCooldown(DeploymentCard card)
	{
		// don't play with AI.
	}
	
	/// <summary>
	/// Gives every profile action a reference to this controller, then builds the cooldown table
	/// and the deployment options. An override of Lane2 suppresses lane 1 options, Lane1 suppresses
	/// lane 2 options, and any other value adds both lanes. A card listed twice gets a single timer
	/// but an option per occurrence.
	/// </summary>
	public void Assign()
	{	
		if (TrainingAI.Profile != null)
		{
			// initialize all actions based on the defined position.
			TrainingAI.Profile.outOfCoverActions.ForEach(x => x.action.Init(this));
			TrainingAI.Profile.inCoverActions.ForEach(x => x.action.Init(this));
			TrainingAI.Profile.interuptingActions.ForEach(x => x.action.Init(this));
		}

		// init all card cooldown timers to zero
		m_CardCooldownTimers = new Dictionary<DeploymentCard, float>();
		m_DeploymentOptions = new List<DeploymentOption>();
		foreach (DeploymentCard card in TrainingAI.AIDeck.GetDeployableItemList())
		{
			if (!m_CardCooldownTimers.ContainsKey(card))
			{
				m_CardCooldownTimers[card] = 0.0f;
			}

			if (TrainingAI.OnboardingLaneOverride != MPTrainingAI.EOnboardingLaneOverride.Lane2)
			{
				m_DeploymentOptions.Add(new DeploymentOption(this, card, 1));
			}

			if (TrainingAI.OnboardingLaneOverride != MPTrainingAI.EOnboardingLaneOverride.Lane1)
			{
				m_DeploymentOptions.Add(new DeploymentOption(this, card, 2));
			}
		}

		if (TrainingAI.ComboList != null)
		{
			// add combos as an option.
			foreach (var combo in TrainingAI.ComboList.Combos)
			{
				// if we don't have all the combo elements in our deck, ignore this combo.
				if (combo.ComboPieces.Exists(x => !TrainingAI.AIDeck.Contains(x)))
				{
					continue;
				}

				if (TrainingAI.OnboardingLaneOverride != MPTrainingAI.EOnboardingLaneOverride.Lane2)
				{
					m_DeploymentOptions.Add(new DeploymentOption(this, combo, 1));
				}

				if (TrainingAI.OnboardingLaneOverride != MPTrainingAI.EOnboardingLaneOverride.Lane1)
				{
					m_DeploymentOptions.Add(new DeploymentOption(this, combo, 2));
				}
			}
		}
		  
		// ugh...always need exceptions.
		string sniperName = (MultiplayerManager.Instance.Team != 0)
			? "RedSniper"
			: "BlueSniper";

		// The sniper is looked up by name in SpawnedInstances, so that instance must already be
		// registered when Assign runs.
		PlayerSniper = ScriptManager.Instance.SpawnedInstances[sniperName];

		CurrentAmmo = TrainingAI.Ammo;
	}

	/// <summary>
	/// Rebuilds Enemies from scratch each call, keeping only units of MultiplayerManager's Team
	/// that pass HasLOS.
	/// </summary>
	public void CheckEnemies()
	{
		Enemies.Clear();

		var spawnedUnits = MultiplayerMission.SingletonInstance.GetSpawnedUnits(MultiplayerManager.Instance.Team, false);

		for (int i = 0; i < spawnedUnits.Count; ++i)
		{
			if (HasLOS(spawnedUnits[i]))
			{
				Enemies.Add(spawnedUnits[i]);
			}
		}
	}

	/// <summary>
	/// Casts from the owner's position at foot height, raised by 2 while the owner is hidden. Null
	/// or dead targets and a hidden player sniper are never visible. Any cover result other than
	/// Full counts as line of sight, so a target in partial cover is still an enemy. The drawn line
	/// is green for open, yellow for partial and red for full cover.
	/// </summary>
	public bool HasLOS(InteractiveObject target)
	{
		float yOffset = PlayerAIController.IsHidden() ? 2.0f : 0.0f;

		if (target == null || target.CurrentHitPoints <= 0.0f)
		{
			return false;
		}
		
		Vector3 sniperPos = Owner.transform.position;
		sniperPos.y += Owner.TargetController.RayCollisionPoint((int) TargetController.UnifiedRayCollisionPointEnum.LEFTFOOT).y + yOffset;
		
		// have to hack this in.
		if (target == PlayerSniper && target.GetComponent<MPPlayerAIController>().IsHidden())
		{		
			Debug.DrawLine(sniperPos, target.transform.position, Color.blue);
			return false;
		}

		TargetController tc = target.TargetController;
		Cover2.Value value = Cover2.Calculate(sniperPos, tc, tc.RayCollisionPoint((int) TargetController.UnifiedRayCollisionPointEnum.LEFTFOOT).y,
			tc.RayCollisionPoint((int) TargetController.UnifiedRayCollisionPointEnum.TOP), tc.RayCollisionPoint((int) TargetController.UnifiedRayCollisionPointEnum.CHEST), false);

		// color-code debug output of LOS from vantage(?) to player
		if (value == Cover2.Value.Open)
		{
			Debug.DrawLine(sniperPos, target.TargetController.RayCollisionPoint((int) TargetController.UnifiedRayCollisionPointEnum.LEFTFOOT), Color.green);
		}
		else
		{
			Debug.DrawLine(sniperPos, target.TargetController.RayCollisionPoint((int) TargetController.UnifiedRayCollisionPointEnum.LEFTFOOT), value == Cover2.Value.Full ? Color.red : Color.yellow);
		}

		return value != Cover2.Value.Full;
	}

	// Update is called once per frame
	public override void Tick()
	{
		// Nothing runs, not even cooldowns, until TrainingAI is set and the match clock is above
		// zero.
		if (TrainingAI == null || UIManager.Instance.Clock <= 0.0f || MultiplayerManager.Instance == null)
		{
			return;
		}

		if(!MultiplayerMission.SingletonInstance.TrainingAIPaused)
		{
			CheckEnemies();
			HasLOS(PlayerSniper);

			// show text overlays of stuff.
			if(m_DebugText != null)
			{
				m_DebugText.enabled = true;
				m_DebugText.text = CurrentAction != null ? CurrentAction.name : "null";
			}
			if (m_TargetText != null)
			{
				m_TargetText.enabled = true;
				m_TargetText.text = Target != null ? Target.name : "None";
			}


			// check if we are dead.
			if (Owner.CurrentHitPoints <= 0.0f)
			{
				// Once accumulated death time reaches RespawnTimer (9 seconds by default), the AI
				// side respawns and its action, target and aim are cleared. The owner is then
				// hidden.
				float prevTimer = DeathTimer;

				DeathTimer += ScriptManager.Instance.DeltaTime;
				if (DeathTimer >= RespawnTimer && prevTimer < DeathTimer)
				{
					MultiplayerManager.Instance.Respawn(1 - MultiplayerManager.Instance.Team);
					CurrentAction = null;
					Target = null;
					Aiming = false;
					GetComponent<MPPlayerAIController>().Hide();
				}
			}
			else
			{
				DeathTimer = 0.0f;

				// clear out last target on death.
				if (Target != null && Target.CurrentHitPoints <= 0.0f)
				{
					Target = null;
					KilledLastTarget = true;
				}

				// if we have no action, pick one.
				if (CurrentAction == null)
				{
					if (TrainingAI.Profile != null)
					{
						// Actions are chosen from the in-cover list while hidden and from the
						// out-of-cover list otherwise.
						List<ActionElement> actionList = GetComponent<MPPlayerAIController>().IsHidden()
							? TrainingAI.Profile.inCoverActions 
							: TrainingAI.Profile.outOfCoverActions;

						CurrentAction = PickAction(actionList);

						if (CurrentAction != null)
						{
							KilledLastTarget = false;
							CurrentAction.StartAction();
						}
					}
				}
				else
				{	
					// check for interuption
					AI.Actions.AIAction nextAction = !CurrentAction.Interuptable
						? null
						: PickAction(TrainingAI.Profile.interuptingActions);

					// switch to the new action.
					if (nextAction != null)
					{
						// An interrupted action is dropped without being recorded in LastAction;
						// only actions that finish normally are recorded.
						KilledLastTarget = false;
						CurrentAction = nextAction;
						CurrentAction.StartAction();
					}
					// continue on to the current one
					else if (!CurrentAction.UpdateAction())
					{
						// UpdateAction returning false means the action has finished, so a new one
						// is picked on the next tick.
						LastAction = CurrentAction;
						CurrentAction = null;
					}
				}
			}
		}

		// update card cooldowns.
		foreach (DeploymentCard card in m_CardCooldownTimers.Keys.ToList())
		{
			// The keys are copied to a list first because this loop writes to the dictionary while
			// walking it.
			m_CardCooldownTimers[card] -= ScriptManager.Instance.DeltaTime;
		}

		m_GlobalCooldownTimer -= ScriptManager.Instance.DeltaTime;

		// if we're not respawning and...
		if (Owner.CurrentHitPoints > 0.0f 
			&& !(Owner.AIController as MPPlayerAIController).IsRespawning()
			&& m_CurrentDeploymentOption == null
			&& m_GlobalCooldownTimer <= 0.0f)  // global timer ensures that AI will not deploy as often.
		{
			// select a new action.
			m_CurrentDeploymentOption = SelectDeploymentOption();
		}

		// see if we should deploy card.
		if (!MultiplayerMission.SingletonInstance.TrainingSpawningPaused && m_CurrentDeploymentOption != null && m_CurrentDeploymentOption.CanAfford)
		{
			// attempt to deploy the deployment card, or combo.
			bool deployed = m_CurrentDeploymentOption.Deploy();

			// An option that cannot yet be afforded, or that only partly deployed, stays current.
			// It blocks a new selection until it completes, which lets the AI save energy for it.
			if (deployed)
			{
				m_CurrentDeploymentOption = null;
			}
		}
	}

	/// <summary>
	/// Sorts living units with an MPBaseAIController into per-lane lists, counting lane 0 units in
	/// both, and scores each option against its lane. It drops options whose card, or any combo
	/// piece, has more cooldown left than MaxCooldownPatience. The survivors are then ordered by
	/// value, best first, for a weighted random pick.
	/// </summary>
	DeploymentOption SelectDeploymentOption()
	{
		if (m_DeploymentOptions.Count == 0)		//No Deployment Window, so early out
		{
			return null;
		}

		List<InteractiveObject> unitsInLane_1 = new List<InteractiveObject>(ScriptManager.Instance.SpawnedInstances.Count);
		List<InteractiveObject> unitsInLane_2 = new List<InteractiveObject>(ScriptManager.Instance.SpawnedInstances.Count);

		foreach (var spawnedInstance in ScriptManager.Instance.SpawnedInstances.Values)
		{
			MPBaseAIController ctrlr = spawnedInstance.GetComponent<MPBaseAIController>();

			if (spawnedInstance.CurrentHitPoints > 0.0f && ctrlr != null)
			{
				if (ctrlr.Lane == 0)
				{
					unitsInLane_1.Add(spawnedInstance);
					unitsInLane_2.Add(spawnedInstance);
				}
				else if(ctrlr.Lane == 1)
				{
					unitsInLane_1.Add(spawnedInstance);
				}
				else if(ctrlr.Lane == 2)
				{
					unitsInLane_2.Add(spawnedInstance);
				}
			}
		}

		// to allow the AI to change lanes, lane must now be evaluated
		m_DeploymentOptions.ForEach(x => x.Evaluate(x.Lane == 1 ? unitsInLane_1 : unitsInLane_2));

		// get the better cards
		var betterCards = m_DeploymentOptions.OrderBy(x => x.Value).ToList();

		// remove combos w/ pieces on cooldown
		// remove combos on cooldown
		betterCards.RemoveAll(x => x.IsCombo && x.Combo.ComboPieces.Exists(y => (m_CardCooldownTimers[y] > TrainingAI.MaxCooldownPatience)));

		// remove cards on cooldown
		betterCards.RemoveAll(x => !x.IsCombo && (m_CardCooldownTimers[x.Card] > TrainingAI.MaxCooldownPatience));

		if (betterCards.Count == 0)
		{
			return null;
		}

		// now, pick one based on likelihood.
		betterCards.Reverse();

		// only consider real value options -- within certain % of best option.
		float bestCardValue = betterCards[0].Value;
		if (bestCardValue > 0.0f)
		{
			// Keeps options within a ratio of the best; for example, with a best value of 10 and a
			// threshold of 0.5, anything below 5 is dropped. The filter is skipped when the best
			// value is not positive.
			betterCards.RemoveAll(x => x.Value/bestCardValue < TrainingAI.CardValueThreshold);
		}

		// get total 
		float totalValue = 0.0f;
		betterCards.ForEach(x => totalValue += x.Value);

		// Roulette pick by value: with values 6, 3 and 1 (total 10) and a roll of 7.5, the running
		// sum is 6 after the first option, still within the roll, and 9 after the second, which
		// exceeds it, so index 1 is returned. The running-sum-reaching-total check stops at the
		// last option when the roll equals the total, and also when every value is zero.
		float randomPick = UnityEngine.Random.Range(0.0f, totalValue);

		// random well
		float wellValue = 0.0f;
		int which = 0;
		while (wellValue <= randomPick)
		{
			wellValue += betterCards[which].Value;
			if (wellValue > randomPick || wellValue >= totalValue)
			{
				break;
			}
			++which;
		}

		return betterCards[which];
	}

	/// <summary>
	/// Tests each vantage waypoint, raised by 2, against the target. It returns a random Open
	/// vantage if any exist, otherwise a random Concealed one, and index 0 when neither exists.
	/// </summary>
	public int GetVantagePoint(InteractiveObject target)
	{
		List<int> indicesClear = new List<int>(); // indices of waypoints that have no cover
		List<int> indicesConcealed = new List<int>(); // indices of waypoints that are concealed

		for (int i = 0; i < m_VantageData.Count; ++i)
		{
			MultiplayerMissionData.VantageData vantage = m_VantageData[i];
			Vector3 pos = WaypointManager.Instance.GetWaypointPosition(vantage.waypoint);

			pos.y += 2.0f; // adjustment for ray sake

			Cover2.Value value = Cover2.Calculate(pos, target.transform.position, target.TargetController.RayCollisionPoint((int) TargetController.UnifiedRayCollisionPointEnum.LEFTFOOT).y,
				target.TargetController.RayCollisionPoint((int) TargetController.UnifiedRayCollisionPointEnum.TOP), target.TargetController.RayCollisionPoint((int) TargetController.UnifiedRayCollisionPointEnum.CHEST), false);

			Debug.DrawLine(pos, target.transform.position, value == Cover2.Value.Concealed || value == Cover2.Value.Open ? Color.green : Color.red);

			if (value == Cover2.Value.Open)
			{
				indicesClear.Add(i);
			}
			else if (value == Cover2.Value.Concealed)
			{
				indicesConcealed.Add(i);
			}
		}
		
		// We prioritize tactically superior cover positions.
		if (indicesClear.Count > 0)
		{
			int which = UnityEngine.Random.Range(0, indicesClear.Count);
			return indicesClear[which];
		}
		if (indicesConcealed.Count > 0)
		{
			int which = UnityEngine.Random.Range(0, indicesConcealed.Count);
			return indicesConcealed[which];
		}
		
		return 0;
	}
	
	/// <summary>
	/// Makes one random roll shared by the whole list and returns the first possible action, in
	/// list order, whose probability is at least that roll. For example, with probabilities 0.3 and
	/// 0.8 and a roll of 0.5, the second action wins if it is possible. The result is null when
	/// nothing qualifies.
	/// </summary>
	private AI.Actions.AIAction PickAction(List<ActionElement> actions)
	{
		float randomFactor = UnityEngine.Random.Range(0.0f, 1.0f);

		foreach (AI.Actions.ActionElement actionElem in actions)
		{
			if (actionElem.action.IsPossible() && actionElem.probability >= randomFactor)
			{
				return actionElem.action;
			}
		}

		return null;
	}
}

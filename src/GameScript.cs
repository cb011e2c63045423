/*
 * Provides the commands that mission scripts call. Models are spawned from a pool under a name in
 * ScriptManager.SpawnedInstances, and later commands move, target, mark, damage or query them by
 * that name; other commands drive cameras, onboarding, objectives, consumables, script variables
 * and mission results. In several commands the name "Squad", when registered, fans out to every
 * non-null member of Squad.Instance.Squaddies. Wait, WaitOnEnterWP, WaitOnMove, PlayIntros and
 * ShowOnboarding work by repeated calls: the first call starts a coroutine on ScriptManager, later
 * calls report status until the coroutine flips a flag, and then the state resets. The
 * dictionaries and camera list are created only by Init, so it must run before those commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using AssetBundles;

public partial class GameScript : ScriptableObject
{
	/// <summary>
	/// Per-slot flag, indexed by waitIndex, marking that a wait coroutine was started and its
	/// result not yet consumed. OnEnable creates ten slots, so valid indexes are 0 to 9.
	/// </summary>
	List<bool> m_Blocked;
	/// <summary>
	/// Set to true by a wait coroutine when its condition is met. The polling method reads it,
	/// returns true once, then clears both flags for that slot.
	/// </summary>
	List<bool> m_Unblocked;

    /// <summary>
    /// Starts empty after Init; FindCameraClamping fills it from the scene on the first lookup that
    /// finds it empty.
    /// </summary>
    protected List<CameraClamping> CameraClampingList;

    /// <summary>
    /// Only the presence of a key matters; RunOnce stores true for every key it adds.
    /// </summary>
    Dictionary<string, bool> RunOnceDict;
    Dictionary<string, bool> BoolDict;
    /// <summary>
    /// Integer script variables; IsEqual with an int treats a missing key as 0.
    /// </summary>
    Dictionary<string, int> IntDict;

    /// <summary>
    /// Assigned by Build only when the text produced commands without a builder error.
    /// </summary>
    public string Script;
    public string ParentScript;

	/// <summary>
	/// Together with m_EnvironmentIntroAnimPlaying, drives the PlayIntros polling cycle; the
	/// coroutine clears the playing flag and PlayIntros clears this one.
	/// </summary>
	bool m_StartedEnvironmentIntroAnim;
	bool m_EnvironmentIntroAnimPlaying;

	/// <summary>
	/// Cleared by _ShowOnboarding when the message is done; ShowOnboarding uses it together with
	/// m_OnboardingStarted the same way PlayIntros uses the intro flags.
	/// </summary>
	bool m_ShowOnboarding;
	bool m_OnboardingStarted;

	[HideInInspector]
	public string OwnerName;

	public bool Exists(string name)
	{
		return ScriptManager.Instance.SpawnedInstances.ContainsKey(name);
	}

	/// <summary>
	/// Instance returns null for unregistered names, so name must be spawned and carry a
	/// DeathTrigger. Each call sets the target and appends one more trigger.
	/// </summary>
	public void LinkObjects(string name, string target, string trigger)
	{
		Instance(name).GetComponent<DeathTrigger>().TargetName = target;
		Instance(name).GetComponent<DeathTrigger>().Triggers.Add(trigger);
	}

	public void HideMark(string name)
	{
		// The object's UIIndex selects its entry in the character UI pool.
		UIManager.Instance.CharacterUIPool[Instance(name).UIIndex].gameObject.SetActive(false);
	}

	public void EnableMarking(string name, bool markingState = true)
	{
		Instance(name).MarkingController.MarkingDisabled = !markingState;
	}

	/// <summary>
	/// Finds the object by scene name rather than through the registry; if nothing has that name,
	/// nothing is spawned. The new prop keeps the old position and yaw, with pitch 0.
	/// </summary>
	public void SpawnAndReplace(string name, string model)
	{
		GameObject gb = GameObject.Find(name);

		if (gb != null)
		{
			Vector3 oldPosition = gb.transform.position;
			Vector3 oldAngle = gb.transform.eulerAngles;

			UnityEngine.Object.Destroy(gb);

			SpawnProp(name, model, oldPosition, oldAngle.y, 0);
		}
	}

	/// <summary>
	/// A ScriptableObject cannot start coroutines itself, so the routine runs on the ScriptManager
	/// behaviour.
	/// </summary>
	public static void LaunchSubscript(IEnumerator routine)
	{
		ScriptManager.Instance.StartCoroutine(routine);
	}

	public void ActivateJunctionBox(string name, string model, string door)
	{
		// The replacement must be registered under name before LinkObjects looks it up, so the
		// order of these two calls matters.
		SpawnAndReplace(name, model);
        LinkObjects(name, door, "OnOpen");
	}

	/// <summary>
	/// The spawn waypoint doubles as the first waypoint, so RequireFirstWaypoint is false and
	/// ReachedFirstWaypoint becomes true at the end of the core Spawn.
	/// </summary>
	public void Spawn(string name, string model, AIArchetype archetype, string spawnWaypoint, float spawnAngle = 0.0f, bool crouchAtDestination = false)
	{
		Spawn(name, model, archetype, spawnWaypoint, spawnAngle, spawnWaypoint, spawnAngle, "Walk", AIController.PathingType.Once, false, crouchAtDestination);
	}

	public void Spawn(string name, string model, AIArchetype archetype, string spawnWaypoint, float spawnAngle, string firstWaypoint, float firstWaypointAngle, string movementType = "Walk", AIController.PathingType pathing = AIController.PathingType.Once, bool requireFirstWaypoint=true, bool crouchAtDestination = false)
	{
		// Spaces are removed before splitting, so "WP_A, WP_B" becomes the path ["WP_A", "WP_B"].
		string firstWaypointSanitized = firstWaypoint.Replace(" ", string.Empty);
		Spawn(
			name,
			model,
			archetype,
			spawnWaypoint,
			spawnAngle,
			firstWaypointSanitized.Split(','),
			firstWaypointAngle,
			movementType,
			pathing,
			requireFirstWaypoint,
			crouchAtDestination
		);
	}

	/// <summary>
	/// Reusing a name first returns the previous instance to the pool, so the Add to the registry
	/// below never meets a duplicate key. It returns without registering anything if the pool
	/// yields no object or the object has no InteractiveObject.
	/// </summary>
	void Spawn(string name, string model, AIArchetype archetype, string spawnWaypoint, float spawnAngle, string[] firstWaypointPath, float firstWaypointAngle, string movementType = "Walk", AIController.PathingType pathing = AIController.PathingType.Once, bool requireFirstWaypoint=true, bool crouchAtDestination = false)
	{
		// Only do this once
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
		{
			Unspawn(name);
		}

		GameObject gb = SpawnerManager.Instance.GetInstance(model);
		if (gb == null)
		{
			return;
		}

		InteractiveObject obj = gb.GetComponent<InteractiveObject>();

		if (obj==null)
		{
			return;
		}

		// Store the Model Key so it can be found in the Object Pool
		obj.ModelKey = model;

		// Only the yaw is replaced; pitch and roll keep whatever rotation the pooled object
		// already has.
		gb.transform.position = WaypointManager.Instance.GetWaypointPosition(spawnWaypoint);
		Vector3 angles = gb.transform.rotation.eulerAngles;
		angles.y = spawnAngle;

		gb.transform.rotation = Quaternion.Euler(angles.x, angles.y, angles.z);
		gb.name = name;
		gb.SetActive(true);

		ScriptManager.Instance.SpawnedInstances.Add(name, obj);

		obj.Name = name;
		obj.Archetype = archetype;

		// Set HP for enemies based on Mission Tier
		if (obj.Hostile)
		{
			// SetHitPoints applies the HPMultiplier to the loaded hit points, also on a pooled
			// object's reuse (e.g. 100 with multiplier 1.5 gives 150).
			SetHitPoints(obj.Name, obj.BaseHitPoints);
		}

		obj.OnSpawn(spawnAngle, spawnWaypoint);
		if (obj.GetComponent<PathController>() != null)
		{
			obj.PathController.TargetAngle = spawnAngle;
			obj.PathController.SetMovementData(movementType, true);
			obj.PathController.CrouchAtDestination = crouchAtDestination;
		}

		if (obj.GetComponent<AIController>() != null)
		{
			// The mandatory path fields are assigned before ForcedMoveState is created, and
			// Pathing is set after it.
			obj.AIController.MovementType = movementType;
			obj.AIController.MandatoryWaypoint = firstWaypointPath;
			obj.AIController.MandatoryWaypointAngle = firstWaypointAngle;
			obj.AIController.RequireFirstWaypoint = requireFirstWaypoint;
			obj.AIController.SetState(new ForcedMoveState(obj.AIController));
			obj.AIController.Pathing = pathing;
			// The |= never resets a true value; spawning at "A" with path ["A","B"] sets it true
			// because the first path entry equals the spawn waypoint.
			obj.AIController.ReachedFirstWaypoint |= (spawnWaypoint == firstWaypointPath[0]);
		}

		if (obj.GetComponent<CombatController>() != null)
		{
			// Applied to the loaded damage, so a pooled object's reuse does not compound it.
			obj.CombatController.Damage = obj.CombatController.BaseDamage * MissionManager.Instance.CurrentMission.ServerData.DamageMultiplier;
		}
	}

	/// <summary>
	/// This value scales the countdowns in _Wait and _MarkEnemy; at 0.5 a 2 second wait takes 4
	/// seconds of frame time.
	/// </summary>
	public void SetGameSpeed(float gameSpeed)
	{
		ScriptManager.Instance.GameSpeed = gameSpeed;
	}

	public void SetHostile(string name, bool hostile)
	{
		Instance(name).Hostile = hostile;
	}

	public void AttachCamera(string name)
	{
		Instance(name).GetComponent<PlayerSquaddie>().AttachCamera(true);
	}

	public void SetBulletTrailController(string name)
	{ 
		Sniper.Instance.GetComponent<BulletTrailController>().FirstPersonModel = name;
	}

	/// <summary>
	/// Null or empty names are ignored. Otherwise the object takes a hit equal to its current hit
	/// points, bringing it to zero.
	/// </summary>
	public void Kill(string name)
	{
		if (!string.IsNullOrEmpty(name))
		{
			Instance(name).Hit(Instance(name).CurrentHitPoints, null, new Ray(), string.Empty, false, false, true);
		}
	}

	public void SetAlertWaypoint(string name, string waypoint, float angle, string movementType = "Hurry", bool crouchAtDestination = false)
	{
		Instance(name).AIController.AlertWaypoint = waypoint;
		Instance(name).AIController.AlertWaypointAngle = angle;
		Instance(name).AIController.CrouchAtAlertWaypoint = crouchAtDestination;
		Instance(name).AIController.AlertWaypointMovementType = movementType;
	}

	/// <summary>
	/// An empty movement type is passed straight through to CombatController.
	/// </summary>
	public void SetOffenseWaypoint(string name, string waypoint, float angle, string movementType = "", bool crouchAtDestination = false)
	{
		Instance(name).CombatController.AssignOffenseWaypoint(waypoint, angle, movementType, crouchAtDestination);
	}

	public void SetDefenseWaypoint(string name, string waypoint, float angle, float lifePct, float lifePctUnderCover, bool crouchAtDestination = false)
	{
		Instance(name).CombatController.AssignDefenseWaypoint(waypoint, angle, lifePct, lifePctUnderCover, crouchAtDestination);
	}

	/// <summary>
	/// Unlike Spawn, the position is a world position and angle2 sets the pitch. The object is
	/// activated only after it is registered and its PathController angle is set, and OnSpawn gets
	/// no waypoint.
	/// </summary>
	public void SpawnProp(string name, string model, Vector3 position, float angle, float angle2)
	{
		// Only do this once
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
		{
			Unspawn(name);
		}			

		GameObject gb = SpawnerManager.Instance.GetInstance(model);
		if (gb == null)
		{
			return;
		}

		InteractiveObject obj = gb.GetComponent<InteractiveObject>();
		if (obj==null)
		{
			return;
		}

		// Store the Model Key so it can be found in the Object Pool
		obj.ModelKey = model;

		gb.transform.position = position;
		Vector3 angles = gb.transform.rotation.eulerAngles;
		angles.y = angle;
		angles.x = angle2;

		gb.transform.rotation = Quaternion.Euler(angles.x, angles.y, angles.z);
		gb.name = name;

		ScriptManager.Instance.SpawnedInstances.Add(name, obj);

		obj.Name = name;

		if (obj.GetComponent<PathController>() != null)
		{
			obj.PathController.TargetAngle = angle;
		}
		gb.SetActive(true);
		obj.OnSpawn(angle, string.Empty);
	}

	/// <summary>
	/// Unknown names are ignored. The Shooting and DeathAnim animator values are reset and
	/// OnUnSpawn runs before the object goes back to the pool and its name leaves the registry.
	/// </summary>
	public static void Unspawn(string name)
	{				
        if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
        {
            InteractiveObject instance = ScriptManager.Instance.SpawnedInstances[name];

			instance.SetAnimatorValue("Shooting", false);
			instance.SetAnimatorValue("DeathAnim", 0);
			instance.OnUnSpawn();			

			SpawnerManager.Instance.ReturnInstance(instance.gameObject);
            ScriptManager.Instance.SpawnedInstances.Remove(name);
        }
	}

	/// <summary>
	/// The registry indexer is used directly, so name must be registered. Characters already at
	/// zero hit points are left alone.
	/// </summary>
	public void SetOffCover(string name)
	{
		InteractiveObject i = ScriptManager.Instance.SpawnedInstances[name];
		if (IsDisabled(i))
			return;

		(i as Character).SetOffCover();
	}

	public void MoveToCover(string name, CoverSide side = CoverSide.Middle, bool moveToCover = false, float coverAngle = 0)
	{
		InteractiveObject i = ScriptManager.Instance.SpawnedInstances[name];
		if (IsDisabled(i))
			return;

		(i as Character).SetCover(side, moveToCover, coverAngle);
	}

	/// <summary>
	/// The "Squad" branch runs only if "Squad" is itself registered, and then sends every squaddie
	/// to the same point: the waypoint position plus offset.
	/// </summary>
	public void Teleport(string name, string waypoint, Vector3 offset)
	{
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
		{
			Vector3 wPos = WaypointManager.Instance.GetWaypointPosition(waypoint) + offset;
			if (name == "Squad")
			{
				foreach (Squaddie squaddie in Squad.Instance.Squaddies)
				{
					if (squaddie != null)
					{
						PathController pc = squaddie.PathController;
						if (pc != null)
						{
							pc.Teleport(waypoint, wPos);
						}
					}
				}
			}
			else
			{
				InteractiveObject i = ScriptManager.Instance.SpawnedInstances[name];
				if (IsDisabled(i))
					return;

				PathController pc = i.PathController;
				if (pc != null)
				{
					pc.Teleport(waypoint, wPos);
				}
			}
		}
	}

	/// <summary>
	/// Only the single-object branch handles null arguments: a null movement type or waypoint
	/// clears movement data and the target waypoint instead of setting them.
	/// </summary>
	public void MoveCharacter(string name, string waypoint, string movementType)
	{
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
		{
			if (name == "Squad")
			{
				foreach (Squaddie squaddie in Squad.Instance.Squaddies)
				{
					if (squaddie != null)
					{
						PathController pc = squaddie.PathController;
						if (pc != null)
						{
							pc.SetMovementData(movementType, true);
							pc.SetTargetWaypoint(waypoint);
						}
					}
				}
			}
			else
			{
				InteractiveObject i = ScriptManager.Instance.SpawnedInstances[name];
				if (IsDisabled(i))
					return;

				PathController pc = i.PathController;
				if (pc != null)
				{
					if (movementType == null || waypoint == null)
					{
						pc.SetMovementData(null, true);
						pc.ClearTargetWaypoint();
					}
					else
					{
						pc.SetMovementData(movementType, true);
						pc.SetTargetWaypoint(waypoint);
					}
				}
			}
		}
	}

	/// <summary>
	/// stationary and movementAnim pass straight through to PathController.RotateTowards for each
	/// affected object.
	/// </summary>
	public void RotateCharacterTowards(string name, string waypoint, bool stationary, string movementAnim = "TurnAround")
	{
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
		{
			if (name == "Squad")
			{
				foreach (Squaddie squaddie in Squad.Instance.Squaddies)
				{
					if (squaddie != null)
					{
						PathController pc = squaddie.PathController;
						if (pc != null)
						{
							pc.RotateTowards(waypoint, movementAnim, stationary);
						}
					}
				}
			}
			else
			{
				InteractiveObject i = ScriptManager.Instance.SpawnedInstances[name];
				if (IsDisabled(i))
					return;

				PathController pc = i.PathController;
				if (pc != null)
				{
					pc.RotateTowards(waypoint, movementAnim, stationary);
				}
			}
		}
	}

	public static string[] ForEachEnemy(string str)
	{
		// For example " E1, E2,E3" gives ["E1","E2","E3"].
		return str.Replace(" ", string.Empty).Split(',');
	}

	// We don't care about the angle or position of the enemy, only the queue
	public void QueuePlayerTarget(string name, string waypoint, float delay, float rotationSpeed)
	{ 
		// The main camera's position stands in as the look position for the queued target.
		Instance(name).GetComponent<FaceTargetController>().EnqueueTarget(waypoint, delay ,Camera.main.transform.position, rotationSpeed);
	}
	
	// When the target waypoint isn't quite enough information such as situation where we want to focus on an exploding vehicle
	public void QueueNewTarget(string name, string waypoint, float delay, Vector3 position, float rotationSpeed)
	{ 
		Instance(name).GetComponent<FaceTargetController>().EnqueueTarget(waypoint, delay, position, rotationSpeed);
	}

	/// <summary>
	/// Looks at the spawned object named target; both target and name must be registered.
	/// </summary>
	public void QueueNewTarget(string name, string waypoint, float delay, string target, float rotationSpeed)
	{
		GameObject go = Instance(target).gameObject;
		Instance(name).GetComponent<FaceTargetController>().EnqueueTarget(waypoint, delay, go, rotationSpeed);
	}

	public bool IsClockRunning() {
		// Reports true only while the UI clock holds a value above zero.
		return UIManager.Instance.Clock > 0;
	}

	public void SetClock(float seconds, bool realTime = false)
	{
		UIManager.Instance.SetClock(seconds, realTime);
	}

	/// <summary>
	/// Sets the PathController offset on the named object, or on each squaddie for "Squad"; like
	/// Teleport it requires the name to be registered.
	/// </summary>
	public void SetOffset(string name, Vector3 offset)
	{
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
		{
			if (name == "Squad")
			{
				foreach (Squaddie squaddie in Squad.Instance.Squaddies)
				{
					if (squaddie != null)
					{
						PathController pc = squaddie.PathController;
						if (pc != null)
						{
							pc.Offset = offset;
						}
					}
				}
			}
			else
			{
				InteractiveObject i = ScriptManager.Instance.SpawnedInstances[name];
				if (IsDisabled(i))
					return;

				PathController pc = i.PathController;
				if (pc != null)
				{
					pc.Offset = offset;
				}
			}
		}
	}

	/// <summary>
	/// Called repeatedly: the first call starts _PlayIntros and sets both flags. Because
	/// StartCoroutine runs up to the first yield, a mission with no intro asset clears the playing
	/// flag at once, so even that first call returns false. Once playing is false, the call resets
	/// the started flag, re-enables the sniper's cover, zoom slider and controls, and returns
	/// false; a later call would start the intro again.
	/// </summary>
	public bool PlayIntros()
	{
		if (!m_StartedEnvironmentIntroAnim)
		{
			m_StartedEnvironmentIntroAnim = true;
			m_EnvironmentIntroAnimPlaying = true;
			ScriptManager.Instance.StartCoroutine(_PlayIntros());
		}
		
		if (!m_EnvironmentIntroAnimPlaying)
		{
			m_StartedEnvironmentIntroAnim = false;
		}

		if (!m_EnvironmentIntroAnimPlaying)
		{
			Sniper.Instance.GetComponent<CoverController>().enabled = true;
			Sniper.Instance.GetComponent<CoverController>().ResetOffset();
			Sniper.Instance.DisplayZoomSlider(true);
			Sniper.Instance.LockControls = false;
		}
		return m_EnvironmentIntroAnimPlaying;
	}

	/// <summary>
	/// Counts down game time, not real time: time 2 at GameSpeed 1 ends after about two seconds of
	/// frames. Yielding false resumes the loop on the next frame.
	/// </summary>
	private IEnumerator _Wait(float time, int waitIndex)
	{
		m_Unblocked[waitIndex] = false;
		float timeLeft = time;
		while (timeLeft > 0)
		{
			timeLeft -= Time.deltaTime * ScriptManager.Instance.GameSpeed;
			yield return false;
		}

		m_Unblocked[waitIndex] = true;
	}

	/// <summary>
	/// Stores what the intro changes on each spawned character, so its animator controller can be
	/// restored and the character unspawned afterwards.
	/// </summary>
	struct CharacterOriginalState
	{
		public string uniqueName;
		public Animator animator;
		public RuntimeAnimatorController controller;
	}

	/// <summary>
	/// Spawns each character listed in the mission's intro data and points its animator and the
	/// main camera's at intro clips. It then plays them until the camera reports IntroComplete,
	/// restores the controllers, unspawns the characters and the field of view, and hands the
	/// camera back to gameplay. Missions without intro data skip straight to the completion event.
	/// </summary>
	private IEnumerator _PlayIntros()
    {
		FlowManager.TriggerEvent(FlowEvent.OnMissionIntroStart);

		// all gameobjects to recover the original state
		List<CharacterOriginalState> characterOriginState = new List<CharacterOriginalState>();

		// Load asset data
		string myAsset = MissionManager.Instance.CurrentMission.introDataPath;
		if (!string.IsNullOrEmpty(myAsset))
		{
			// The asset loads asynchronously; the loop polls once per frame until the bundle
			// reports it loaded.
			AssetBundleDatabase.Instance.LoadAsset("pvp_introdata", myAsset, AssetBundles.AssetBundleDatabase.Type.ScriptableObject);
			while (!AssetBundleDatabase.Instance.IsLoaded("pvp_introdata", myAsset))
			{
				yield return 0;
			}

			IntroData introData = (IntroData)AssetBundleDatabase.Instance.Get("pvp_introdata", myAsset);
			if (introData != null)
			{
				// Setup camera
				float cachedFov = CameraManager.Instance.fieldOfView;
				// The previous field of view is restored after the intro finishes.
				CameraManager.Instance.fieldOfView = introData.cameraFOV;

				//  Spawn all the characters
				CharacterData[] charData = introData.characterData;
				int numCharacters = 0;
				if (charData != null)
				{
					numCharacters = charData.Length;
					for (int i = 0; i < numCharacters; ++i)
					{
						string modelName = charData[i].modelName;
						// The index keeps names unique when a model repeats: model "Guard" at
						// index 2 is spawned as "Guard2".
						string uniqueName = modelName + i;

						// Spawning waits until the pool reports this model ready, one frame per
						// check.
						while (!IsResourceReady(modelName))
						{
							yield return 0;
						}

						SpawnProp(uniqueName, modelName, Vector3.zero, 0, 0);

						Animator animator = Instance(uniqueName).GetComponentInChildren<Animator>();
						RuntimeAnimatorController runtimeAnimationController = animator.runtimeAnimatorController;
						// AlwaysAnimate keeps the intro playing even off screen; the restore loop
						// sets CullUpdateTransforms.
						animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

						// Keep a record of the original animator controller
						CharacterOriginalState characterStateData;
						characterStateData.uniqueName = uniqueName;
						characterStateData.animator = animator;
						characterStateData.controller = runtimeAnimationController;
						characterOriginState.Add(characterStateData);

						// A fresh override per character swaps only the "Intro_Play" clip of the
						// shared base controller for that character's own clip.
						AnimatorOverrideController characterOverrideController = new AnimatorOverrideController();
						characterOverrideController.name = uniqueName + "_Intro_Override";
						characterOverrideController.runtimeAnimatorController = introData.baseController; // Assign the base controller to this animation override

						// The animator stays disabled until every character and the camera are set
						// up, then all receive PlayIntro together.
						animator.enabled = false;

						// Kinematic bodies are not moved by physics, so the animation alone drives
						// the rig.
						Rigidbody[] bodies = animator.gameObject.GetComponentsInChildren<Rigidbody>();
						for (int rigidIndex = 0; rigidIndex < bodies.Length; rigidIndex++)
										bodies[rigidIndex].isKinematic = true;

						// Assign the override animation
						characterOverrideController["Intro_Play"] = charData[i].intro;
						animator.runtimeAnimatorController = characterOverrideController;
						animator.Rebind();
					}
				}

				// Camera Data
				Animator mainCameraAnimator = CameraManager.Instance.main.gameObject.GetComponent<Animator>();

				bool isMultiplayer = MultiplayerManager.Instance != null;
				// The camera is unparented for single player or for the snipers team; other
				// multiplayer teams keep the parent.
				if (isMultiplayer == false || MultiplayerManager.Instance.Team == PhotonTeams.SNIPERS)
				{
					mainCameraAnimator.transform.SetParent(null);
				}

				AnimatorOverrideController cameraOverrideController = new AnimatorOverrideController();
				cameraOverrideController.name = "Camera_Intro_Override";
				cameraOverrideController.runtimeAnimatorController = introData.baseController; // Assign the base controller to this animation override
				cameraOverrideController["Intro_Play"] = introData.cameraIntro;

				mainCameraAnimator.enabled = false;
				mainCameraAnimator.runtimeAnimatorController = cameraOverrideController;
				mainCameraAnimator.Rebind();

				UIManager.Instance.HUD.SetActive(false);

				for (int i = 0; i < characterOriginState.Count; i++)
				{
					CharacterOriginalState data = characterOriginState[i];

					data.animator.SetTrigger("PlayIntro");

					data.animator.enabled = true;
				}

				mainCameraAnimator.enabled = true;
				mainCameraAnimator.SetTrigger("PlayIntro");

				// The coroutine waits here until the camera animator's IntroComplete parameter
				// becomes true.
				while (!mainCameraAnimator.GetBool("IntroComplete"))
				{
					yield return 0;
				}

				mainCameraAnimator.enabled = false;

				// Cleared here so that the next PlayIntros call sees the intro as finished.
				m_EnvironmentIntroAnimPlaying = false;

				// Setup animators back to playing gameplay (idle) animations again
				for(int i = 0; i < characterOriginState.Count; i++)
				{
					CharacterOriginalState data = characterOriginState[i];
					data.animator.runtimeAnimatorController = data.controller;
					data.animator.Rebind();
					data.animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
				}

				// Unspawn the GameObjects used for intro
				for(int i = 0; i < characterOriginState.Count; i++)
				{
					CharacterOriginalState data = characterOriginState[i];
					Unspawn(data.uniqueName);
				}

				//Restore Camera settings
				CameraManager.Instance.fieldOfView = cachedFov;
			}
		}

			// Also reached when no intro path is set or the asset is not IntroData, so PlayIntros
			// is never left waiting.
			m_EnvironmentIntroAnimPlaying = false;

		FlowManager.TriggerEvent(FlowEvent.OnMissionIntroComplete);

		// Reset camera to the point it was before intro
		SetupCameraForGameplay();

		// This delay only holds the coroutine open; the flags and events were already handled
		// above.
		yield return new WaitForSeconds(1.5f);
    }

	/// <summary>
	/// Shows the HUD again, snaps the sniper to the camera and plays the player intro.
	/// </summary>
	public void SetupCameraForGameplay()
	{
		// Enable hud
		UIManager.Instance.HUD.SetActive(true);

		// Enable Sniper control
		Sniper.Instance.SnapToCamera();

		Sniper.Instance.PlayPlayerIntro();
	}

	/// <summary>
	/// Without waitForAdvance the flag is cleared during the StartCoroutine call itself, so the
	/// message counts as finished immediately.
	/// </summary>
	private IEnumerator _ShowOnboarding(bool waitForAdvance)
	{
		if (waitForAdvance)
		{
			yield return OnboardingController.WaitForAdvance();
		}
		m_ShowOnboarding = false;
	}

	/// <summary>
	/// Works like PlayIntros: the first call shows the messages, split on '|', and starts the
	/// coroutine; later calls return true while showing. The first call after it finishes resets
	/// the started flag and returns false.
	/// </summary>
	public bool ShowOnboarding(string messages, string windowRectKey, float time=-1, string targetObject="", bool showFadedOverlay=false, bool showContinueButton=false, string agentName="")
	{
		if (!m_OnboardingStarted)
		{
			m_OnboardingStarted = true;
			OnboardingController.ShowOnboarding(messages.Split('|'), windowRectKey, time, targetObject, showFadedOverlay, showContinueButton, agentName);
			// Set before the coroutine starts, because a coroutine that does not wait clears it
			// immediately; reversing these lines would leave it stuck true.
			m_ShowOnboarding = true;
			// The coroutine waits for an advance when there is a timeout, a known target object,
			// or a continue button.
			ScriptManager.Instance.StartCoroutine(_ShowOnboarding((time > 0) || OnboardingController.HasTarget(targetObject) || showContinueButton));
		}

		if (m_OnboardingStarted && !m_ShowOnboarding)
		{
			m_OnboardingStarted = false;
		}

		return m_ShowOnboarding;
	}

	public void AdvanceOnboardingTrigger()
	{
		OnboardingController.Instance.advanceTrigger = true;
	}

	public void PingTarget(string target)
	{
		// Instance gives null for unregistered names, which is passed straight to the controller.
		PingTarget(Instance(target));
	}

	public void PingTarget(InteractiveObject target)
	{
		OnboardingController.PingTarget(target);
	}

	public void DisablePing()
	{
		OnboardingController.DisablePing();
	}

	public void LinkDrone(string droneName, string droneOperatorName)
	{
		// The operator must be registered and carry a DroneOperatorAIController; each call appends
		// the drone name to its list.
		Instance(droneOperatorName).GetComponent<DroneOperatorAIController>().Drones.Add(droneName);
	}

	public void SetTarget(string name, string target) {

		// The target is looked up by indexer before anything else, so it must be registered even
		// when name is not.
		InteractiveObject targetChar = ScriptManager.Instance.SpawnedInstances[target];
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
		{
			if (name == "Squad")
			{
				foreach (Squaddie squaddie in Squad.Instance.Squaddies)
				{
					if (squaddie != null)
					{
						squaddie.AIController.SetTarget(targetChar);
					}
				}
			}
			else
			{
				AIController ai = ScriptManager.Instance.SpawnedInstances[name].AIController;
				// The AI's own InteractiveObject decides whether the character is disabled.
				if (IsDisabled(ai.gameObject.GetComponent<InteractiveObject>()))
					return;

				ai.SetTarget(targetChar);
			}
		}
	}

	/// <summary>
	/// Stores the UI objective index on the TargetController; IncreaseObjectiveCount completes the
	/// objective at that index, so it must come after this call.
	/// </summary>
	public void SetAsObjective(string name) 
	{
		TargetController target = ScriptManager.Instance.SpawnedInstances[name].TargetController;
		MarkingController marking = ScriptManager.Instance.SpawnedInstances[name].MarkingController;

		if (target != null && marking != null)
		{
			target.ObjectiveIndex = UIManager.Instance.AddObjective(marking.ObjectiveIcon);
		}
	}
	
	public void IncreaseObjectiveCount(string name)
	{
		TargetController target = ScriptManager.Instance.SpawnedInstances[name].TargetController;
		MarkingController marking = ScriptManager.Instance.SpawnedInstances[name].MarkingController;

		if (target != null && marking != null)
		{
			UIManager.Instance.CompleteObjective(target.ObjectiveIndex);
		}
	}
	
	/// <summary>
	/// DEPRECATED: The "PrepForFighting" function can still be called, but will not do anything. DO NOT use it in scripts.
	/// </summary>
	public void PrepForFighting(string name)
	{
		Debug.LogWarning("PrepForFighting is obsolete, please do not use.");
	}

	/// <summary>
	/// Compares squared distances: range 5 accepts a squared distance up to 25. Both objects must
	/// be registered.
	/// </summary>
	public bool IsWithinRange(string name, string target, float range)
	{
		InteractiveObject o = Instance(name);
		InteractiveObject t = Instance(target);
		return (o.transform.position - t.transform.position).sqrMagnitude <= range * range;
	}

	/// <summary>
	/// The registry indexer requires the name to be registered; the object is then treated as a
	/// Character.
	/// </summary>
	public void SetDeathAnim(string name, DeathAnim deathAnim) 
	{
		InteractiveObject obj = ScriptManager.Instance.SpawnedInstances[name];
		if (IsDisabled(obj))
			return;

		Character c = (obj as Character);
		c.DeathAnimOverride = deathAnim;
	}

	public void SetLeaning(string name)
	{
		InteractiveObject obj = ScriptManager.Instance.SpawnedInstances[name];
		if (IsDisabled(obj))
			return;

		(obj as Character).SetLeaning();
	}

	/// <summary>
	/// Overwrites any existing value; GetBool reads missing keys as false.
	/// </summary>
	public void SetBool(string key, bool value)
	{
		BoolDict[key] = value;
	}

	public void SetInt(string key, int value) {
		IntDict[key] = value;
	}

	/// <summary>
	/// Copies another variable into key; if the source is missing, key stays as it was.
	/// </summary>
	public void SetInt(string key, string value) {
		if (IntDict.ContainsKey(value))
			IntDict[key] = IntDict[value];
	}

	public bool GetBool(string key)
	{
		return BoolDict.ContainsKey(key) && BoolDict[key];
	}

	public bool IsMarked(string name)
	{
		return Instance(name).MarkingController.Marked;
	}

	/// <summary>
	/// False when key is missing; when key exists, value must exist too, because it is read by
	/// indexer.
	/// </summary>
	public bool IsEqual(string key, string value) {
		return IntDict.ContainsKey(key) && (IntDict[key] == IntDict[value]);
	}

	public bool IsEqual(string key, int value) {
		// A missing key counts as 0: IsEqual("kills", 0) is true before any Add.
		return (IntDict.ContainsKey(key)) ? (IntDict[key] == value) : (value == 0);
	}

	/// <summary>
	/// A missing key starts at value: Add("k", 3) twice leaves k at 6.
	/// </summary>
	public void Add(string key, int value) {
		if (IntDict.ContainsKey(key))
			IntDict[key]+= value;
		else			
			IntDict[key] = value;
	}

	/// <summary>
	/// Adds the current value of another variable; if that source is missing, nothing changes.
	/// </summary>
	public void Add(string key, string value) {
		if(IntDict.ContainsKey(value))
		{
			if (IntDict.ContainsKey(key))
				IntDict[key]+= IntDict[value];
			else			
				IntDict[key] = IntDict[value];
		}
	}

	public bool HasRun(string key)
	{
		return RunOnceDict.ContainsKey(key);
	}

	/// <summary>
	/// Returns true only on the first call for a key; Init clears all keys.
	/// </summary>
	public bool RunOnce(string key) {
		if (HasRun(key)) {
			return false;
		}

		RunOnceDict.Add(key, true);

		return true;
	}

	public void SetVictoryCamera(string targetName, float height = 1f, float rotationSpeed = 0.5f, float closeInSpeed = 1f, float closeInDistance = 5f, float leadInPct = 0.75f)
	{
		// The focus point is the target's position raised by height; the target must be
		// registered.
		Sniper.Instance.SetVictoryCamera(
			ScriptManager.Instance.SpawnedInstances[targetName].transform.position + new Vector3(0, height, 0),
			rotationSpeed,
			closeInSpeed,
			closeInDistance,
			leadInPct
		);
	}

	public void SetPointOfInterest(string targetName, float height, float rotationSpeed, float closeInSpeed, float closeInDistance, float leadInPct, bool hideReticle = true) 
	{
		// Same as SetVictoryCamera but sets a camera override, which CinematicCameraBusy reports
		// and ClearPointOfInterest removes.
		Sniper.Instance.SetCameraOverride(
			ScriptManager.Instance.SpawnedInstances[targetName].transform.position + new Vector3(0, height, 0),
			rotationSpeed,
			closeInSpeed,
			closeInDistance,
			leadInPct,
			hideReticle
		);
	}

	public bool CinematicCameraBusy()
	{
		return Sniper.Instance.HasCameraOverride();
	}

	public void ClearPointOfInterest() {
		Sniper.Instance.ClearCameraOverride();
	}

	public void AllowMarking(bool allow = true)
	{
		Sniper.Instance.AllowMarking = allow;
	}

	public void AllowFinalBullet(bool allow = true)
	{
		Sniper.Instance.EnableLastBullet = allow;
	}

	public void KillAllScripts()
	{
		ScriptManager.Instance.KillAllScripts();
	}

	public void StartEngine(string vehicule, string movementType)
	{
		Instance(vehicule).GetComponent<VehicleAIController>().StartEngine(movementType);
	}

	/// <summary>
	/// Scales by the mission's HP multiplier and sets maximum, current and local hit points alike:
	/// 100 with multiplier 1.5 gives 150 for all three. The life meter updates only when the object
	/// has a UI slot.
	/// </summary>
	public void SetHitPoints(string name, float hitPoints)
	{
		InteractiveObject iObj = Instance(name);

		float hp = hitPoints * MissionManager.Instance.CurrentMission.ServerData.HPMultiplier;
		iObj.HitPoints = hp;
		iObj.CurrentHitPoints = hp;
		iObj.LocalHitPoints = hp;

        if (iObj.UIIndex >= 0)
        {
            UIManager.Instance.CharacterUIPool[iObj.UIIndex].SetLifeMeterValues(iObj.HitPoints);
        }
	}

	/// <summary>
	/// These queries check Exists first, so an unregistered name gives false instead of reaching
	/// the lookup.
	/// </summary>
	public bool IsAlive(string name)
	{
		return Exists(name) && (Instance(name).CurrentHitPoints > 0);
	}

	public bool IsWounded(string name)
	{
		return Exists(name) && (Instance(name).CurrentHitPoints < Instance(name).HitPoints);
	}

	public bool IsAlert(string name)
	{
		// Alertness of 100 or more counts as alert; IsCurious accepts any level above zero.
		return Exists(name) && Instance(name).AlertnessController.AlertnessLevel >= 100;
	}

	public bool IsCurious(string name)
	{
		return Exists(name) && Instance(name).AlertnessController.AlertnessLevel > 0;
	}

	public void SetVisionRange(string name, Vector3 range)
	{		
		Instance(name).AlertnessController.VisionRange = range;
	}

	public void SetHearingRange(string name, Vector3 range)
	{
		Instance(name).AlertnessController.HearingRange = range;
	}

	public void CanTargetPlayer(string name, bool canTarget)
	{
		Instance(name).CombatController.CanTargetPlayer = canTarget;
	}

	public void EnableWaypointLock(bool enable) 
	{
		WaypointManager.Instance.EnableWaypointLock = enable;
	}

	/// <summary>
	/// Finds the instance through the registry or else the scene; the named child must exist under
	/// it.
	/// </summary>
	public void ActivateTransform(string instanceName, string transformName, bool enabled)
	{
		Transform t = FindTransform(instanceName);

		if (t != null)
		{
			Transform child = t.RecursiveFind(transformName);
			child.gameObject.SetActive(enabled);
		}
	}

	public void ActivateTransform(string instanceName, bool enabled)
	{
		Transform t = FindTransform(instanceName);

		if (t != null)
		{
			t.gameObject.SetActive(enabled);
		}
	}

	public bool IsResourceReady(string resourceFile)
	{
		return SpawnerManager.Instance.IsReady(resourceFile);
	}

	public void SetupTalk(string name, float chances, float range, float duration)
	{
		// Both components of TalkDuration get the same value.
		TalkController talk = Instance(name).GetComponent<TalkController>();
		talk.TalkChances = chances;
		talk.TalkRange = range;
		talk.TalkDuration = new Vector2(duration, duration);
	}

	public bool StartSyncShot(string squadMembers, string enemies)
	{
		// Both lists are comma separated with spaces ignored, as in Spawn.
		string[] squad = squadMembers.Replace(" ", string.Empty).Split(',');
		string[] targets = enemies.Replace(" ", string.Empty).Split(',');

		return SyncShot.Instance.StartSyncShot(squad, targets);
	}

	public bool SyncShotInProgress()
	{
		return SyncShot.Instance.InProgress();
	}

	public bool SyncShotSuccessful()
	{
		return SyncShot.Instance.State == SyncShot.Result.Success;
	}

	public void SetCoverFighting(string name, string waypoint, float coverAngle, float coverDuration, CombatController.CoverPosition coverPosition, float fightAngle, float fightDuration, CombatController.CoverPosition fightingPosition)
	{
		Instance(name).CombatController.AddCoverData(waypoint, coverAngle, coverDuration, coverPosition, fightAngle, fightDuration, fightingPosition);
	}

	public void SetCoverFighting(string name, string waypoint, float coverAngle, float coverDuration, CombatController.CoverPosition coverPosition, float fightAngle, float fightDuration, string fightingPositions)
	{
		Instance(name).CombatController.AddCoverData(waypoint, coverAngle, coverDuration, coverPosition, fightAngle, fightDuration, fightingPositions);
	}

    /// <summary>
    /// Prefers the registered instance, falls back to a scene search by name, and returns null if
    /// both fail.
    /// </summary>
    Transform FindTransform(string name)
    {
        Transform t = null;
        if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
        {
          t = Instance(name).transform;
        }
        else
        {
          GameObject go = GameObject.Find(name);

          if (go != null)
          {
            t = go.transform;
          }
        }

        return t;
    }

	/// <summary>
	/// Only a non-null object at zero hit points or below counts as disabled; null does not.
	/// </summary>
	public bool IsDisabled(InteractiveObject i)
	{
		return (i != null && i.CurrentHitPoints <= 0);
	}	

	private int GetTotalEnemyCount()
	{
		return UIManager.Instance.GetRegisteredEnemyCount();
	}

	public bool EnemyCountGreaterThan(int count)
	{
		return (GetTotalEnemyCount() > count);
	}
	public bool EnemyCountEquals(int count)
	{
		return (GetTotalEnemyCount() == count);
	}

	/// <summary>
	/// Polling cycle for one slot: the first call starts the coroutine and returns false; calls
	/// return false until it sets the unblocked flag; the next call returns true and frees the
	/// slot, so a following call starts a new wait. Wait and WaitOnMove use the same slots.
	/// </summary>
	public bool WaitOnEnterWP(string name, string waypoint, int waitIndex=0)
	{
		if (!m_Blocked[waitIndex])
		{
			m_Blocked[waitIndex] = true;
			m_Unblocked[waitIndex] = false;
			ScriptManager.Instance.StartCoroutine(_WaitOnEnterWP(name, waypoint, waitIndex));
		}
		else if (m_Unblocked[waitIndex])
		{
			m_Blocked[waitIndex] = false;
			m_Unblocked[waitIndex] = false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// For "Squad", every non-null squaddie must have entered the waypoint; for one object, the
	/// wait also ends if it becomes disabled. Each check is followed by a one-frame yield, so the
	/// wait lasts at least one frame.
	/// </summary>
	private IEnumerator _WaitOnEnterWP(string name, string waypoint, int waitIndex)
	{
		m_Unblocked[waitIndex] = false;
		bool waiting = true;
		while (waiting)
		{
			if (name == "Squad")
			{
				waiting = false;
				foreach (Squaddie squaddie in Squad.Instance.Squaddies)
				{
					if (squaddie != null)
					{
						if (!ScriptManager.Instance.HasEnteredWP(squaddie.name, waypoint))
						{
							waiting = true;
						}
					}
				}
			}
			else
			{
				// The indexer requires the name to stay registered for the whole wait.
				InteractiveObject i = ScriptManager.Instance.SpawnedInstances[name];
				waiting = !IsDisabled(i) && !ScriptManager.Instance.HasEnteredWP(name, waypoint);
			}

			yield return false;
		}
		m_Unblocked[waitIndex] = true;
	}
	
	/// <summary>
	/// Same polling cycle as WaitOnEnterWP, ending when the movement finishes.
	/// </summary>
	public bool WaitOnMove(string name, int waitIndex=0)
	{
		if (!m_Blocked[waitIndex])
		{
			m_Blocked[waitIndex] = true;
			m_Unblocked[waitIndex] = false;
			ScriptManager.Instance.StartCoroutine(_WaitOnMove(name, waitIndex));
		}
		else if (m_Unblocked[waitIndex])
		{
			m_Blocked[waitIndex] = false;
			m_Unblocked[waitIndex] = false;
			return true;
		}
		return false;
	}
	/// <summary>
	/// A character counts as arrived when it has no queued locations and its path is not in
	/// transit, or when its current waypoint is the last waypoint of its last queued location.
	/// Unregistered or disabled single objects end the wait.
	/// </summary>
	public IEnumerator _WaitOnMove(string name, int waitIndex)
	{
		m_Unblocked[waitIndex] = false;
		bool waiting = true;
		while (waiting)
		{
			if (name == "Squad")
			{
				waiting = false;
				// Any non-null squaddie still moving keeps waiting true.
				foreach (Squaddie squaddie in Squad.Instance.Squaddies)
				{
					if (squaddie != null)
					{
						PathController pc = squaddie.PathController;
						AIController ai = squaddie.AIController;
						if (ai.Waypoints.Count == 0)
						{
							waiting |= pc.InTransit();
						}
						else
						{
							string[] waypoints = (ai.Waypoints[ai.Waypoints.Count - 1].Waypoints);
							waiting |= pc.CurrentWaypoint.Name != waypoints[waypoints.Length - 1];
						}
					}
				}
			}
			else if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
			{
				InteractiveObject i = ScriptManager.Instance.SpawnedInstances[name];
				if (!IsDisabled(i))
				{
					PathController pc = i.PathController;
					AIController ai = i.AIController;
					if (ai.Waypoints.Count == 0)
					{
						waiting = pc.InTransit();
					}
					else
					{
						string[] waypoints = (ai.Waypoints[ai.Waypoints.Count - 1].Waypoints);
						waiting = pc.CurrentWaypoint.Name != waypoints[waypoints.Length - 1];
					}
				}
				else
				{
					waiting = false;
				}
			}
			else
			{
				waiting = false;
			}

			yield return false;
		}
		m_Unblocked[waitIndex] = true;
    }

	/// <summary>
	/// The anim value passes straight through to PlayContextual on each selected character.
	/// </summary>
	public void PlayContextual(string name, int anim) {
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
		{
			if (name == "Squad")
			{
				foreach (Squaddie squaddie in Squad.Instance.Squaddies)
				{
					if (squaddie != null)
					{
						squaddie.PlayContextual(anim);						
					}					
				}
			}
			else
			{
				InteractiveObject i = ScriptManager.Instance.SpawnedInstances[name];
				if (IsDisabled(i))
					return;

				Character c = i as Character;
				c.PlayContextual(anim);
			}
		}
	}

	public void PlayCoverAnim(string name, CoverAnim anim)
	{
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
		{
			if (name == "Squad")
			{
				foreach (Squaddie squaddie in Squad.Instance.Squaddies)
				{
					if (squaddie != null)
					{
						squaddie.PlayCoverAnim(anim);
					}
				}
			}
			else
			{
				InteractiveObject i = ScriptManager.Instance.SpawnedInstances[name];
				if (IsDisabled(i))
					return;

				Character c = i as Character;
				c.PlayCoverAnim(anim);
			}
		}
	}

	public void MarkEnemy(string enemy)
	{
		InteractiveObject e = ScriptManager.Instance.SpawnedInstances[enemy];

		// Marks the enemy only while it still has hit points above zero.
		if (!IsDisabled(e) && (e.CurrentHitPoints > 0))
		{		
			e.MarkingController.SetMarked(true);
		}
	}

	/// <summary>
	/// Puts the squaddie into MarkEnemyState, sets its Marking flag and marks the enemy, then
	/// _MarkEnemy puts it back after the delay. Nothing happens if the squaddie is disabled or the
	/// enemy is dead.
	/// </summary>
	public void MarkEnemy(string squaddie, string enemy, float delay = 0f)
	{
		InteractiveObject s = ScriptManager.Instance.SpawnedInstances[squaddie];
		InteractiveObject e = ScriptManager.Instance.SpawnedInstances[enemy];

		if (!IsDisabled(s) && (e.CurrentHitPoints > 0))
		{			
			s.AIController.SetState(new MarkEnemyState(s, e));

			Squaddie sq = s as Squaddie;
			if (sq != null)
			{
				sq.Marking = true;
			}

			e.MarkingController.SetMarked(true);

			ScriptManager.Instance.StartCoroutine(_MarkEnemy(squaddie, enemy, delay));
		}
	}

	/// <summary>
	/// Ends early if the squaddie becomes disabled or the enemy dies. With delay 0 the loop is
	/// skipped, so the squaddie returns to UnawareState within the MarkEnemy call itself.
	/// </summary>
	public IEnumerator _MarkEnemy(string squaddie, string enemy, float delay)
	{
		float timeLeft = delay;

		InteractiveObject s = ScriptManager.Instance.SpawnedInstances[squaddie];
		InteractiveObject e = ScriptManager.Instance.SpawnedInstances[enemy];
				
		while (timeLeft > 0)
		{
			s = ScriptManager.Instance.SpawnedInstances[squaddie];
			e = ScriptManager.Instance.SpawnedInstances[enemy];
			if (IsDisabled(s) || (e.CurrentHitPoints <= 0))
				break;

			timeLeft -= Time.deltaTime * ScriptManager.Instance.GameSpeed;
			yield return false;
		}

		s.AIController.SetState(new UnawareState(s.AIController));

		Squaddie sq = s as Squaddie;
		if (sq != null)
		{
			sq.Marking = false;
		}
	}

	/// <summary>
	/// With god mode on, failures are ignored.
	/// </summary>
	public void SetMissionFailed(string failureString)
	{
		if (Sniper.GodModeOn)
			return;

		UIManager.Instance.ShowMissionSummary(failureString, false);
	}

	/// <summary>
	/// Acts only if MissionSuccessfulCommon accepts the success; the success sound plays only while
	/// the golden bullet object is inactive.
	/// </summary>
	public void SetMissionSuccessful()
	{
		if (MissionSuccessfulCommon())
		{
			// Ensure there are no countdown audio/text when the mission is completed
			UIManager.Instance.CancelCountdownAudio();
			UIManager.Instance.ShowMissionSummary(MissionManager.Instance.CurrentMission.SuccessMessage, true);
			if (!GoldenBullet.Instance.gameObject.activeInHierarchy)
			{
				AudioManager.Instance.PlaySound("UI Success");
			}
		}
	}

	/// <summary>
	/// Returns false with no stat changes once the summary is visible. Otherwise it counts the
	/// total and the per-type completion, then marks the mission successful; types not listed add
	/// to the total only.
	/// </summary>
	bool MissionSuccessfulCommon()
	{
		// They died after the mission completed.
		if (UIManager.Instance.MissionSummary.gameObject.activeInHierarchy)
			return false;

		StatManager.Instance["TotalMissionsCompleted"].count += 1;
		switch (MissionManager.Instance.CurrentMissionPackage.Type)
		{
			case MissionPackage.MissionType.Primary:		StatManager.Instance["PrimaryMissionsCompleted"].count += 1;		break;
			case MissionPackage.MissionType.SpecialOps:		StatManager.Instance["SpecialOpsMissionsCompleted"].count += 1;		break;
			case MissionPackage.MissionType.BlackOps:		StatManager.Instance["BlackOpsMissionsCompleted"].count += 1;		break;
			case MissionPackage.MissionType.DailyChallenge:	StatManager.Instance["DailyChallengeMissionsCompleted"].count += 1;	break;
			case MissionPackage.MissionType.GloabalOps:		StatManager.Instance["GloabalOpsMissionsCompleted"].count += 1;		break;
			case MissionPackage.MissionType.SupportAssault:	StatManager.Instance["SupportAssaultMissionsCompleted"].count += 1;	break;
			case MissionPackage.MissionType.SupportShotgun:	StatManager.Instance["SupportShotgunMissionsCompleted"].count += 1;	break;
			case MissionPackage.MissionType.Drone:			StatManager.Instance["DroneMissionsCompleted"].count += 1;			break;
		}
		MissionManager.Instance.CurrentMissionStatus.Success = true;
		return true;
	}

	/// <summary>
	/// On a successful unlock the game is paused by setting Time.timeScale to 0; these methods do
	/// not restore it.
	/// </summary>
	public void UnlockArmorPiercing()
	{
		if (ConsumableManager.Instance.UnlockArmorPiercing())
		{
			Time.timeScale = 0.0f;
		}
	}

	public void UnlockSlowMo()
	{
		if (ConsumableManager.Instance.UnlockSlowMo())
		{
			Time.timeScale = 0.0f;
		}
	}

	public void UnlockThermal()
	{
		if (ConsumableManager.Instance.UnlockThermal())
		{
			Time.timeScale = 0.0f;
		}
	}

	public void SetConsumableVisibility(bool visibility)
	{
		if (ConsumableManager.Instance != null)
		{
			ConsumableManager.Instance.SetUIVisibility(visibility);
		}
	}

	/// <summary>
	/// Armor piercing maps to TacRounds, thermal to Optics and slow motion to SlowTime.
	/// </summary>
	public void ResetArmorPeircing()
	{
		ConsumableManager.Instance.ResetConsumable(ConsumableManager.EConsumableType.TacRounds);
	}

	public void ResetThermal()
	{
		ConsumableManager.Instance.ResetConsumable(ConsumableManager.EConsumableType.Optics);
	}

	public void ResetSlowMo()
	{
		ConsumableManager.Instance.ResetConsumable(ConsumableManager.EConsumableType.SlowTime);
	}

	public void SetOverride()
	{
		Debug.LogWarning("SetOverride is obsolete.");
	}

	/// <summary>
	/// Same polling cycle as WaitOnEnterWP: Wait(2) returns false until _Wait has run for two
	/// seconds of game time, then returns true once.
	/// </summary>
	public bool Wait(float time, int waitIndex = 0)
	{
		if (!m_Blocked[waitIndex])
		{
			m_Blocked[waitIndex] = true;
			m_Unblocked[waitIndex] = false;
			ScriptManager.Instance.StartCoroutine(_Wait(time, waitIndex));
		}
		else if (m_Unblocked[waitIndex])
		{
			m_Blocked[waitIndex] = false;
			m_Unblocked[waitIndex] = false;
			return true;
		}

		return false;
	}

	public void Shoot(string shooter, string target)
	{
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey(shooter) && ScriptManager.Instance.SpawnedInstances.ContainsKey(target))
		{
			if (this.name == "Squad")
			{
				foreach (Squaddie squaddie in Squad.Instance.Squaddies)
				{
					if (squaddie != null)
					{
						SetTarget(squaddie.name, target);
						EnableCombat(squaddie.name, true);
					}
				}
			}
			else
			{
				// Both objects must be registered and neither disabled; the shooter is then aimed
				// at the target and put into combat mode.
				InteractiveObject s = ScriptManager.Instance.SpawnedInstances[shooter];
				InteractiveObject t = ScriptManager.Instance.SpawnedInstances[target];

				if (IsDisabled(s) || IsDisabled(t))
					return;

				SetTarget(s.name, target);
				EnableCombat(s.name, true);
			}
		}
	}

	/// <summary>
	/// Starts the same targeting as Shoot, then sets AimOnly on the shooter.
	/// </summary>
	public void AimAt(string shooter, string target)
	{
		InteractiveObject s = ScriptManager.Instance.SpawnedInstances[shooter];
		Shoot(shooter, target);
		s.AimOnly = true;
	}

	/// <summary>
	/// Applies the damage to the sniper with no source name and an empty ray.
	/// </summary>
	public void HitPlayer(float damage)
	{
		Sniper.Instance.GetComponent<PlayerTargetController>().OnSniperHit(damage, string.Empty, new Ray());
	}

	/// <summary>
	/// index selects an entry in the current mission's condition states; DeactivateLoseCondition
	/// defaults to index 1.
	/// </summary>
	public void ReactivateLoseCondition(int index)
	{
		MissionManager.Instance.CurrentMission.ConditionStates[index] = true;
	}
	
	public void DeactivateLoseCondition(int index = 1)
	{
		MissionManager.Instance.CurrentMission.ConditionStates[index] = false;
	}

	/// <summary>
	/// The base script only yields once; subclasses supply the mission's own steps.
	/// </summary>
	public virtual IEnumerator MissionScript()
	{
		// Do mission script stuff.
		yield return true;
	}

	/// <summary>
	/// Moves the CameraManager to the named clamp, not the sniper, and sets no clamping.
	/// </summary>
	public void SetupCameraTransform(string cameraName)
	{		
		CameraClamping obj = FindCameraClamping(cameraName);
		if (obj != null)
		{
			CameraManager.Instance.transform.position = obj.transform.position;
			CameraManager.Instance.transform.rotation = obj.transform.rotation;
		}
	}

	/// <summary>
	/// The fixed orientation is applied after the clamp setup, overriding the CameraManager's
	/// rotation; the parent option is not passed on.
	/// </summary>
	public void SetCamera(string cameraName, Vector3 orient, bool updateTransform = true)
	{
		SetCamera(cameraName, updateTransform);
		CameraManager.Instance.transform.rotation = Quaternion.Euler(orient);
	}

	/// <summary>
	/// Activates the chosen clamp, since FindCameraClamping deactivated it during the search. With
	/// updateTransform the sniper moves onto it, and its current rotation then becomes the initial
	/// orientation.
	/// </summary>
	public void SetCamera(string cameraName = "Camera_Position_A", bool updateTransform = true, bool parent = false)
	{
		CameraClamping obj = FindCameraClamping(cameraName);

		if (obj != null)
		{
			obj.gameObject.SetActive(true);

			if (updateTransform)
			{
				Sniper.Instance.transform.position = obj.transform.position;
				Sniper.Instance.transform.rotation = obj.transform.rotation;
				if (parent)
				{
					Sniper.Instance.transform.SetParent(obj.transform);
				}
			}

			Sniper.Instance.SetClamping(obj);
			Sniper.Instance.SetInitialOrientation(Sniper.Instance.transform.rotation);
		}

		// The cover offset is reset only in multiplayer and only if the sniper has a
		// CoverController.
		if (Sniper.Instance.GetComponent<CoverController>() != null && MultiplayerManager.Instance != null)
		{
			Sniper.Instance.GetComponent<CoverController>().ResetOffset();
		}
	}

	/// <summary>
	/// FindObjectsOfType returns only active objects, so the cache must be filled before clamps get
	/// deactivated. The search deactivates each entry it checks up to the match: for [A,B,C] and
	/// "B", A and B go inactive and C is untouched. A missing name deactivates all entries and
	/// returns null.
	/// </summary>
	protected CameraClamping FindCameraClamping(string cameraName)
	{
		if (CameraClampingList.Count == 0)
		{
			CameraClampingList = new List<CameraClamping>(FindObjectsOfType<CameraClamping>());
		}

		for (int i = 0; i < CameraClampingList.Count; i++)
		{
			CameraClampingList[i].gameObject.SetActive(false);
			if (CameraClampingList[i].gameObject.name == cameraName)
			{
				return CameraClampingList[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Unregistered names give null, so commands that use the result directly need the name to be
	/// spawned.
	/// </summary>
	public InteractiveObject Instance(string name)
	{
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
			return ScriptManager.Instance.SpawnedInstances[name];
		return null;
	}

	public void SetTutorialText(string text, float duration = -1, int pictureIndex = -1) {
		UIManager.Instance.ShowTutorialPane(text, duration, pictureIndex);
	}

	public void HideUIElements(params string[] elements)
	{
		OnboardingController.HideUIElements(elements);
	}

	public void ShowUIElements(params string[] elements)
	{
		OnboardingController.ShowUIElements(elements);
	}

	public void ClearTargetWaypoint(string name)
	{
		Instance(name).PathController.ClearTargetWaypoint();
	}

	public void SetMovementData(string name, string movementType)
	{
		Instance(name).PathController.SetMovementData(movementType, true);
	}

	public void AddLocation(string name, string waypoints, string movementType = "", float waitingTime = 0, bool crouchAtWaypoint = false, bool rotateAtWaypoint = false, float angle = 0)
	{
		InteractiveObject obj = Instance(name);
		// Squaddies leave cover and combat before the new location is queued.
		if (obj is Squaddie)
		{
			SetOffCover(name);
			EnableCombat(name, false);
		}
		string waypointsSanitized = waypoints.Replace(" ", string.Empty);
		// The waypoint list is stripped of spaces and split on commas, as in Spawn.
		obj.AIController.AddLocation(waypointsSanitized.Split(','), movementType, waitingTime, rotateAtWaypoint, angle, crouchAtWaypoint);
	}

	public void ClearLocations(string name)
	{
		Instance(name).AIController.ClearLocations();
	}
	
	public void SetMovementType(string name, string movementType)
	{
		Instance(name).AIController.MovementType = movementType;
	}

	public void AddEscapeWaypoint(string waypoint)
	{
		ScriptManager.Instance.EscapeWaypoints.Add(waypoint);
	}

	public void SetEscapeWaypoints(string[] waypoints)
	{
		// Replaces the whole list, unlike AddEscapeWaypoint, which appends one entry.
		ScriptManager.Instance.EscapeWaypoints = new List<string>(waypoints);
	}

	public void EnableCombat(string name, bool enabled = true)
	{
		Instance(name).AIController.SetCombatMode(enabled);
	}
}

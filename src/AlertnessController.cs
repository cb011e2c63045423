/*
 * Raises and lowers a 0–100 alertness level for an AI character through timed meters: once
 * something seen or heard triggers a meter, it adds a fixed rate per second for a set duration.
 * Controllers join a shared static list in Init. Tick lets only one controller per frame run the
 * costly sensing pass, which covers damage and shot checks, BuildAwarenessMap's vision and cover
 * tests over spawned targets, and the ally and squad rules that fire meters through Evaluate,
 * EvaluateVision and EvaluateHearing. Every Tick on a hostile owner then drains all active meters
 * into the level, takes a point or waypoint of interest from the strongest one, and pushes the
 * level to the UI and animator. ResetUpdateList must run before any Init, and InitStrings before
 * RefreshMeters.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class AlertnessController : IOComponent
{
	/// <summary>
	/// Kept between 0 and 100 by Tick. At 100, decay stops and same-side targets are no longer
	/// vision-tested in BuildAwarenessMap.
	/// </summary>
	public float AlertnessLevel = 0.0f;
	/// <summary>
	/// Points lost per second of DeltaTime, applied only on ticks where no meter adds anything and
	/// the level is below 100.
	/// </summary>
	public float AlertnessDecay = 0.0f;
	/// <summary>
	/// Name of a child transform that AssignViewPoint searches for recursively; its position is the
	/// eye point for every cover test.
	/// </summary>
	public string ViewPoint;
	public bool CanTargetExplodables = false;
	[Tooltip("Distance at which hearing alertness increases (X=100%, Y=50%, Z=0%). Value is lerped between X and Y, and between Y and Z")]
	public Vector3 HearingRange = Vector3.zero;
	[Tooltip("Distance at which vision alertness increases (X=100%, Y=50%, Z=0%). Value is lerped between X and Y, and between Y and Z")]
	public Vector3 VisionRange = Vector3.zero;
	[Tooltip("Angle at which vision alertness increases (X=100%, Y=50%, Z=0%). Value is lerped between X and Y, and between Y and Z")]	
	public Vector3 VisionCone = Vector3.zero;
    [Tooltip("Vision Awareness Multiplier when the character is curious")]
    public float VisionConeAwarenessMultiplier = 1.1f;
    [Tooltip("Vision Awareness Multiplier when the character is curious")]
    public float VisionRangeAwarenessMultiplier = 1.25f;
	[Tooltip("APS for being hurt / X = Total alertness, Y = Duration, Z = internal")]
	public Vector2 Hurt;
	[Tooltip("APS for getting shot through the collision capsule / X = Total alertness, Y = Duration, Z = internal")]
	public Vector2 NearMiss;
	[Tooltip("APS for seeing a still squad member in the open / X = Total alertness, Y = Duration, Z = internal")]
	public Vector2 Vision_Still_Squad_Open;
	[Tooltip("APS for seeing a moving squad member in the open / X = Total alertness, Y = Duration, Z = internal")]
	public Vector2 Vision_Moving_Squad_Open;
	[Tooltip("APS for seeing a still squad member under cover / X = Total alertness, Y = Duration, Z = internal")]
	public Vector2 Vision_Still_Squad_Cover;
	[Tooltip("APS for seeing a moving squad member under cover / X = Total alertness, Y = Duration, Z = internal")]
	public Vector2 Vision_Moving_Squad_Cover;
	[Tooltip("APS for seeing a dead ally / X = Total alertness, Y = Duration, Z = internal")]
	public Vector2 Vision_DeadAlly;
	[Tooltip("APS for seeing a dead ally / X = Total alertness, Y = Duration, Z = internal")]
	public Vector2 Vision_WoundedAlly;
	[Tooltip("APS for seeing a dead ally / X = Total alertness, Y = Duration, Z = internal")]	
	public Vector2 Vision_AlertAlly;
	[Tooltip("APS for seeing a bullet impact / X = Total alertness, Y = Duration, Z = internal")]	
	public Vector2 Vision_BulletImpact;
	[Tooltip("APS for hearing a squad moving / X = Total alertness, Y = Duration, Z = internal")]	
	public Vector2 Hearing_Squad_Moving;
	[Tooltip("APS for hearing an ally being hurt / X = Total alertness, Y = Duration, Z = internal")]	
	public Vector2 Hearing_WoundedAlly;
	[Tooltip("APS for hearing a firefight / X = Total alertness, Y = Duration, Z = internal")]	
	public Vector2 Hearing_Firefight;
	[Tooltip("APS for hearing a bullet impact / X = Total alertness, Y = Duration, Z = internal")]	
	public Vector2 Hearing_BulletImpact;

	// Update sequencing
	private const int k_MaxSquadNum = 4;
	/// <summary>
	/// Shared by all controllers: Init appends, Uninit removes, and Tick steps UpdateIndex through
	/// it once per frame, so only one controller senses each frame. With 4 entries, successive
	/// frames move the index 1, 2, 3, 0, and so on.
	/// </summary>
	private static List<AlertnessController> UpdateList;
	private static int UpdateIndex = 0;
	/// <summary>
	/// Frame number of the last index advance, so only the first Tick called in a frame moves
	/// UpdateIndex.
	/// </summary>
	private static int LastUpdateFrame = 0;

	// APS handling
	private class APSMeter
	{
		/// <summary>
		/// x is the points per second at full trigger strength, and y is how many seconds one
		/// trigger lasts.
		/// </summary>
		public Vector2 OriginalMeter;
		/// <summary>
		/// Rate in effect for the current trigger; for sensed events it is scaled down by the
		/// vision or hearing percentage.
		/// </summary>
		public float EffectiveAPS;
		/// <summary>
		/// Counts down by DeltaTime in Tick. The meter contributes only while this is above zero,
		/// and the Triggered* queries read it too.
		/// </summary>
		public float TimeLeft;
		/// <summary>
		/// Vector3.zero means no point, and Tick skips zero points when choosing the controller's
		/// point of interest.
		/// </summary>
		public Vector3 PointOfInterest;
		public string WPOfInterest;

		public APSMeter(Vector2 source)
		{
			OriginalMeter = source;
			EffectiveAPS = 0.0f;
			TimeLeft = 0.0f;
		}

		public APSMeter(float aps, float duration)
		{
			OriginalMeter = new Vector2(aps, duration);
			EffectiveAPS = 0.0f;
			TimeLeft = 0.0f;
		}
	}

	// Internal APS states
	private Dictionary<string, APSMeter> m_Meters;

	// Awareness handling
	[HideInInspector]
	public GameObject ViewPointObject = null;
	/// <summary>
	/// Keyed by InteractiveObject name, plus the special key "Sniper" for the camera's view.
	/// Entries are added by BuildAwarenessMap and Tick, and Tick prunes any name that is no longer
	/// spawned.
	/// </summary>
	public Dictionary<string, AwarenessEntry> Awareness;

	public class AwarenessEntry
	{
		/// <summary>
		/// Cover2.Value.Full means not visible; any other value counts as seen.
		/// </summary>
		public Cover2.Value cover;
		public float visionPercentage;
		/// <summary>
		/// Set once the target is seen through less than full cover; nothing here sets it back to
		/// false.
		/// </summary>
		public bool known;

		public AwarenessEntry()
		{
		}
	}

	public bool DebugTraceLOS = false;
	[TextArea(3, 10)]
	public string DebugAlertString;
	/// <summary>
	/// Zero means no point. Tick copies it from the strongest active meter, and
	/// ClearPointsOfInterest resets it.
	/// </summary>
	public Vector3 PointOfInterest = Vector3.zero;
	/// <summary>
	/// When set, it takes priority over PointOfInterest; Tick clears it whenever it takes a new
	/// point from a meter.
	/// </summary>
	public string WPOfInterest;
	/// <summary>
	/// Reused buffer for Awareness keys to delete after enumeration, because a Dictionary cannot be
	/// changed while it is being enumerated.
	/// </summary>
	protected List<string> m_UnfoundKeys;

	// Meter keys, initialized per instance in InitStrings()
	private string[] m_VisionMovingSquadCover;
	/// <summary>
	/// Each array holds one meter key per squad slot, indices 0 to k_MaxSquadNum - 1, and is filled
	/// by InitStrings.
	/// </summary>
	private string[] m_VisionStillSquadCover;
	private string[] m_VisionMovingSquadOpen;
	private string[] m_VisionStillSquadOpen;
	private string[] m_HearingSquadMoving;

	//////////////////////////////////////////////////////////////////////////
	public static void ResetUpdateList()
	{
		// Must be called before the first Init, since Init and Uninit use this list directly. It
		// also restarts the round-robin from index 0.
		UpdateList = new List<AlertnessController>();
		UpdateIndex = 0;
		LastUpdateFrame = 0;
	}

	//////////////////////////////////////////////////////////////////////////
	public override void OnSpawn(float angle, string waypoint)
	{
		// Gives a fresh map and zero alertness on each spawn; the meters are left as they were.
		Awareness = new Dictionary<string, AwarenessEntry>();
		AlertnessLevel = 0.0f;
	}

	//////////////////////////////////////////////////////////////////////////
	public override void Uninit()
	{
		base.Uninit();
		// Leaves the round-robin. If the list shrinks below UpdateIndex, Tick's bounds check skips
		// sensing until the next frame wraps the index.
		UpdateList.Remove(this);
	}

	// ViewPoint assignment is kept out of Init() so it can be changed in the editor
	public void AssignViewPoint()
	{
		// If no child has that name, ViewPointObject keeps its previous value.
		Transform foundpoint = Utils.RecursiveFind(this.gameObject.transform, this.ViewPoint);
		if(foundpoint != null)
		{
			this.ViewPointObject = foundpoint.gameObject;
		}
	}
	//////////////////////////////////////////////////////////////////////////
	public override void Init()
	{
		// Owner is read by almost every method here, so it is set first.
		Owner = gameObject.GetComponent<InteractiveObject>();
		this.AssignViewPoint();

		// Order matters: RefreshMeters builds its dictionary keys from the arrays InitStrings
		// fills.
		InitStrings();
		RefreshMeters();

		// Joins the shared list only after the meters exist, since any later frame may pick this
		// controller to sense.
		UpdateList.Add(this);
	}

	/// <summary>
	/// Initializes vars that are managed in the awareness dictionary
	/// Needs to be per-instace and not be auto-initted because of how serialization/deserialization works
	/// </summary>
	public void InitStrings()
	{
		m_UnfoundKeys = new List<string>();
		m_VisionStillSquadCover = new string[k_MaxSquadNum];
		m_VisionStillSquadOpen = new string[k_MaxSquadNum];
		m_VisionMovingSquadCover = new string[k_MaxSquadNum];
		m_VisionMovingSquadOpen = new string[k_MaxSquadNum];
		m_HearingSquadMoving = new string[k_MaxSquadNum];

		//initialize the relevant strings
		for(int x = 0; x < k_MaxSquadNum; x++)
		{
			// Appends the slot number, giving keys such as "Vision_Still_Squad_Cover0" through
			// "Vision_Still_Squad_Cover3".
			m_VisionStillSquadCover[x] = "Vision_Still_Squad_Cover" + x;
			m_VisionStillSquadOpen[x] = "Vision_Still_Squad_Open" + x;
			m_VisionMovingSquadCover[x] = "Vision_Moving_Squad_Cover" + x;
			m_VisionMovingSquadOpen[x] = "Vision_Moving_Squad_Open" + x;
			m_HearingSquadMoving[x] = "Hearing_Squad_Moving" + x;
		}
	}

	/// <summary>
	/// Initializes the meters that store y-data
	/// Needs to be per instance and not be auto-initted because it uses the deserialized values from the editor inspector
	/// </summary>
	public void RefreshMeters()
	{
		// Replaces every meter and drops any running triggers. Each meter copies the current
		// inspector Vector2, so call this again after editing those values. Dictionary.Add throws
		// on a duplicate key, so new meter names must be unique.
		m_Meters = new Dictionary<string, APSMeter>();

		m_Meters.Add("Hurt", new APSMeter(Hurt));
		m_Meters.Add("NearMiss", new APSMeter(NearMiss));

		for (int x = 0; x < k_MaxSquadNum; x++)
		{
			// The four squad slots share one tuning Vector2 per kind but keep separate countdowns,
			// so each squad member triggers on its own.
			m_Meters.Add(m_VisionStillSquadOpen[x], new APSMeter(Vision_Still_Squad_Open));
			m_Meters.Add(m_VisionMovingSquadOpen[x], new APSMeter(Vision_Moving_Squad_Open));
			m_Meters.Add(m_VisionStillSquadCover[x], new APSMeter(Vision_Still_Squad_Cover));
			m_Meters.Add(m_VisionMovingSquadCover[x], new APSMeter(Vision_Moving_Squad_Cover));
			m_Meters.Add(m_HearingSquadMoving[x], new APSMeter(Hearing_Squad_Moving));
		}

		m_Meters.Add("Vision_DeadAlly", new APSMeter(Vision_DeadAlly));
		m_Meters.Add("Vision_WoundedAlly", new APSMeter(Vision_WoundedAlly));
		m_Meters.Add("Vision_AlertAlly", new APSMeter(Vision_AlertAlly));
		m_Meters.Add("Vision_BulletImpact", new APSMeter(Vision_BulletImpact));

		m_Meters.Add("Hearing_WoundedAlly", new APSMeter(Hearing_WoundedAlly));
		m_Meters.Add("Hearing_Firefight", new APSMeter(Hearing_Firefight));
		m_Meters.Add("Hearing_BulletImpact", new APSMeter(Hearing_BulletImpact));
	}

	//////////////////////////////////////////////////////////////////////////
	// Build list of all spawned objects with cover
	protected void BuildAwarenessMap()
	{
		//Spawned instances sees all targets (including explody things), not just squaddies
		foreach (KeyValuePair<string, InteractiveObject> target in ScriptManager.Instance.SpawnedInstances)
		{
			// Don't consider self
			if (target.Value != Owner)
			{
				// Must have a target component
				TargetController targetController = target.Value.TargetController;
				// A target without a TargetController gets no entry here and keeps any old one.
				if (targetController != null)
				{
					// Flying targets are only considered when explodables can be targeted
					if (CanTargetExplodables || !(targetController is FlyingTargetController))
					{
						// Some targets can't take cover (i.e. flying boxes), test for this
						if (targetController.AIProof)
						{
							// AIProof targets are dropped from the map even if they were seen
							// earlier.
							Awareness.Remove(target.Value.Name);
						}
						else
						{
							// Create new entry
							AwarenessEntry entry;
							if (!Awareness.TryGetValue(target.Value.Name, out entry))
							{
								entry = new AwarenessEntry();
								Awareness.Add(target.Value.Name, entry);
							}
	
							// Clear cover value
							Cover2.Value newCover = Cover2.Value.Full;

							// Only test allies if our AI is less than maximum alertness
							if ((target.Value.Hostile != Owner.Hostile) || AlertnessLevel != 100.0f)
							{
								// Perform vision test
								float visionPct = GetVisionPercentage(target.Value.transform.position);
								// Cover is traced only when the target is inside range and cone;
								// otherwise it stays Full, meaning unseen. When a same-side target
								// is skipped at full alertness, its cover becomes Full and
								// visionPercentage keeps its last value.
								if (visionPct > 0.0f)
								{
									// Perform cover test
									newCover = Cover2.Calculate(ViewPointObject.transform.position, targetController, targetController.RayCollisionPoint(0).y, targetController.RayCollisionPoint(1), targetController.RayCollisionPoint(2), DebugTraceLOS);
								}
	
								// Store vision percentage
								entry.visionPercentage = visionPct;
							}

							// Store result
							entry.cover = newCover;
	
							// Mark this entry as known
							if (entry.cover != Cover2.Value.Full)
							{
								entry.known = true;
							}
						}
					}
				}
			}
		}
	}

	//----------------------------------------
	public override void Tick()
	{

		// Update alertness levels
		if (Time.frameCount != LastUpdateFrame && UpdateList.Count > 0)
		{
			// The first controller to Tick in a new frame advances the shared index, and later
			// ones that frame see the same frame number and skip this. Example: 3 controllers at
			// index 2 move to (2+1)%3 = 0.
			LastUpdateFrame = Time.frameCount;
			UpdateIndex = (UpdateIndex + 1) % UpdateList.Count;
		}
		// The count check covers a list shortened by Uninit after the index was advanced.
		if (UpdateList.Count > UpdateIndex && UpdateList[UpdateIndex] == this)
		{
			DebugAlertString = string.Empty;

			#region existing APS Statements
			// Only hostile owners run the damage, near-miss and shot-impact checks. Every selected
			// owner still builds the awareness map.
			if (Owner.Hostile)
			{
				// What's taking damage
				Evaluate("Hurt", Owner.CurrentHitPoints > 0 && Owner.CurrentHitPoints < Owner.HitPoints);

				// Bullet near miss
				Evaluate("NearMiss", Owner.ResetCloseMiss());

				// Bullet Impact Vision Check
				if (ScriptManager.Instance.ShotUsed)
				{
					float pct = GetVisionPercentage(ScriptManager.Instance.ShotImpact);
					// The impact is both seen and heard, so both meters can run together. Vision
					// counts only if the impact is in range and cone and not fully covered.
					EvaluateVision("Vision_BulletImpact", ScriptManager.Instance.ShotImpact, pct, Cover2.Calculate(ViewPointObject.transform.position, ScriptManager.Instance.ShotImpact, DebugTraceLOS, false), null);
					EvaluateHearing("Hearing_BulletImpact", ScriptManager.Instance.ShotImpact, null);
				}
			}
			#endregion
 
			// Check awareness of all targets
			BuildAwarenessMap();

			// Hostile AI also tracks the player's view
			if (Owner.Hostile)
			{
				if (Owner.AIController != null && Owner.CombatController.CanTargetPlayer)
				{
					float pct = GetVisionPercentage(CameraManager.Instance.transform.position);

					Vector3 viewPos = Owner.AlertnessController.ViewPointObject.transform.position;
					Vector3 pos = CameraManager.Instance.transform.position;

					// The cover ray ends 0.5 units short of the camera, along the line from the
					// viewer, so it stops just in front of the camera.
					Cover2.Value cover = Cover2.Calculate(viewPos, pos - (pos - viewPos).normalized * 0.5f, DebugTraceLOS, false);

					// The "Sniper" entry is created once and then overwritten on each sensing
					// pass; the prune loop below keeps it.
					if (!Awareness.ContainsKey("Sniper"))
					{
						Awareness.Add("Sniper", new AwarenessEntry());
					}

					Awareness["Sniper"].cover = cover;
					Awareness["Sniper"].visionPercentage = pct;
				}

				// Check we still know these units
				m_UnfoundKeys.Clear();
				foreach (KeyValuePair<string, AwarenessEntry> result in Awareness)
				{
					// Keys whose names are no longer spawned are queued and removed after the
					// loop.
					if (!ScriptManager.Instance.SpawnedInstances.ContainsKey(result.Key) && result.Key != "Sniper") // the sniper is not a spawned instance
					{
						m_UnfoundKeys.Add(result.Key);
					}
					else if (result.Value.cover != Cover2.Value.Full)
					{
						// Only entries seen through less than full cover fire meters.
						InteractiveObject pawn = null;
						Vector3 pawnIOPos = Vector3.zero;
						if (result.Key == "Sniper")
						{
							pawn = Sniper.Instance.GetComponent<InteractiveObject>();
							pawnIOPos = pawn.transform.position;
						}
						else
						{
							pawn = ScriptManager.Instance.SpawnedInstances[result.Key];

							// Use the rough collision's parent position; the owner's position is too low to the ground
							pawnIOPos = pawn.TargetController.m_RoughCollision.transform.parent.gameObject.transform.position;
						}

						// The owner is hostile in this block, so a hostile pawn is an ally.
						// Wounded, dead and fully alert allies fire the ally meters.
						if (pawn.Hostile) // AI
						{
							// Current hit points different from maximum count as damaged. Zero or
							// less counts as dead, which can only be seen, not heard.
							if (pawn.CurrentHitPoints != pawn.HitPoints)  // Damaged
							{
								if (pawn.CurrentHitPoints > 0)
								{
									// Ally wounded
									EvaluateHearing("Hearing_WoundedAlly", pawnIOPos, pawn);
									EvaluateVision("Vision_WoundedAlly", pawnIOPos, result.Value.visionPercentage, result.Value.cover, pawn);
								}
								else
								{
									// Ally dead
									EvaluateVision("Vision_DeadAlly", pawnIOPos, result.Value.visionPercentage, result.Value.cover, pawn);
								}
							}

							// See if allies are alert
							if (pawn.AlertnessController != null && pawn.AlertnessController.AlertnessLevel >= 100.0f && pawn.CurrentHitPoints > 0)
							{
								// An ally spreads alertness only while alive and at a level of 100
								// or more.
								EvaluateVision("Vision_AlertAlly", pawnIOPos, result.Value.visionPercentage, result.Value.cover, pawn);
							}
						}
						else 
						{
							Squaddie objAsSquaddie = pawn as Squaddie;
							// A non-Squaddie carrying a Sniper component feeds squad slot 3's
							// still-in-cover vision meter.
							if (objAsSquaddie == null && pawn.GetComponent<Sniper>() != null)
							{
								EvaluateVision(m_VisionStillSquadCover[3], pawnIOPos, result.Value.visionPercentage, result.Value.cover, pawn);
							}

							if (objAsSquaddie != null)
							{
								// Scan for squad index
								int squadIndex = 0;
								// If the squaddie is not found, the loop ends with squadIndex
								// equal to Squaddies.Count. The check below drops any index of 4
								// or more.
								for (squadIndex = 0; squadIndex < Squad.Instance.Squaddies.Count; squadIndex++)
								{
									if (Squad.Instance.Squaddies[squadIndex] == objAsSquaddie)
									{
										break;
									}
								}
								if (squadIndex < k_MaxSquadNum) // just a safety, should always be true
								{
									// Movement both makes the member audible and selects the
									// moving variant of the vision meter.
									bool moving = pawn.PathController.InTransit();

									if (moving)
									{
										// Moving squad member
										EvaluateHearing(m_HearingSquadMoving[squadIndex], pawnIOPos, objAsSquaddie);
									}

									// Concealed squad members behind a cover get cover bonus, else they become more visible
									if (result.Value.cover == Cover2.Value.Concealed)
									{
										// Concealed selects the cover meters; any other non-Full
										// value selects the open ones.
										EvaluateVision(moving ? m_VisionMovingSquadCover[squadIndex] : m_VisionStillSquadCover[squadIndex], pawnIOPos, result.Value.visionPercentage, result.Value.cover, objAsSquaddie);
									}
									else
									{
										EvaluateVision(moving ? m_VisionMovingSquadOpen[squadIndex] : m_VisionStillSquadOpen[squadIndex], pawnIOPos, result.Value.visionPercentage, result.Value.cover, objAsSquaddie);
									}

									// Keep only the strongest vision meter for this squad member
									AlertnessController.APSMeter worse_case = CompareMeters(m_Meters[m_VisionMovingSquadCover[squadIndex]], m_Meters[m_VisionStillSquadCover[squadIndex]], true);
									// Together with the line above, this leaves at most one of the
									// slot's four vision meters running, because each comparison
									// zeroes the weaker one.
									worse_case = CompareMeters(worse_case, m_Meters[m_VisionMovingSquadOpen[squadIndex]], true);
									worse_case = CompareMeters(worse_case, m_Meters[m_VisionStillSquadOpen[squadIndex]], true);
								}
							}
						}
					}
				}

				for (int x = 0; x < m_UnfoundKeys.Count; x++)
				{
					// Deleting here, after enumeration, avoids changing the dictionary during the
					// loop above.
					Awareness.Remove(m_UnfoundKeys[x]);
				}
			}
		}

		// Evaluate meters and alertness
		if (Owner.Hostile)
		{
			// final sums this tick's contribution from every active meter, while final_aps tracks
			// the largest single one for picking the point of interest.
			float final = 0.0f;
			float final_aps = 0.0f;

			foreach (KeyValuePair<string, APSMeter> meter in m_Meters)
			{
				if (meter.Value.TimeLeft > 0)
				{
					// Points for this tick: EffectiveAPS 20 with DeltaTime 0.05 adds 1.0.
					float curApsPct = meter.Value.EffectiveAPS * ScriptManager.Instance.DeltaTime;

					final += curApsPct;

					// TimeLeft may go below zero on the last tick, and the meter still contributes
					// in full that tick.
					meter.Value.TimeLeft -= ScriptManager.Instance.DeltaTime;

					//Now update if the current aps is the new winner
					if (curApsPct > 0.0f && curApsPct > final_aps)
					{
						// A winning meter with a point sets it and clears the waypoint. If the
						// meter also has a waypoint, that waypoint is then set and takes priority.
						if( meter.Value.PointOfInterest != Vector3.zero) 
						{
                            PointOfInterest = meter.Value.PointOfInterest;
                            // Whenever PointOfInterest gets updated, clear the WPOfInterest, which would otherwise override it
                            WPOfInterest = string.Empty;
                        }
                        if(!String.IsNullOrEmpty(meter.Value.WPOfInterest))
                        {
                            WPOfInterest = meter.Value.WPOfInterest;
                        }	
						final_aps = curApsPct;
					}
				}
			}

			// Check results
			if (final > 0.0f)
			{
				// Capped at 100; for example, 99.5 + 1.0 gives 100.
				AlertnessLevel = Math.Min(AlertnessLevel + final, 100.0f);
			}
			else if(AlertnessLevel < 100.0f)
			{
				// Decays only when nothing adds, floors at 0, and never runs once the level
				// reaches 100, so full alertness stays until something else lowers it.
				AlertnessLevel = Math.Max(0.0f, AlertnessLevel - AlertnessDecay * ScriptManager.Instance.DeltaTime);
			}
			// A negative UIIndex means the owner has no UI slot.
			if (Owner.UIIndex >= 0)
			{
				UIManager.Instance.CharacterUIPool[Owner.UIIndex].SetAlertness(AlertnessLevel);
			}
		}

		// Update the animator
		Owner.SetAnimatorValue("Alertness", AlertnessLevel);
	}


	public void ClearPointsOfInterest()
	{
		WPOfInterest = String.Empty;
		PointOfInterest = Vector3.zero;
	}

	//////////////////////////////////////////////////////////////////////////
	private APSMeter CompareMeters(APSMeter m1, APSMeter m2, bool resetLowMeter)
	{
		APSMeter result;
		// An expired m1 loses even if m2 has expired too. In that case m2 is returned and m1 is
		// reset.
		if (m1.TimeLeft <= 0.0f)
		{
			result = m2;
		}
		else if (m2.TimeLeft <= 0.0f)
		{
			result = m1;
		}
		else if (m1.EffectiveAPS > m2.EffectiveAPS)
		{
			result = m1;
		}
		else
		{
			result = m2;
		}

		// Reset the weaker meter
		if (resetLowMeter)
		{
			if (result == m1)
			{
				// Zeroing both rate and time makes the loser stop contributing in Tick at once.
				m2.EffectiveAPS = 0;
				m2.TimeLeft = 0.0f;
			}
			else
			{
				m1.EffectiveAPS = 0;
				m1.TimeLeft = 0.0f;
			}
		}

		return result;
	}

	//////////////////////////////////////////////////////////////////////////
	private void Evaluate(string name, bool trigger)
	{
		if (trigger)
		{
			APSMeter meter = m_Meters[name];
			// Sets the full, unscaled rate and restarts the countdown, leaving the meter's point
			// and waypoint untouched. Since "Hurt" is re-triggered on every sensing pass while the
			// owner is damaged, it keeps running as long as the damage remains.
			meter.EffectiveAPS = meter.OriginalMeter.x;
			meter.TimeLeft = meter.OriginalMeter.y;
		}
	}

	// Gets vision percentage to a world-space position
	protected virtual float GetVisionPercentage(Vector3 position)
	{
		Vector3 visionRange = VisionRange;
		Transform owner = Owner.transform;
		Vector3 ownerPosition = owner.position;

		// Until the owner reaches its first waypoint, vision is limited to 0.5/1/1.5.
		if(!Owner.AIController.ReachedFirstWaypoint)
		{
			visionRange = new Vector3(0.5f, 1f, 1.5f);
		}
		
		// Distance test
        float awareness = AlertnessLevel > 0 ? VisionRangeAwarenessMultiplier : 1f;
        // Compares squared distances to avoid a square root for targets out of range. Any
        // alertness above zero widens the range: with z 30 and multiplier 1.25, the limit is 37.5
        // squared, or 1406.25.
        float limit = (visionRange.z * visionRange.z) * awareness * awareness;
		float dx = ownerPosition.x - position.x;
		float dy = ownerPosition.y - position.y;
		float dz = ownerPosition.z - position.z;
		float dist = (dx * dx + dy * dy + dz * dz);


		if (dist <= limit)
		{
			// Lerp
			float realdist = Mathf.Sqrt(dist);
			// All three range bands scale with the multiplier. With an unscaled range of
			// (10,20,30) at distance 15, distPct is 0.75.
			float distPct = EvaluatePercentage(visionRange * awareness, realdist);
			float anglePct = 1.0f;

			// Angle test, trivial test for near
			if (realdist > visionRange[0] * 0.25f)
			{
				// Targets within a quarter of the unscaled full-vision distance skip the cone test
				// and count as straight ahead.
				float angle = Math.Abs(GetAngleDelta(owner, position));

				// Lerp awareness multiplier
				anglePct = EvaluatePercentage(VisionCone * (AlertnessLevel > 0 ? VisionConeAwarenessMultiplier : 1f), angle);
			}

			// Both factors combine; for example, 0.75 for distance times 0.5 for angle gives
			// 0.375.
			return anglePct * distPct;
		}
		return 0.0f;
	}

	//////////////////////////////////////////////////////////////////////////
	private void EvaluateVision(string name, Vector3 position, float pct, Cover2.Value cover, InteractiveObject target)
	{
		// Fully covered or out-of-view targets trigger nothing, and a meter tuned with a zero rate
		// never triggers.
		if (cover != Cover2.Value.Full && pct > 0.0f)
		{
			APSMeter meter = m_Meters[name];
			if (meter.OriginalMeter.x > 0.0f)
			{
				// The rate scales with visibility: 10 APS at pct 0.375 becomes 3.75.
				meter.EffectiveAPS = meter.OriginalMeter.x * pct;
				meter.TimeLeft = meter.OriginalMeter.y;
				meter.PointOfInterest = position;
				meter.WPOfInterest = "";

				// Check path, it has priority over PointOfInterest
				if (target != null)
				{
					PathController path = target.PathController;
					if (path != null && target.CurrentHitPoints > 0)
					{
						// Points at where the living target is headed, falling back to its current
						// waypoint.
						meter.WPOfInterest = (path.NextWaypoint != null) ? path.NextWaypoint.Name : path.CurrentWaypoint.Name;
					}
				}
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////
	private void EvaluateHearing(string name, Vector3 position, InteractiveObject target)
	{
		// Hearing uses straight-line distance only, ignoring cover and facing.
		float distance = (Owner.transform.position - position).magnitude;
		Vector3 hearingRange = HearingRange;
		if (!Owner.AIController.ReachedFirstWaypoint)
		{
			// Until the first waypoint is reached, hearing shrinks to 0.1/0.2/0.3.
			hearingRange = new Vector3(0.1f, 0.2f, 0.3f);
		}
		float pct = EvaluatePercentage(hearingRange, distance);
		if (pct > 0.0f)
		{
			APSMeter meter = m_Meters[name];
			meter.EffectiveAPS = meter.OriginalMeter.x * pct;
			meter.TimeLeft = meter.OriginalMeter.y;
			// A pct of 0.75 is reached halfway between the x and y distances. Fainter sounds still
			// add alertness but leave the meter's old point in place.
			if (pct >= 0.75f)
			{
				meter.PointOfInterest = position;
			}
			meter.WPOfInterest = "";
			if (target != null)
			{
				PathController path = target.PathController;
				if ( path != null && pct >= 0.75f )
				{
					// Unlike vision, this does not check the target's hit points.
					meter.WPOfInterest = (path.NextWaypoint != null) ? path.NextWaypoint.Name : path.CurrentWaypoint.Name;
				}
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////
	protected float GetAngleDelta(Transform owner, Vector3 targetPosition)
	{
		// eulerAngles.y lies in 0–360, so the target angle is moved into the same range first.
		float ownerAngle = owner.transform.rotation.eulerAngles.y;
		float targetAngle = Utils.GetAngleToPosition(owner.position, targetPosition);
		if (targetAngle < 0.0f)
		{
			targetAngle += 360.0f;
		}

		// Wrap the difference
		float angle = Math.Abs(ownerAngle - targetAngle);
		// Gives a value from -180 to 180, and callers take its absolute value. Example: owner 350
		// and target 10 give 340, which becomes -20.
		if (angle > 180.0f)
		{
			angle -= 360.0f;
		}

		return angle;
	}

	//////////////////////////////////////////////////////////////////////////
	protected float EvaluatePercentage(Vector3 meter, float distance)
	{
		// Bands: 1 up to x, 1 to 0.5 between x and y, 0.5 to 0 between y and z, and 0 beyond. With
		// (10,20,30), distance 25 gives Lerp(0.5, 0, 0.5) = 0.25. Equal bounds are caught by the
		// earlier branch, so neither Lerp divides by zero.
		if (distance <= meter.x)
		{
			return 1.0f;
		}
		else if (distance <= meter.y)
		{
			return Mathf.Lerp(1.0f, 0.5f, (distance - meter.x) / (meter.y - meter.x));
		}
		else if (distance <= meter.z)
		{
			return Mathf.Lerp(0.5f, 0.0f, (distance - meter.y) / (meter.z - meter.y));
		}

		return 0.0f;
	}

	// Used for determining AI awareness levels for target scoring purposes
    public List<string> GetSquaddiesInSight()
    {
        // Collects "Sniper" when it is seen, plus any spawned target on the other side from the
        // owner that is seen through less than full cover.
        var result = new List<string>();

        for (int i = 0; i < Awareness.Count; i++)
        {
            KeyValuePair<string, AwarenessEntry> a = Awareness.ElementAt(i);
            if (a.Key == "Sniper")
            {
                if (a.Value.cover != Cover2.Value.Full)
                {
                    result.Add("Sniper");
                }
                continue;
            }

            // Keys whose target is no longer spawned are skipped, since pruning may not have run yet.
            InteractiveObject obj;
            if (!ScriptManager.Instance.SpawnedInstances.TryGetValue(a.Key, out obj))
            {
                continue;
            }

            if (obj.Hostile != Owner.Hostile && a.Value.cover != Cover2.Value.Full)
            {
                result.Add(a.Key);
            }
        }

        return result;
    }
	
	// True if the sniper's shots (hits, near misses or impacts) alerted this AI
    public bool TriggeredAlertFromSniper()
    {
        //This separation is for debug reasons
        bool hit = m_Meters["Hurt"].TimeLeft > 0;
        bool fakeout = (m_Meters["NearMiss"].TimeLeft > 0 || m_Meters["Vision_BulletImpact"].TimeLeft > 0 || m_Meters["Hearing_BulletImpact"].TimeLeft > 0);

        // Equivalent to hit || fakeout.
        return hit ? true : fakeout;
    }

	// True if a wounded or dead ally alerted this AI
    public bool TriggeredFromHurtAlly()
    {
        // Any of the three ally meters still counting down counts.
        return (m_Meters["Vision_WoundedAlly"].TimeLeft > 0 || m_Meters["Vision_DeadAlly"].TimeLeft > 0 || m_Meters["Hearing_WoundedAlly"].TimeLeft > 0);
    }

	// True if seeing a squad member alerted this AI
    public bool TriggeredAlertFromSquad()
    {
        // Only the four vision meters per slot are checked; the squad hearing meters are not.
        for (int x = 0; x < k_MaxSquadNum; x++)
        {
            if (m_Meters[m_VisionStillSquadOpen[x]].TimeLeft > 0 ||
                m_Meters[m_VisionMovingSquadOpen[x]].TimeLeft > 0 ||
                m_Meters[m_VisionStillSquadCover[x]].TimeLeft > 0 ||
                m_Meters[m_VisionMovingSquadCover[x]].TimeLeft > 0)
            {
                return true;
            }
        }

        return false;
    }

	// True if hearing a firefight alerted this AI
    public bool TriggeredFromFighting()
    {
        return m_Meters["Hearing_Firefight"].TimeLeft > 0;
    }
}

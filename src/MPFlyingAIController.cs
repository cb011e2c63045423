/*
 * Drives an AI flier that follows the other team's player between vantage points. On spawn it
 * picks its team's flying nav data, starts at the idle waypoint and tints a glow mesh by team.
 * Each Tick first checks whether the opposing player's vantage index changed or no target is held.
 * It then waits until the player has been targetable for a short accumulated delay, adopts that
 * index, paths to the matching vantage waypoint and turns to face it. Owners named with "_DODrone"
 * first run a climb-and-glide sequence before normal ticking. Turbulence particles run from the
 * start and give way to smoke when a hit would be fatal.
 */
using UnityEngine;
using System.Collections.Generic;

public class MPFlyingAIController : MPBaseAIController
{
	/// <summary>
	/// Resolved in OnSpawn from the GlowMeshHlpr child name; stays null when the name is empty or
	/// the child has no MeshRenderer.
	/// </summary>
	private MeshRenderer glowMeshRenderer;
	public string GlowMeshHlpr;
	public Material BlueGlowMaterial = null;
	public Material RedGlowMaterial = null;
	public string hlprScanEffect;
	public VfxEvent scanningEffect;
	public string hlprTurbulence_R;
	public VfxEvent turbulanceEffect_R;
	public string hlprTurbulence_L;
	public VfxEvent turbulanceEffect_L;
	public VfxEvent smokeEffect;

	/// <summary>
	/// Opposing player's controller; its CurrentVantageIndex and CanTarget() decide where this
	/// flier goes and when.
	/// </summary>
	private MPPlayerAIController player;

	private List<string> vantagePoints;
	/// <summary>
	/// Index into vantagePoints, copied from the player's CurrentVantageIndex when a retarget is
	/// accepted.
	/// </summary>
	private int targetVantagePoint;

	/// <summary>
	/// Seconds the opposing player must stay targetable before a changed vantage is adopted.
	/// </summary>
	private float updateTargetVantageDelay = 0.25f;
	/// <summary>
	/// Grows only on ticks where the player can be targeted and is not cleared when targeting
	/// stops, so short targetable spells add up.
	/// </summary>
	private float updateTargetVantageTimer;

	private string idleWaypoint;
	private string targetWaypoint;

	private FaceTargetController faceTargetingController;
	private InteractiveObject previousFaceTarget;
	private Waypoint previousWaypoint;
	private Waypoint currentWaypoint;

	/// <summary>
	/// hasTarget marks an accepted vantage target. freshTarget stays set until the scanning effect
	/// has been started for that target.
	/// </summary>
	private bool hasTarget;
	private bool freshTarget;

	private MultiplayerMissionData.FlyingNavPointInfo navPointInfo;

	/// <summary>
	/// Set once ManuallyControl has handed the flier back to its PathController; until then Tick
	/// routes "_DODrone" owners to ManuallyControl.
	/// </summary>
	public bool checkManuallyControl;
	public bool arrivedFirstWP;
	public Vector3 up;
	public Waypoint centralWP;

	public override void OnSpawn(float angle, string waypoint)
	{
		base.OnSpawn(angle, waypoint);

		// With teams 0 and 1, 1 - Team picks the other team's player.
		player = MultiplayerManager.Instance.GetPlayerInstance(1 - Team);

		// Team 0 reads the blue nav data and any other team value reads the red data.
		navPointInfo = Team != 0 ? MultiplayerMissionData.Instance.RedFlyingNavInfo : MultiplayerMissionData.Instance.BlueFlyingNavInfo;

		vantagePoints = navPointInfo.VantageAssaultPoints;

		// Starting at the player's index with hasTarget false means the first ticks still wait out
		// the delay before pathing anywhere.
		targetVantagePoint = player.CurrentVantageIndex;
		updateTargetVantageTimer = 0f;

		idleWaypoint = navPointInfo.IdleWaypoint;
		targetWaypoint = idleWaypoint;

		faceTargetingController = GetComponent<FaceTargetController>();
		previousFaceTarget = null;
		previousWaypoint = null;
		currentWaypoint = null;

		hasTarget = false;
		freshTarget = false;

		checkManuallyControl = false;
		arrivedFirstWP = false;

		// The local team's fliers get BlueGlowMaterial and the other team's get RedGlowMaterial;
		// if the matching material is unset, the renderer keeps its own.
		if (string.IsNullOrEmpty(GlowMeshHlpr) == false)
        {
			Transform glowHlpr = Utils.RecursiveFind(transform, GlowMeshHlpr);
			glowMeshRenderer = glowHlpr != null ? glowHlpr.GetComponent<MeshRenderer>() : null;

			if (glowMeshRenderer != null)
			{
				if (Team == MultiplayerManager.Instance.Team && BlueGlowMaterial != null)
				{
					if (glowMeshRenderer != null)
					{
						glowMeshRenderer.material = BlueGlowMaterial;
					}
				}
				else if (Team != MultiplayerManager.Instance.Team && RedGlowMaterial != null && glowMeshRenderer != null)
				{
					glowMeshRenderer.material = RedGlowMaterial;
				}
			}
		}
	}

	protected override void PrepareVFX()
	{
		base.PrepareVFX();

		// Scanning and turbulence attach to named helper nodes, while smoke attaches to the root
		// transform.
		scanningEffect.Init(FindHelperNode(hlprScanEffect));
		turbulanceEffect_R.Init(FindHelperNode(hlprTurbulence_R));
		turbulanceEffect_L.Init(FindHelperNode(hlprTurbulence_L));
		smokeEffect.Init(this.transform);

		turbulanceEffect_R.ToggleParticles(true);
		turbulanceEffect_L.ToggleParticles(true);
	}

	protected override void CleanupVFX()
	{
		base.CleanupVFX();

		scanningEffect.CleanupEvent();
		turbulanceEffect_R.CleanupEvent();
		turbulanceEffect_L.CleanupEvent();
		smokeEffect.CleanupEvent();
	}

	protected override void UpdateVFX()
	{
		base.UpdateVFX();

		// Every effect is ticked with 0 each frame, so timing comes from the effects themselves.
		scanningEffect.Tick(0f);
		turbulanceEffect_R.Tick(0f);
		turbulanceEffect_L.Tick(0f);
		smokeEffect.Tick(0f);
	}

	public override void Tick()
	{
		if(Owner.Name.Contains("_DODrone") && !checkManuallyControl)
        {
			ManuallyControl();
			return;
        }

		// Retargeting runs when the player has moved to another vantage or nothing is targeted
		// yet. A held target is dropped first, and the facing is refreshed without it.
		if (player.CurrentVantageIndex != targetVantagePoint || !hasTarget)
		{
			if (hasTarget)
			{
				hasTarget = false;

				UpdateFacingTarget();
			}

			if (player.CanTarget())
			{
				// Example: with the 0.25 delay and 0.1 s frames, the third targetable tick reaches
				// about 0.3 and the new vantage is taken.
				updateTargetVantageTimer += ScriptManager.Instance.DeltaTime;

				if (updateTargetVantageTimer >= updateTargetVantageDelay)
				{
					targetVantagePoint = player.CurrentVantageIndex;
					updateTargetVantageTimer = 0;
					hasTarget = true;
					freshTarget = true;

					Owner.CombatController.ResetInitialAim();

					// An empty vantage list skips path retargeting and vantage facing.
					if (vantagePoints.Count > 0)
					{
						// The index comes from the player and is expected to lie within this list.
						SetTargetWaypoint(vantagePoints[targetVantagePoint]);
					}
				}
			}
		}

		// The scanning particles start once per new target, and only when the state is
		// ShootEnemyState with a target set. Until then freshTarget stays raised and the check
		// repeats.
		if (freshTarget && hasTarget && CurrentState is ShootEnemyState && ((ShootEnemyState)CurrentState).Target)
		{
			scanningEffect.ToggleParticles(true);

			freshTarget = false;
		}

		base.Tick();
	}

	public override void OnHit(float damage, InteractiveObject attacker, Ray ray, string trigger, bool glancingHit, bool missedHit, bool instantUpdate)
	{
		base.OnHit(damage, attacker, ray, trigger, glancingHit, missedHit, instantUpdate);

		// Checked after base handling. When this damage would take LocalHitPoints to zero or
		// below, smoke replaces the turbulence particles.
		if (Owner.LocalHitPoints - damage <= 0)
		{
			smokeEffect.ToggleParticles(true);
			turbulanceEffect_R.ToggleParticles(false);
			turbulanceEffect_L.ToggleParticles(false);
		}
	}

	public override void OnDeath()
	{
		if (smokeEffect != null)
		{
			smokeEffect.ToggleParticles(false);
		}

		base.OnDeath();
	}

    /// <summary>
    /// Runs every tick until it finishes. First it detaches from path following and records a point
    /// 6 units above the start. Next it climbs at 3 units/s and glides at 5 units/s toward the
    /// waypoint named by targetWaypoint. Then it restores path control there.
    /// </summary>
    private void ManuallyControl()
	{
		if (Owner.GetComponent<PathController>().CurrentWaypoint != null)
		{
			up = transform.position;
			up.y += 6f;
			// Tick returns before any retarget while this sequence runs, so targetWaypoint still
			// holds the idle waypoint set in OnSpawn.
			centralWP = WaypointManager.Instance.Graph[Waypoint.CalculateCRC(targetWaypoint)];
			Owner.GetComponent<PathController>().CurrentWaypoint = null;
			Owner.GetComponent<PathController>().InterruptedNextWP = null;
		}
		// Translate defaults to local space, so the climb follows the flier's own up axis at 3
		// units per second.
		if (this.transform.position.y < up.y)
		{
			this.transform.Translate(Vector3.up * ScriptManager.Instance.DeltaTime * 3);

		}
		else if (arrivedFirstWP == false)
		{
			this.transform.position = Vector3.MoveTowards(this.transform.position, centralWP.Position, ScriptManager.Instance.DeltaTime * 5);
			// Arrival compares x truncated to int, so positions 12.1 and 12.9 both count as 12 and
			// y and z are ignored.
			if ((int)this.transform.position.x == (int)centralWP.Position.x)
			{
				arrivedFirstWP = true;
			}

		}
		else if (Owner.GetComponent<PathController>() != null)
		{
			// Path following resumes at the central waypoint, with the interrupted next and
			// previous links and DestinationWP all pointing to targetWaypoint.
			Owner.GetComponent<PathController>().InterruptedNextWP = targetWaypoint;
			Owner.GetComponent<PathController>().InterruptedPreviousWP = targetWaypoint;
			Owner.GetComponent<PathController>().CurrentWaypoint = centralWP;
			DestinationWP = targetWaypoint;
			checkManuallyControl = true;
		}

	}

	/// <summary>
	/// Records the waypoint, asks the PathController to head there, then re-aims via
	/// UpdateFacingTarget.
	/// </summary>
	private void SetTargetWaypoint(string waypoint)
	{
		targetWaypoint = waypoint;
		Owner.PathController.SetTargetWaypoint(waypoint, false);

		UpdateFacingTarget();
	}

	/// <summary>
	/// Faces the shoot state's target when one is held and differs from the last target faced.
	/// Otherwise it faces the current vantage waypoint's position. It does nothing without a
	/// FaceTargetController or vantage points.
	/// </summary>
	private void UpdateFacingTarget()
	{
		if (faceTargetingController == null)
		{
			return;
		}

		ShootEnemyState shootState = CurrentState as ShootEnemyState;
		currentWaypoint = Owner.PathController.CurrentWaypoint;

		if (hasTarget && shootState != null && shootState.Target && previousFaceTarget != shootState.Target)
		{
			faceTargetingController.SetFacingTarget(shootState.Target);
			previousFaceTarget = shootState.Target;

			return;
		}

		if (vantagePoints.Count == 0)
		{
			return;
		}

		Vector3 waypointPosition = WaypointManager.Instance.GetWaypointPosition(vantagePoints[targetVantagePoint]);
		faceTargetingController.SetFacingTarget(waypointPosition);
	}

	/// <summary>
	/// With no ExplosiveController the flier is always ready; otherwise the explosive decides.
	/// </summary>
	public override bool ReadyForRecycling()
	{
		ExplosiveController explosive = GetComponent<ExplosiveController>();
		return (explosive == null || explosive.ReadyForRecycling);
	}

	public override void Recycle()
	{
		// Includes inactive children. The body is made kinematic and set back to a zero local pose
		// before the owner is unspawned by name.
		Rigidbody rb = GetComponentInChildren<Rigidbody>(true);
		if (rb != null)
		{
			rb.isKinematic = true;
			rb.interpolation = RigidbodyInterpolation.None;
			rb.transform.localPosition = new Vector3();
			rb.transform.localEulerAngles = new Vector3();
		}

		GameScript.Unspawn(Owner.name);
	}
}

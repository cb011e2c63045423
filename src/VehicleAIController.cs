/// <summary>
/// Drives a vehicle's AI and animator flags. StartEngine and StopEngine toggle a powered flag, with
/// Walk as the default movement type. While EnableAI is true, Tick runs the current state, switches
/// the first child particle system's emission off around a loop teleport, and sends Moving and
/// Powered to the animator.
/// </summary>
public class VehicleAIController : AIController
{
	private UnityEngine.ParticleSystem m_Particles;
	private PathController m_PathController;
	private bool m_Powered;
	private float m_DisableEmission;

	public void StartEngine(string movement)
	{
		string movementName = movement;
		if (string.IsNullOrEmpty(movementName))
		{
			movementName = "Walk";
		}
		this.MovementType = movementName;
		m_Powered = true;
	}

	public void StopEngine()
	{
		m_Powered = false;
	}

	public override void OnSpawn(float angle, string waypoint)
	{
		base.OnSpawn(angle, waypoint);
		m_PathController = Owner.PathController;
		// Only the first child particle system is used; with none, emission handling is skipped.
		UnityEngine.ParticleSystem[] particles = GetComponentsInChildren<UnityEngine.ParticleSystem>();
		if (particles.Length > 0)
		{
			m_Particles = particles[0];
		}
	}

	public override void Tick()
	{
		if (!EnableAI)
		{
			return;
		}
		if (CurrentState != null)
		{
			CurrentState.Tick();
		}
		if (m_PathController != null)
		{
			if (Waypoints.Count > 0)
			{
				// At the last waypoint of the first route, with no next waypoint and LoopTeleport
				// pathing, emission is switched off and a 0.3-second timer is reset on each tick;
				// once past that point the timer counts down and emission comes back on when it
				// reaches zero.
				if (m_PathController.CurrentWaypoint.Name == Waypoints[0].Waypoints[Waypoints[0].Waypoints.Length - 1] && m_PathController.NextWaypoint == null && Pathing == AIController.PathingType.LoopTeleport)
				{
					if (m_Particles != null)
					{
						UnityEngine.ParticleSystem.EmissionModule emission = m_Particles.emission;
						emission.enabled = false;
					}
					m_DisableEmission = 0.3f;
				}
				else if (m_DisableEmission > 0f)
				{
					m_DisableEmission -= ScriptManager.Instance.DeltaTime;
					if (m_DisableEmission <= 0f && m_Particles != null)
					{
						UnityEngine.ParticleSystem.EmissionModule emission = m_Particles.emission;
						emission.enabled = true;
					}
				}
			}
			Owner.SetAnimatorValue("Moving", m_PathController.InTransit());
		}
		Owner.SetAnimatorValue("Powered", m_Powered);
	}
}

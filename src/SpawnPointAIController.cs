/// <summary>
/// Lets a marked spawn point set the spawn lane in a multiplayer lane mode. SpawnLane is static and
/// shared by every instance: OnSpawn sets it from the team, and Tick reads the latest UI mark,
/// applying this point's Lane when it is the marked spawn point and unmarking itself when another
/// one is. UpdateIcon places the minimap icon depending on whether this lane is active.
/// </summary>
public class SpawnPointAIController : AIController
{
	public int Lane;
	/// <summary>
	/// Shared by all spawn points and compared with each instance's Lane.
	/// </summary>
	public static int SpawnLane;
	public UnityEngine.Sprite MinimapActiveSprite;
	public UnityEngine.Sprite MinimapInactiveSprite;
	public int MinimapIconSize;

	private int MinimapIconIndex;
	/// <summary>
	/// False until a mark first applies this point, so that first mark takes effect even when
	/// SpawnLane already equals Lane.
	/// </summary>
	private bool InitialFlipDone;

	public override void OnSpawn(float angle, string waypoint)
	{
		Owner.UIIndex = UIManager.Instance.Register(Owner, UIManager.Instance.BlueMeterColor, false);
		// Team 1 starts on lane 1, any other team on lane 2.
		SpawnLane = 2;
		if (MultiplayerManager.Instance.Team == 1)
		{
			SpawnLane = 1;
		}
		TugOWar.Instance.UpdateLaneChangeButtons(SpawnLane);
		InitialFlipDone = false;
		MinimapIconIndex = TugOWar.Instance.AssignMinimapIcon(MinimapIconSize, MinimapActiveSprite, 0f);
	}

	public void UpdateIcon()
	{
		if (SpawnLane == Lane)
		{
			// In the active lane the icon sits halfway between the owner and a field corner on
			// each axis; e.g. owner z 10 and corner z 30 give offsetZ 10, so the icon's z is 20.
			// Lane 2 uses corner 1 for z and team 1 uses corner 1 for x.
			float offsetZ = (TugOWar.Instance.FieldCorner2.z - Owner.transform.position.z) / 2f;
			if (Lane == 2)
			{
				offsetZ = (TugOWar.Instance.FieldCorner1.z - Owner.transform.position.z) / 2f;
			}
			float offsetX = (TugOWar.Instance.FieldCorner2.x - Owner.transform.position.x) / 2f;
			if (MultiplayerManager.Instance.Team == 1)
			{
				offsetX = (TugOWar.Instance.FieldCorner1.x - Owner.transform.position.x) / 2f;
			}
			TugOWar.Instance.UpdateIcon(MinimapIconIndex, UnityEngine.Color.white, Owner.transform.position + new UnityEngine.Vector3(offsetX, 0f, offsetZ));
		}
		else
		{
			// Other lanes use a large fixed offset instead.
			TugOWar.Instance.UpdateIcon(MinimapIconIndex, UnityEngine.Color.white, Owner.transform.position + new UnityEngine.Vector3(1e+06f, 100000f, 100000f));
		}
	}

	public override void Tick()
	{
		// Only the most recent UI mark counts, and only when it is a spawn point that is still
		// marked.
		SpawnPointAIController markedSpawn = UIManager.Instance.LastMark != null ? UIManager.Instance.LastMark.GetComponent<SpawnPointAIController>() : null;
		if (markedSpawn != null && markedSpawn.Owner.MarkingController.Marked)
		{
			if (markedSpawn == this)
			{
				if (SpawnLane != Lane || !InitialFlipDone)
				{
					InitialFlipDone = true;
					SpawnLane = Lane;
					MultiplayerMission.SingletonInstance.ShowHostileMessage(MPFeed.MessageImportance.Minor, "$[1352:SPAWN AREA SET]", null, null, -1f);
					UpdateIcon();
					UnityEngine.Vector3 scale = Owner.GetComponentInChildren<UnityEngine.MeshRenderer>().gameObject.transform.localScale;
					// Tilt about x is 30 degrees for a mesh with negative y scale and -30
					// otherwise, negated when the mesh has zero local yaw; e.g. y scale -1 with
					// yaw 0 gives -30.
					float tilt = scale.y < 0f ? 30f : -30f;
					if (Owner.GetComponentInChildren<UnityEngine.MeshRenderer>().gameObject.transform.localEulerAngles.y == 0f)
					{
						tilt *= -1f;
					}
					Owner.transform.rotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(tilt, 0f, 0f));
				}
			}
			else
			{
				// Every other spawn point clears its own mark, refreshes its icon and resets its
				// rotation, and does so on each tick while another spawn point holds the mark.
				Owner.MarkingController.Unmark();
				UpdateIcon();
				Owner.transform.rotation = UnityEngine.Quaternion.identity;
			}
		}
	}
}

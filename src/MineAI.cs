/*
 * Runs a placed mine. Each tick while alive, it looks through all spawned instances for one whose
 * Hostile value differs from its own within DetectionRadius. If it finds one, it explodes through
 * ExplosiveController, hides itself, drops to zero hit points and frees its minimap icon. About
 * one second after death it unspawns and removes its waypoint from the static MineWPs list, which
 * all mines share and which MineLayerAI checks so that it won't lay a second mine on the same
 * waypoint. InitializeValues is called either directly by the layer or through Deserialize on
 * remote clients.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class MineAI : MPBaseAIController
{
	private InteractiveObject MineLayer;

	private Waypoint CurrentWP;

	private float Damage;

	private float Radius;

	private float UnspawnTimer;

	public float DetectionRadius;

	/// <summary>
	/// Waypoint names currently holding a mine, shared by every MineAI. It is created on first use
	/// and cleared by Uninit.
	/// </summary>
	public static List<string> MineWPs;

	[FormerlySerializedAs("MineTriggerZoneEffect")]
	public VfxEvent MineTriggerZoneEffectBlue;

	public VfxEvent MineTriggerZoneEffectRed;

	private bool MineEffectPrepared;

	private bool Exploded;

	private VfxEvent MineTriggerZoneEffect
	{
		get
		{
            // The Blue effect is shown for mines of the local player's team and the Red effect for
            // all others.
            return (base.Team != MultiplayerManager.Instance.Team) ? MineTriggerZoneEffectRed : MineTriggerZoneEffectBlue;
		}
	}

	public override void Uninit ()
	{
		MineAI.MineWPs = null;
		base.Uninit ();
	}

	public void InitializeValues (InteractiveObject owner, Waypoint waypoint, float radius, float damage)
	{
		this.MineLayer = owner;
		this.CurrentWP = waypoint;
		this.Radius = radius;
		this.Damage = damage;
		if (this.MineLayer != null)
		{
			base.Owner.Hostile = this.MineLayer.Hostile;
		}
		base.GetComponent<ExplosiveController> ().ExplosionDamage = this.Damage;
		base.GetComponent<ExplosiveController> ().Radius = this.Radius;
		base.GetComponent<ExplosiveController> ().DamageAttenuation = 0f;
		base.GetComponent<ExplosiveController> ().FriendlyFire = false;
		if (MineAI.MineWPs == null)
		{
			MineAI.MineWPs = new List<string> ();
		}
		MineAI.MineWPs.Add (waypoint.Name);
		// The effect is initialised once and stays prepared until OnDeath cleans it up.
		if (!MineEffectPrepared)
		{
			this.MineTriggerZoneEffect.Init (base.transform, false, false, true);
			MineEffectPrepared = true;
		}
		this.MineTriggerZoneEffect.ToggleParticles (true);

        this.AssignMinimapIcon();
    }

	public override void OnSpawn (float angle, string waypoint)
	{
		this.UnspawnTimer = 0f;
		base.OnSpawn (angle, waypoint);
	}

	public override void OnDeath ()
	{
		base.OnDeath ();

		GameClient.Analytics.AnalyticsManager.valueStore.OnMineDetonated (MultiplayerManager.Instance.Team == base.Team);

		if (MineEffectPrepared)
		{
			this.MineTriggerZoneEffect.CleanupEvent ();
			MineEffectPrepared = false;
		}
	}

	public override void Tick ()
	{
        if (MultiplayerManager.Instance != null)
        {
            this.UpdateMinimap();
        }
        if (base.Owner.CurrentHitPoints > 0f)
		{

			// Drops the reference to a dead layer so it is not used afterwards.
			if (this.MineLayer != null && this.MineLayer.CurrentHitPoints <= 0f)
			{
				this.MineLayer = null;
			}
			bool enemyInRange = false;
			InteractiveObject other = null;
			Dictionary<string, InteractiveObject>.Enumerator enumerator = ScriptManager.Instance.SpawnedInstances.GetEnumerator ();
			while (enumerator.MoveNext ())
			{
				other = enumerator.Current.Value;
				// Compares squared distances, so a DetectionRadius of 3 is tested against 9.
				if (other.Hostile != base.Owner.Hostile && (other.transform.position - base.Owner.transform.position).sqrMagnitude < this.DetectionRadius * this.DetectionRadius)
				{
					enemyInRange = true;
					break;
				}
			}
			if (enemyInRange)
			{
				if (MultiplayerManager.Instance != null)
				{
					GameClient.Analytics.AnalyticsManager.valueStore.OnMineDetonated (MultiplayerManager.Instance.Team == base.Team);
				}
				base.GetComponent<ExplosiveController> ().Explode ();
				base.GetComponent<ExplosiveController> ().SetVisibility (false);
				// Zero hit points sends the next ticks into the unspawn countdown below.
				base.Owner.CurrentHitPoints = 0f;

                if (this.MinimapPoolIndex > -1)
                {
                    this.MinimapPoolIndex = TugOWar.Instance.UnassignIcon(this.MinimapPoolIndex);
                }
            }
		}
		else if (this.UnspawnTimer <= 0f)
		{
			// The first tick after death only starts a one-second delay before unspawn.
			this.UnspawnTimer = 1f;
		}
		else
		{
			this.UnspawnTimer -= ScriptManager.Instance.DeltaTime;
			if (this.UnspawnTimer <= 0f)
			{
				GameScript.Unspawn (base.Owner.name);
				MineAI.MineWPs.Remove (this.CurrentWP.Name);
			}
		}
	}

	public override void Serialize ()
	{
		// The field order here must match the extraction order in Deserialize.
		PhotonHelper.Add (this.CurrentWP.CRC);
		PhotonHelper.Add (this.Radius);
		PhotonHelper.Add (this.Damage);
		string layerName = string.Empty;
		if (this.MineLayer != null)
		{
			layerName = this.MineLayer.Name;
		}
		PhotonHelper.Add (layerName);
		PhotonHelper.Add (base.Owner.Hostile);
	}

	public override void Deserialize ()
	{
		PhotonHelper.Extract (out int wpt);
		PhotonHelper.Extract (out float radius);
		PhotonHelper.Extract (out float damage);
		PhotonHelper.Extract (out string layerName);
		PhotonHelper.Extract (out base.Owner.Hostile);
		InteractiveObject owner = null;
		// The layer stays null when its name is not a spawned instance, and InitializeValues then
		// keeps the Hostile value received above.
		if (ScriptManager.Instance.SpawnedInstances.ContainsKey (layerName))
		{
			owner = ScriptManager.Instance.SpawnedInstances [layerName];
		}
		// The waypoint is looked up in the graph by the CRC that Serialize sent.
		this.InitializeValues (owner, WaypointManager.Instance.Graph [wpt], radius, damage);
	}
}

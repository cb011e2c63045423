/*
 * Turns rays that hit a skinned humanoid into body-region hits, damage, hit triggers and blood
 * effects. Init gathers the collision helpers, rough collider, head, renderers and bone-resolved
 * body regions. ProcessRaycastCollision calls FindHitLocation, which stores the entrance and exit
 * hits in shared fields. Damage, death marking and CacheBloodSplatter then read those fields.
 * ApplyBloodSplatters later paints the cached splatters into a per-instance texture borrowed from
 * BloodSplatManager on spawn and returned on unspawn. ClearBloodTexture resets that texture only
 * after painting has happened.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HumanoidTargetController : TargetController, IEffectsUser
{
	private const float k_ExitWoundRayDistance = 20.0f;
	/// <summary>
	/// Region found by the last ProcessRaycastCollision call; null when that ray hit no region.
	/// </summary>
	[HideInInspector]
	public  BodyRegion	  HitRegion;

	/// <summary>
	/// Reordered in place by InitHitRegions, and each entry's transform is filled from the bone of
	/// the same name.
	/// </summary>
	public BodyRegion[] bodyRegions;

	[UnityEngine.Serialization.FormerlySerializedAs("effects")]
	[SerializeField]
	public	CharacterEffects m_Effects;

    /// <summary>
    /// Snapshot of an entrance hit, kept until ApplyBloodSplatters paints it and spawns its effect.
    /// </summary>
    class BloodSplatterData
    {
        public Vector2      texcoord;
        public Transform    transform;
        public Vector3      normal;
        public Vector3      point;
        public int          bodyId;
    }

    #region Fields

    /// <summary>
    /// Nearest hit over all collision helpers from the latest FindHitLocation that hit something; a
    /// later miss leaves the previous values in place. The wound getters, the MarkForDeath distance
    /// and CacheBloodSplatter all read it.
    /// </summary>
    protected SkinnedCollisionHit           m_EntranceHitInfo;
	/// <summary>
	/// Last entry of the result list from the helper that produced the entrance hit.
	/// </summary>
	private SkinnedCollisionHit 			m_ExitHitInfo;
    private List<SkinnedCollisionHelper>    m_CollisionHelpers;

    /// <summary>
    /// Downward shift used when Update moves the rough collider to the hips: half the capsule
    /// height, the sphere radius or half the box height.
    /// </summary>
    private Vector3                         m_RoughColliderOffset;

	/// <summary>
	/// Acquired from BloodSplatManager only when blood is on, device quality is High and the
	/// manager exists.
	/// </summary>
	private Texture2D                       m_SplatterTexture;
	private SkinnedMeshRenderer[]           m_SkinnedMeshRenderers;
	/// <summary>
	/// Per-renderer material copies that carry the splatter texture, index-aligned with
	/// m_SkinnedMeshRenderers; an entry stays null for a renderer without a shared material.
	/// </summary>
	private Material[]                      m_InstanceMaterials;
    private Transform                       m_ColliderNode;

    /// <summary>
    /// Frame number of the last FindHitLocation, so each collision mesh is rebuilt at most once per
    /// frame no matter how many rays are cast.
    /// </summary>
    private int                             m_LastColliderUpdate;

	[HideInInspector]
	public bool 							IsHeadShot = false;
	[HideInInspector]
	public bool								IsLimbShot = false;
	[HideInInspector]
	public bool								IsBodyShot = false;
    /// <summary>
    /// Set when ApplyBloodSplatters paints with blood on; ClearBloodTexture does nothing unless
    /// this is set.
    /// </summary>
    private bool DirtyBloodTexture = false;

    public string                           HeadNode;
    private GameObject                      HeadObject;

    /// <summary>
    /// Latches on the first lethal shot, so the kill analytics event is reported once per instance.
    /// </summary>
    private bool                            alreadyShot = false;

    private List<BloodSplatterData>         m_BloodSplatters;

    #endregion

    #region Private/Protected Functions
    
    /// <summary>
    /// Static scratch list shared by all instances; it is cleared before each helper raycast so
    /// each call fills the same list.
    /// </summary>
    private static List<SkinnedCollisionHit> m_RayResults = new List<SkinnedCollisionHit>();

    public CharacterEffects effects
    {
        get
        {
            return m_Effects;
        }
    }

    /// <summary>
    /// Destroys the splatter texture and the material copies, detaches materials from the renderers
    /// and uninitializes effects. Unlike UninitBloodSplatterTexture, this destroys a held texture
    /// instead of handing it back to BloodSplatManager.
    /// </summary>
    public override void Uninit()
	{
		DirtyBloodTexture = false;
        if (m_SplatterTexture != null)
        {
            Destroy(m_SplatterTexture);
            m_SplatterTexture = null;
        }

		if (m_SkinnedMeshRenderers != null)
		{
			for (int i = 0; i < m_SkinnedMeshRenderers.Length; ++i)
			{
				if (m_InstanceMaterials != null)
				{
					Destroy(m_InstanceMaterials[i]);
				}
				m_SkinnedMeshRenderers[i].material = null;
			}
			m_InstanceMaterials = null;
		}

        effects.Uninitialize();
    }

    /// <summary>
    /// Associates hit colliders with their associated body regions.
    /// </summary>
    private void InitHitRegions()
    {
        // Sorting must come first, because DetermineHitRegion returns the first region in array
        // order whose color value is at least the hit id.
        Array.Sort(bodyRegions, BodyRegion.s_Comparer);

        // Inactive children are included, so bones under disabled objects are still found; a
        // region whose bone name matches no transform gets null.
        Transform[] allTransforms = GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < bodyRegions.Length; ++i)
        {
            string boneName = bodyRegions[i].GetBoneName();
            bodyRegions[i].transform = Array.Find(allTransforms, t => t.name == boneName);
        }
    }

	/// <summary>
	/// Walks the sorted regions and returns the first one whose regionColor, cast to int, is
	/// greater than or equal to the id. Example: if the sorted values are 1, 2, 4, id 3 yields the
	/// region at 4. An id above every value yields a new BodyRegion, never null.
	/// </summary>
	private BodyRegion DetermineHitRegion(int regionValue)
	{
		for(int i=0; i<bodyRegions.Length; ++i)
		{
			if(regionValue <= (int)bodyRegions[i].regionColor)
				return bodyRegions[i];
		}
		return new BodyRegion();
	}

	/// <summary>
	/// Finds a body region hit by the specified ray. If no regions were
	/// affected, returns null.
	/// </summary>
	public BodyRegion FindHitLocation(Ray ray, float length = Mathf.Infinity)
	{
        bool hitSomething = false;
        float entranceHitDistance = Mathf.Infinity;
        // Casts the ray against every helper and keeps the helper whose first result is closest;
        // that helper's first and last results become the entrance and exit hits.
        for (int i = 0; i < m_CollisionHelpers.Count; ++i)
        {
            SkinnedCollisionHelper helper = m_CollisionHelpers[i];
            // Only the first query in a frame refreshes the skinned collision mesh; later rays in
            // the same frame test the already posed mesh.
            if (m_LastColliderUpdate != Time.frameCount)
                helper.UpdateCollisionMesh();

            m_RayResults.Clear();
            helper.Raycast(ray.origin, ray.direction, length, m_RayResults);
            if (m_RayResults.Count > 0)
            {
                // Strict comparison: when distances are equal, the helper that comes earlier in
                // the list wins.
                if (m_RayResults[0].distance < entranceHitDistance)
                {
                    m_EntranceHitInfo = m_RayResults[0];
                    entranceHitDistance = m_EntranceHitInfo.distance;
                    m_ExitHitInfo = m_RayResults[m_RayResults.Count - 1];
                    hitSomething = true;
                }
            }
        }
        // Recorded after the loop, so every helper gets refreshed on the first call of the frame.
        m_LastColliderUpdate = Time.frameCount;
		// DetermineHitRegion never returns null, so a null result here only means that no helper
		// reported a hit.
		if (hitSomething)
			return DetermineHitRegion(m_EntranceHitInfo.bodyId);
		return null; // Hit nothing or a region without an associated ratio
	}

	/// <summary>
	/// Returns the world-space location of the first (most superficial) 
	/// body wound. Normals may be used for blood splatters.
	/// </summary>
	public override Vector3 GetEntranceWoundLocation()
	{
		return m_EntranceHitInfo.point;
	}

	/// <summary>
	/// Returns the world-space location of the last 
	/// body wound. If there is no actual exit wound, returns a point far
	/// behind the entrance hole, or until the target's limits are exited.
	/// </summary>
	public override Vector3 GetExitWoundLocation()
	{
		// When the entrance helper reported a single hit, this equals the entrance point.
		return m_ExitHitInfo.point;
	}

	public Vector3 GetBulletHitPosition()
	{
		return m_EntranceHitInfo.point;
	}

	/// <summary>
	/// Passes true to GetWoundTransform when the ray travels along the facing direction, which
	/// means the shot comes from behind. Falls back to the owner's position when no wound transform
	/// exists.
	/// </summary>
	protected override Vector3 FindImpactPosition( Ray ray )
	{
		float dot = Vector3.Dot(transform.forward, ray.direction);
		
		Transform t = effects.GetWoundTransform(dot >= 0);

		if (t != null)
		{
			return t.position;
		}

		return Owner.transform.position;
	}

    /// <summary>
    /// Player hits use the global humanoid multiplier; all other hits take the multiplier of the
    /// Body region.
    /// </summary>
    public override float GetDefaultDamageMultiplier( bool playerHit )
    {
        float damageMult = 1.0f;
        if (playerHit)
        {
            damageMult *= ValueManager.Instance["Humanoid Damage Multiplier"];
        }
        else
        {
            BodyRegion r = Array.Find(bodyRegions, r2 => r2.regionColor == BodyRegion.BodyRegionVertexColor.Body);
			damageMult = r.damageMultiplier;
        }
        return damageMult;
    }

	/// <summary>
	/// Here the dot product compares facing with the shooter-to-owner vector, so dot &gt;= 0 again
	/// means the shooter is behind, the same choice FindImpactPosition makes.
	/// </summary>
	public override Transform GetDefaultAimTargetPosition( Vector3 shootingPosition )
	{
		// General target message:
		float dot = Vector3.Dot(Owner.transform.forward, Owner.transform.position - shootingPosition);

		Transform t = effects.GetWoundTransform(dot >= 0);

		if (t == null)
		{
			t = Owner.transform;
		}

		return t;
	}

	/// <summary>
	/// A blood effect plays only when all of these hold: blood is enabled, a TracerBulletManager
	/// exists, the hit is not a miss, damage is above zero, the attacker is neither a Projectile
	/// nor a Prop, and this is not an MPTargetController. Base handling always runs after that.
	/// </summary>
	public override void OnNPCHit(Ray ray, float damage, InteractiveObject attacker, string trigger, bool missedHit)
	{
        if (GameClient.PersistentData.PlayerProfile.Instance.bloodOn)
        {
            Vector3 impactPoint = FindImpactPosition(ray);

            if (TracerBulletManager.Instance != null)
            {
                if (!(attacker is Projectile) && !missedHit && damage > 0f && !(attacker is Prop))
                {
                    if (!(this is MPTargetController))
                        effects.TriggerBloodEffect(impactPoint);
                }
            }
        }

        base.OnNPCHit(ray, damage, attacker, trigger, missedHit);

        // A zero-damage hit still gets base handling but never sets the Hurt movement flag below.
        if (damage == 0f)
            return;

		// Humanoids will run for cover when hit
		if (Owner.Animator != null && Owner.Animator.GetBool("Hurt"))
		{
			// The Hurt movement flag is set only while the Hurt animator bool is on and the AI is
			// not in RunForCoverState.
			AIController ai = Owner.AIController;
			bool runRunForCoverState	= ai != null
										&& ((ai.CurrentState as RunForCoverState) != null);
			if (!runRunForCoverState)
			{
				PathController pathController = Owner.PathController;
				if (pathController != null)
					pathController.SetMovementData("Hurt", true);
			}
		}
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Runs only when blood is on, quality is High and the manager has a texture. Each renderer
    /// with a shared material gets its own copy with _SplaterTex bound to that texture. Copies from
    /// a previous spawn are destroyed only after the renderers point at the new ones. The texture
    /// is then cleared if it is dirty.
    /// </summary>
    private void InitBloodSplatterTexture()
    {
        if (GameClient.PersistentData.PlayerProfile.Instance.bloodOn && DeviceLODManager.Quality == DeviceQuality.High && BloodSplatManager.Instance != null)
        {
            if (BloodSplatManager.Instance.getSplatterTexture(out m_SplatterTexture))
            {

                if (m_SkinnedMeshRenderers.Length > 0)
                {
                    Material[] oldMaterials = m_InstanceMaterials;
                    m_InstanceMaterials = new Material[m_SkinnedMeshRenderers.Length];
                    for (int i = 0; i < m_SkinnedMeshRenderers.Length; ++i)
                    {
                        if (m_SkinnedMeshRenderers[i].sharedMaterial != null)
                        {
                            m_InstanceMaterials[i] = Instantiate(m_SkinnedMeshRenderers[i].sharedMaterial);
                            m_InstanceMaterials[i].hideFlags = HideFlags.DontSave; // Material cannot be destroyed immediately
                            m_InstanceMaterials[i].SetTexture("_SplaterTex", m_SplatterTexture);
                            m_SkinnedMeshRenderers[i].material = m_InstanceMaterials[i];
                        }
                    }
                    if (oldMaterials != null)
                    {
                        for (int j = 0; j < oldMaterials.Length; ++j)
                        {
                            if (oldMaterials[j] != null)
                                Destroy(oldMaterials[j]);
                        }
                    }
                }

                ClearBloodTexture();
            }
        }
    }

    /// <summary>
    /// Hands the texture back to the manager for reuse rather than destroying it, and drops the
    /// reference so Uninit will not destroy it.
    /// </summary>
    private void UninitBloodSplatterTexture()
    {
        if (m_SplatterTexture != null && BloodSplatManager.Instance != null)
        {
            BloodSplatManager.Instance.replaceSplatterTexture(m_SplatterTexture);
            m_SplatterTexture = null;
        }
    }

    /// <summary>
    /// Replays every cached splatter: paints its texcoord into the splatter texture when blood is
    /// on and a manager exists. For a hit that had a transform, it triggers TacRound effects while
    /// the AP flag is set, and otherwise blood effects outside MPTargetController. The cache is
    /// left intact.
    /// </summary>
    public void ApplyBloodSplatters()
    {
        bool isBloodOn = GameClient.PersistentData.PlayerProfile.Instance.bloodOn;
        BloodSplatManager splatManager = BloodSplatManager.Instance;
        int count = m_BloodSplatters.Count;
        if( isBloodOn && count > 0 )
        {
            // Flagged before painting so the next ClearBloodTexture resets the texture; nothing is
            // flagged when the cache is empty or blood is off.
            DirtyBloodTexture = true;
        }
        for (int i = 0; i < count; ++i)
        {
            BloodSplatterData splatter = m_BloodSplatters[i];
            if (isBloodOn && splatManager != null)
            {
                splatManager.ApplyBloodSplatter(m_SplatterTexture, splatter.texcoord);
            }
            if (splatter.transform != null)
            {
                // The effect follows the bone resolved for the stored body id; that transform may
                // be null if InitHitRegions found no bone for the region.
                Transform hit = DetermineHitRegion(splatter.bodyId).transform;
                if (ConsumableManager.Instance.AP)
                {
                    effects.TriggerTacRoundEffect(splatter.point, hit);
                }
                else if (isBloodOn && !(this is MPTargetController))
                {
                    effects.TriggerBloodEffect(splatter.point, hit, splatter.normal);
                }
            }
        }
    }

    /// <summary>
    /// Clears only when painting happened since the last clear, and relies on BloodSplatManager
    /// existing whenever the flag is set.
    /// </summary>
    public void ClearBloodTexture()
    {
        if( DirtyBloodTexture )
        {
            BloodSplatManager.Instance.ClearBloodSplatterTexture(m_SplatterTexture);
            DirtyBloodTexture = false;
        }
    }

    /// <summary>
    /// Copies the fields of the current entrance hit, so it must run after the FindHitLocation call
    /// that produced that hit.
    /// </summary>
    public void CacheBloodSplatter(SkinnedCollisionHit collisionHit)
    {
        BloodSplatterData data = new BloodSplatterData();
        data.texcoord = m_EntranceHitInfo.texcoord;
        data.point = m_EntranceHitInfo.point;
        data.normal = m_EntranceHitInfo.normal;
        data.bodyId = m_EntranceHitInfo.bodyId;
        data.transform = m_EntranceHitInfo.transform;
        m_BloodSplatters.Add(data);
    }

    public void ClearCachedBloodSplatters()
    {
        m_BloodSplatters.Clear();
    }

	public override void OnSpawn(float angle, string waypoint)
	{
		base.OnSpawn(angle, waypoint);
		
		IsHeadShot = false;

        InitBloodSplatterTexture();

        effects.Initialize(gameObject);
	}
	
	/// <summary>
	/// Returns the borrowed splatter texture, so a later spawn can acquire one again.
	/// </summary>
	public override void OnUnSpawn()
	{
		base.OnUnSpawn();

        UninitBloodSplatterTexture();

        effects.Uninitialize();
	}

	/// <summary>
	/// The rough collider is the first capsule under the Roughcollision child, else the first
	/// sphere, else the first box. Its shape sets the offset Update applies below the hips.
	/// </summary>
	public override void Init()
	{
        m_BloodSplatters = new List<BloodSplatterData>();

        HeadObject	  	       = Utils.RecursiveFind(Owner.transform, HeadNode).gameObject;

        m_CollisionHelpers = new List<SkinnedCollisionHelper>();
        GetComponentsInChildren<SkinnedCollisionHelper>(true, m_CollisionHelpers);

        var rc = Utils.RecursiveFind(transform, "Roughcollision");
        m_RoughCollision = rc.gameObject.GetComponentsInChildren<CapsuleCollider>(true)[0];
        if (m_RoughCollision != null)
        {
            CapsuleCollider col = m_RoughCollision as CapsuleCollider;
            m_RoughColliderOffset = new Vector3(0f, -col.height * 0.5f, 0f);
        }
        else
        {
            m_RoughCollision = rc.gameObject.GetComponentsInChildren<SphereCollider>(true)[0];
            if (m_RoughCollision != null)
            {
                SphereCollider col = m_RoughCollision as SphereCollider;
                m_RoughColliderOffset = new Vector3(0f, -col.radius, 0f);
            }
            else
            {
                m_RoughCollision = rc.gameObject.GetComponentsInChildren<BoxCollider>(true)[0];
                if (m_RoughCollision != null)
                {
                    BoxCollider col = m_RoughCollision as BoxCollider;
                    m_RoughColliderOffset = new Vector3(0f, -col.size.y * 0.5f, 0f);
                }
            }
        }
        // Hips bone that Update keeps the rough collider attached to.
        m_ColliderNode = Utils.RecursiveFind(gameObject.transform, "Bn_Hips");
		
		m_SkinnedMeshRenderers              = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);

		InitHitRegions();
	}

    /// <summary>
    /// Moves the rough collider to the hips each frame, shifted down by m_RoughColliderOffset; does
    /// nothing when no hips bone was found.
    /// </summary>
    void Update()
    {
        if (m_ColliderNode != null)
        {
            m_RoughCollision.transform.position = m_ColliderNode.position + m_RoughColliderOffset;
        }
    }

    /// <summary>
    /// Returns (x, height) pairs relative to the owner: index 0 at scaled head height with x 0,
    /// index 1 at two thirds of that height with x -0.25, and any other index at one third with x
    /// 0.25. Example: a head 1.8 above the owner gives heights 1.71, about 1.13 and about 0.56.
    /// </summary>
    public override Vector2 RayCollisionPoint(int index)
    {
		var head = HeadObject;
		float HeadHeight = 0;

		// The height difference between head and owner is scaled by 0.95.
		HeadHeight = (head.transform.position.y - Owner.transform.position.y) * .95f;
		
		if( index == 0 )
			return new Vector2( 0.0f, HeadHeight );
		else if( index == 1 )
			return new Vector2( -0.25f, HeadHeight*.66f );
		else
			return new Vector2( 0.25f, HeadHeight*.33f );
    }

    /// <summary>
    /// Resolves the hit region and counts a close miss when no region is hit. For a living target
    /// it computes damage as gunDamage × region multiplier × AP multiplier (when AP is on) × perk
    /// multiplier; for example 100 × 2 × 1 × 1.5 = 300. Returns true for any region hit, even on a
    /// dead target. Returns false on a miss or for an invincible onboarding multiplayer player.
    /// </summary>
    public override bool ProcessRaycastCollision(float gunDamage, Ray ray, Vector3 collisionPoint, float length = Mathf.Infinity, GameObject collider = null)
    {   
        // Set before any check, so every ShotByPlayer test later in this method passes.
        this.ShotByPlayer = true;

        // Only IsHeadShot is reset for each ray; IsLimbShot and IsBodyShot stay set from earlier
        // hits.
        IsHeadShot = false;
        HitRegion = FindHitLocation(ray, length);
        Owner.CloseMiss = (HitRegion == null);
        if (Owner.CloseMiss)
        {
            StatManager.Instance["MultiplayerCloseMisses"].count++;
        }

        if (HitRegion != null)
        {
            var hp = GetComponent<InteractiveObject>();

            if (hp.CurrentHitPoints > 0)
            {
                if (ShotByPlayer && Owner.AIController is MPPlayerAIController && MultiplayerManager.Instance != null && MultiplayerManager.Instance.Onboarding && (Owner.AIController as MPPlayerAIController).IsInvincibile())
                {
                    return false;
                }

                // Incremented before the perk multiplier is computed, so InHitStreak there already
                // counts this hit.
                bool hitStreak = Sniper.Instance.IncreaseHitStreak();

				float damageMult = HitRegion.damageMultiplier;
                if (HitRegion.regionColor == BodyRegion.BodyRegionVertexColor.Head)
				{
					IsHeadShot = true;
                    if (this.ShotByPlayer && this.Owner.AIController is MPPlayerAIController)
                    {
                        damageMult *= ValueManager.Instance["Enemy Headshot Damage Reduction Multiplier"];
                    }
				}
				else if (HitRegion.regionColor == BodyRegion.BodyRegionVertexColor.Legs ||
						 HitRegion.regionColor == BodyRegion.BodyRegionVertexColor.Arms)
				{
					IsLimbShot = true;
				}
				else if (HitRegion.regionColor == BodyRegion.BodyRegionVertexColor.Body)
				{
					IsBodyShot = true;
				}
                
                float perkMultiplier = GetPerkDamageMultiplier(IsHeadShot); //this will apply the perk multiplier of the damage
                float finalDamageAmount = gunDamage * (damageMult) * (ConsumableManager.Instance.AP ? (ConsumableManager.Instance.APDamageMultiplier) : 1f) * perkMultiplier;
                // Lethal shots skip Owner.Hit and instead mark the AI for death, using the ray
                // direction and the distance from the ray origin to the entrance point.
                bool willKill = finalDamageAmount >= hp.CurrentHitPoints;

				string trigger = string.Empty;

                if (willKill)
                {
                    Owner.AIController.MarkForDeath(ray.direction, (ray.origin - m_EntranceHitInfo.point).magnitude);

                    if (!alreadyShot)
                    {
                        if (MultiplayerManager.Instance == null)
                        {
                            // Substring(0, 3) needs a mark name of at least three characters.
                            GameClient.Analytics.AnalyticsManager.valueStore.OnTargetKilled(Owner.MarkingController.MarkName.ToString().Substring(0, 3) + ":" + Owner.name, true);

                        }
                        alreadyShot = true;
                    }
                }
                else
                {
					PathController path = Owner.PathController;
                    // Leg hits outside multiplayer use OnLegHit, count a limb shot and make the
                    // path limp; every other non-lethal hit uses OnHit.
                    if (HitRegion.regionColor == BodyRegion.BodyRegionVertexColor.Legs && MultiplayerManager.Instance == null)
					{
						trigger ="OnLegHit";

                        StatManager.Instance["LimbShots"].count++;
						if( path != null )
						{
							path.Limping = true;
						}
					}
					else
					{
						trigger ="OnHit";
					}

					Owner.Hit(finalDamageAmount, null, ray, trigger, Sniper.Instance.SniperGun.ServerData.Automatic, false, true);
                }

                // Cached for both lethal and non-lethal hits, and painted later by
                // ApplyBloodSplatters.
                CacheBloodSplatter(m_EntranceHitInfo);
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns 1 outside multiplayer. Otherwise it multiplies factors for a critical head shot, for
    /// armor (when that modifier exists) or its absence, for a marked target and for an active
    /// streak. Each factor other than 1 posts a perk feed entry showing factor − 1. Example: crit
    /// 1.5 and anti-personnel 1.2 give 1.8.
    /// </summary>
    float GetPerkDamageMultiplier(bool criticalHit)
    {
        float dmgMultiplier = 1.0f;
        if(MultiplayerManager.Instance != null) //only in MP currently
        {
            float critMultiplier;
            if(criticalHit)
            {
                critMultiplier = ValueManager.Instance["Critical Hit Multiplier"];
                dmgMultiplier *= critMultiplier;
                if (critMultiplier != 1f)
                {
                    UIManager.Instance.AddGunPerkFeed(HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[1771: CRIT]", 0, int.MaxValue), critMultiplier - 1f);
                }
            }
            // Sniper kit 1: Check whether the target is armored
            UnitIdentityStats uis = Owner.GetComponent<UnitIdentityStats>();
            if(uis != null)
            {
                float multiplier = 1.0f;
                if( uis.IsArmored() )
                {
                    if (ValueManager.Instance.HasGetModifier("Anti-Armor Damage Multiplier"))
                    {
                        multiplier = ValueManager.Instance["Anti-Armor Damage Multiplier"];
                        if (multiplier != 1f)
                        {
                            UIManager.Instance.AddGunPerkFeed(HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[1772: ANTI-ARMOR]", 0, int.MaxValue), multiplier - 1f);
                        }
                    }
                }
                else
                {
                    multiplier = ValueManager.Instance["Anti-Personnel Damage Multiplier"];
                    if (multiplier != 1f)
                    {
                        UIManager.Instance.AddGunPerkFeed(HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[1773: ANTI-PERSONNEL]", 0, int.MaxValue), multiplier - 1f);
                    }
                }
                dmgMultiplier *= multiplier;
            }
            // Sniper kit 1: if this target is marked, apply modifier
            if( Owner.Marked() )
            {
                float multiplier = ValueManager.Instance["Marked Target Damage Multiplier"];
                dmgMultiplier *= multiplier;
                if (multiplier != 1f)
                {
                    UIManager.Instance.AddGunPerkFeed(HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[1774: MARKED]", 0, int.MaxValue), multiplier - 1f);
                }
            }
            // Sniper kit 2: if player has sequential hits, apply modifier
            if( ValueManager.Instance.HasGetModifier("Streak Damage Multiplier") )
            {
                if (Sniper.Instance.InHitStreak())
                {
                    float multiplier = ValueManager.Instance["Streak Damage Multiplier"];
                    if (multiplier != 1f)
                    {
                        UIManager.Instance.AddGunPerkFeed(HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[1775: STREAK]", 0, int.MaxValue), multiplier - 1f);
                    }
                    dmgMultiplier *= multiplier;
                }
                else
                {
                    // Without an active streak no damage factor is applied; the feed shows the
                    // current streak count against the threshold.
                    UIManager.Instance.AddGunPerkFeed(HfxLocalization.TextLocalizationHelper.ExpandLocPlaceholders("$[1775: STREAK]", 0, int.MaxValue) + Sniper.Instance.GetHitStreak() + " /" + Sniper.Instance.HitStreakThrehold);
                }
            }
        }
        return dmgMultiplier;
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Base tick runs first, then effects tick when effects are assigned.
    /// </summary>
    public override void Tick()
    {
        base.Tick();

		if (m_Effects != null)
		{
			m_Effects.Tick();
		}
    }

    #endregion
}

/*
 * Base type for anything that can be hit, killed, spawned and synced over the network. Init caches
 * the controllers on this GameObject, the Animator on a direct child and every IOComponent in the
 * hierarchy. After that, Unity's Update, LateUpdate and FixedUpdate drive the animator speed, Tick
 * and FixedTick. Spawn, unspawn, hit, death and uninit events go out to the cached components in
 * list order. Ticks reach a component only while CurrentHitPoints is above zero, unless that
 * component is AlwaysActive. HitPoints is the configured maximum, CurrentHitPoints drives death
 * and the meter, and LocalHitPoints is the value sent by Serialize. Serialize and the static
 * Deserialize share one fixed field order, which subclasses extend only through the extra-data
 * hooks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using GameClient;
using GameClient.PersistentData;

public class InteractiveObject : MonoBehaviour
{
    // CACHE
    [Tooltip("Leave empty if no model associated to the data object")]
    public string ModelBundle;
    [Tooltip("OBSOLETE")]
    public string ModelPath;

    /// <summary>
    /// Filled by Init from every IOComponent in the hierarchy, inactive ones included. Uninit sets
    /// it to null, which makes the null-checked loops skip.
    /// </summary>
    private List<IOComponent> Components;

    // HIDDEN
    [HideInInspector]
    public Animator Animator;

    // PUBLIC VARIABLES
    [Tooltip("Is dangerous for you or your squad")]
    public bool Hostile;
    public AIArchetype Archetype;
    [Tooltip("Damage it can sustain before dying. NPC fight uses a percentage, so it's only relevent for player damage.")]
    public float HitPoints;
    [NonSerialized]
    public float BaseHitPoints; // HitPoints as loaded, before the mission's HP multiplier
    [Tooltip("Exposed for debug. Don't change value.")]
    public float CurrentHitPoints; // exposed for debug. Don't change value.

#region Multiplayer
    [Tooltip("Multiplayer HP value until next update")]
    public float LocalHitPoints; //Multiplayer HP value until next update
#endregion
    
    [Tooltip("Shield HP value")]
    public float ShieldHitPoint; // Shield HP value
    
    /// <summary>
    /// Index into UIManager's CharacterUIPool; zero or more means a meter is registered, and
    /// KillOnHit clears it back to -1.
    /// </summary>
    [HideInInspector]
    public int UIIndex; // Inited to -1 invalid id
    
    [Tooltip("This variable will prevent the object from fighting")]
    public bool AimOnly; // This variable will prevent the object from fighting
    [Tooltip("This allows the friendly unit to be shot by the player")]
    public bool FriendlyFireVulnerability;
    [HideInInspector]
    public InteractiveObject KilledBy;
    
    [HideInInspector]
    public int DeploymentIndex; // For multiplayer, tells which card/map unit this is

#region Hit Confirm FX
    private bool m_CloseMiss;
    /// <summary>
    /// Setting true stamps LastFrameShotAt with the current frame; setting false leaves the stamp
    /// alone.
    /// </summary>
    public bool CloseMiss 
    { 
        get {return m_CloseMiss;}
        set {
            m_CloseMiss = value;
            if(m_CloseMiss) LastFrameShotAt = Time.frameCount;
        }
    }
    /// <summary>
    /// Frame of the latest close miss or sniper hit (a null attacker in Hit); zero after Init.
    /// </summary>
    public int LastFrameShotAt {get; private set;}
    [NonSerialized]
    public int LastFrameGlinted = 0;
    /// <summary>
    /// Returns whether a close miss was pending and clears it, so a pending close miss is reported
    /// once.
    /// </summary>
    public bool ResetCloseMiss() { bool wasCloseMiss = CloseMiss;   CloseMiss = false;  return wasCloseMiss; }
#endregion

    [HideInInspector]
    public string Name;

    public float ModelScale = 1;

    private Card DeploymentCard;
    [HideInInspector]
    public bool IsSubCard;
    
    [HideInInspector]
    public int RandomSeed;

    [Tooltip("True for any unit that can be spawned via cards. False for mines, props, etc.")]
    public bool IsPvpUnit; // True for any unit that can be spawned via cards. False for mines, props, etc.

    [HideInInspector]
    public float HealthModifier;
    [HideInInspector]
    public string ModelKey;


    [Tooltip("This variable is used to stop the character reloading")]
    public bool useUpperBodyAnimLayer = true; // This variable is used to stop the character reloading
    
    public AIController AIController { get; private set; } 
    public CombatController CombatController { get; private set; } 
    public PathController PathController { get; private set; }
    public AlertnessController AlertnessController { get; private set; }
    public TargetController TargetController { get; private set; }
    public MarkingController MarkingController { get; private set; }
    
    public string GoldenBulletTag = "Default";

    /// <summary>
    /// False when Init found no MarkingController on this GameObject.
    /// </summary>
    public bool Marked()
    {
        MarkingController marking = MarkingController;
        return marking != null && marking.Marked;
    }

    // PUBLIC MEMBERS
    public virtual void Init()
    {
        // These lookups cover this GameObject only, so any controller may be null and callers
        // check before use.
        AIController = GetComponent<AIController>();
        CombatController = GetComponent<CombatController>();
        PathController = GetComponent<PathController>();
        AlertnessController = GetComponent<AlertnessController>();
        TargetController = GetComponent<TargetController>();
        MarkingController = GetComponent<MarkingController>();

        // The true argument includes inactive children, so components on disabled child objects
        // still get an Owner and Init.
        IOComponent[] components = gameObject.GetComponentsInChildren<IOComponent>(true);
        Animator[] animators = gameObject.GetComponentsInChildren<Animator>(true);
        for (int n = 0; n < animators.Length; n++)
        {
            // Only an Animator on a direct child is taken. If several match, the last one in the
            // array wins; with none, the field keeps its previous value.
            if(animators[n].transform.parent == this.transform)
            {
                Animator = animators[n];
            }
        }

        CurrentHitPoints = LocalHitPoints = HitPoints;
        BaseHitPoints = HitPoints;
        
        Components = new List<IOComponent>(components);
        for (int n = 0; n < Components.Count; n++)
        {
            // Owner is assigned before Init so each component can reach this object during its own
            // setup.
            Components[n].Owner = this;
            Components[n].Init();
        }

        UIIndex = -1;
        LastFrameShotAt = 0;
        LastFrameGlinted = 0;
    }

    public virtual void OnSpawn(float angle, string waypoint)
    {
        // Refills health and clears the previous killer and close-miss state, so a reused instance
        // starts fresh.
        CurrentHitPoints = LocalHitPoints = HitPoints;
        KilledBy = null;
        CloseMiss = false;

        // The waypoint is reserved only when waypoint locking is on and this object has a
        // PathController.
        if(PathController != null && WaypointManager.Instance.EnableWaypointLock)
        {
            PathController.SetBusyWaypoint(waypoint, true);
        }

        if(Components != null)
            for (int n = 0; n < Components.Count; n++)
                Components[n].OnSpawn(angle, waypoint);
    }
    public virtual void OnUnSpawn()
    {
        if (Components != null)
            for (int n = 0; n < Components.Count; n++)
                Components[n].OnUnSpawn();
    }

    public void SetAnimatorTrigger(string trigger)
    {
        if (Animator != null)
            Animator.SetTrigger(trigger);
    }

    public void ResetContextual()
    {
        // Value 4 is left in place; any other PlayContextual value is set back to 0.
        if (Animator != null && Animator.GetInteger("PlayContextual") != 4) // Don't reset stun!
            Animator.SetInteger("PlayContextual", 0);
    }

    public void SetAnimatorValue(string parameterName, int value)
    {
        if (Animator != null)
            Animator.SetInteger(parameterName, value);
    }

    public void SetAnimatorValue(string parameterName, float value)
    {
        if (Animator != null)
            Animator.SetFloat(parameterName, value);
    }

    public void SetAnimatorValue(string parameterName, bool value)
    {
        if (Animator != null)
            Animator.SetBool(parameterName, value); ;
    }

    public virtual void OnDeath()
    {
        if (Components != null)
            for ( int n = 0; n < Components.Count; n++ )
                Components[n].OnDeath();
    }

    // UNITY MEMBERS
    void Update()
    {
        // Animations follow the script's game speed every frame, except on the sniper's own
        // object.
        if (Animator != null && gameObject != Sniper.Instance.gameObject && ScriptManager.Instance != null)
            Animator.speed = ScriptManager.Instance.GameSpeed;
    }

    /// <summary>
    /// Component Tick runs in LateUpdate, after every Update of this frame has run.
    /// </summary>
    private void LateUpdate()
    {
        Tick();
    }

    private void FixedUpdate()
    {
        FixedTick();
    }

    /// <summary>
    /// Dead objects stop fixed-ticking their components, except components flagged AlwaysActive.
    /// </summary>
    protected virtual void FixedTick()
    {
        if (Components != null)
            for (int n = 0; n < Components.Count; n++)
                if (CurrentHitPoints > 0 || Components[n].AlwaysActive)
                    Components[n].FixedTick();
    }

    public virtual void Uninit()
    {
        if (Components != null)
        {
            // Components is nulled after uninit, so later ticks and events do nothing until Init
            // runs again.
            for (int n = 0; n < Components.Count; n++)
                Components[n].Uninit();
            Components = null;
        }
    }

    // PROTECTED MEMBERS
    protected virtual void Tick()
    {
        // Same alive-or-AlwaysActive rule as FixedTick.
        if (Components != null)
        {
            for (int n = 0; n < Components.Count; n++)
                if (CurrentHitPoints > 0 || Components[n].AlwaysActive)
                    Components[n].Tick();
        }
    }

    public virtual void Hit(float damage, InteractiveObject attacker, Ray ray, string trigger = "", bool glancingHit = false, bool missedHit = false, bool instantUpdate = true)
    {
        // Set on every hit, so it holds the latest attacker even when this hit does not kill.
        KilledBy = attacker;

        if (PlayerProfile.Instance.cheat.godMode == true)
            damage = 0; //For testing purposes.
        
        var targetController = TargetController;
        if (targetController != null)
        {
            // A null attacker is the sniper's shot; the frame is stamped the same way a close miss
            // is.
            if (attacker == null)
            {
                targetController.OnSniperHit(damage, trigger, ray);
                LastFrameShotAt = Time.frameCount;
            }
            else
            {
                targetController.OnNPCHit(ray, damage, attacker, trigger, missedHit);
            }
        }

        // handle animation and particle effects
        if (Components != null)
        {
            for (int n = 0; n < Components.Count; n++)
            {
                // Components run before health changes, so they see the pre-hit CurrentHitPoints.
                Components[n].OnHit(damage, attacker, ray, trigger, glancingHit, missedHit, instantUpdate);
            }
        }

        // Objects with a PlayerTargetController skip this health bookkeeping here.
        if (!(targetController is PlayerTargetController))
        {
            // Example: CurrentHitPoints 100, damage 30, instantUpdate false. LocalHitPoints drops
            // to 70, while CurrentHitPoints stays 100 until Deserialize copies the received
            // LocalHitPoints over it.
            if (CurrentHitPoints > 0)
            {
                LocalHitPoints -= damage;
                
                if(instantUpdate)
                    CurrentHitPoints -= damage;

                // Death fires on the hit that crosses zero, because the outer check rejects
                // objects already at zero or below.
                if (CurrentHitPoints <= 0) //needs to die
                    KillOnHit(attacker);
            }

            //Always ping the health meter if the NPC survives
            if (instantUpdate && UIIndex >= 0 && CurrentHitPoints > 0)
                PingHealthMeter();
        }
    }

    public virtual void ActivateInstance()
    {
        UIIndex = -1;

        // Only hostile, markable objects get a red meter; all others keep -1.
        if (Hostile && MarkingController != null)
            UIIndex = UIManager.Instance.Register(this, 
                UIManager.Instance.RedMeterColor, true);
    }

    public void SetDeploymentCard(Card card, bool isSubCard = false)
    {
        DeploymentCard = card;
        IsSubCard = isSubCard;
    }

    public Card GetDeploymentCard()
    {
        return DeploymentCard;
    }

    public Sprite GetDeploymentPicture()
    {
        if (DeploymentCard != null)
            return DeploymentCard.GetDeploymentPicture();
        else return null;
    }

    public void PingHealthMeter()
    {
        // Does nothing while unregistered or dead.
        if (UIIndex >= 0 && CurrentHitPoints > 0)
            UIManager.Instance.CharacterUIPool[UIIndex].ShowMeter(CurrentHitPoints);
    }

    public virtual void KillOnHit(InteractiveObject attacker)
    {
        // Runs the component death handlers, then unregisters the meter and marks the index
        // invalid.
        OnDeath();
        
        if(UIIndex >= 0)
        {
            UIManager.Instance.Unregister(UIIndex);
            UIIndex = -1;
        }
    }

    public void AddHitPoint(float HPGained)
    {
        // Writes only LocalHitPoints, starting from CurrentHitPoints and capped at maximum plus
        // shield. With CurrentHitPoints 80, gain 50, HitPoints 100 and ShieldHitPoint 20, the
        // result is min(130, 120) = 120.
        LocalHitPoints = Math.Min(CurrentHitPoints + HPGained, HitPoints + ShieldHitPoint);
    }

    // PROTECTED MEMBERS
    protected virtual void SerializeExtraData() { }
    protected virtual void DeserializeExtraData() { }

    // PUBLIC MEMBERS
    public byte[] Serialize()
    {
        // Objects without a multiplayer AI controller send -1 for team and card index and false
        // for both flags.
        int team = -1;
        int cardIndex = -1;
        MPBaseAIController ai = AIController as MPBaseAIController;
        bool isProjectile = false;
        bool isSubCard = false;
        if (ai != null)
        {
            team = ai.Team;
            cardIndex = DeploymentIndex;
            isProjectile = this is Projectile;
            isSubCard = IsSubCard;
        }
        
        // Starts a new buffer. The Add order below is the wire format and must match the Extract
        // order in Deserialize.
        PhotonHelper.Serialize();
        PhotonHelper.Add(team);
        PhotonHelper.Add(cardIndex);
        PhotonHelper.Add(isProjectile);
        PhotonHelper.Add(isSubCard);
        PhotonHelper.Add(Name);
        PhotonHelper.Add(RandomSeed);
        PhotonHelper.Add(HealthModifier);
        PhotonHelper.Add(ModelKey);
        PhotonHelper.Add(LocalHitPoints);
               
        PhotonHelper.Add(transform.position);
        PhotonHelper.Add(transform.eulerAngles);

        SerializeExtraData();

        // Needs Init to have run and Uninit not to have run since, because Components is used here
        // without a null check.
        for( int i = 0; i < Components.Count; ++i )
        {
            Components[i].Serialize();
        }

        return PhotonHelper.GetSerializedData();
    }

    public static InteractiveObject Deserialize(byte[] data)
    {
        // Reads one record written by Serialize, finds or creates the instance it names, then
        // applies its health, pose, extra data and component data.
        int team = -1;
        int cardOrSpawnPoint = -1;
        bool isProjectile = false;
        bool isSubCard = false;
        string name = string.Empty;
        string modelKey = string.Empty;
        float healthModifier = 1.0f;
        int randomSeed = 0;
        PhotonHelper.Deserialize(data);
        PhotonHelper.Extract(out team);
        PhotonHelper.Extract(out cardOrSpawnPoint);
        PhotonHelper.Extract(out isProjectile);
        PhotonHelper.Extract(out isSubCard);
        PhotonHelper.Extract(out name);
        PhotonHelper.Extract(out randomSeed);
        PhotonHelper.Extract(out healthModifier);
        PhotonHelper.Extract(out modelKey);

        InteractiveObject io = null;
        // An unknown name is spawned locally at the origin first. PVP units also take their
        // movement type from the card at index cardOrSpawnPoint in that team's deck.
        if (!ScriptManager.Instance.SpawnedInstances.ContainsKey(name))
        {
            MultiplayerMission.SingletonInstance.SpawnProp(name, modelKey, Vector3.zero, 0f, -90f);
            io = ScriptManager.Instance.SpawnedInstances[name];
            io.Name = name;
            if (io.IsPvpUnit)
            {
                string coverType = "NO_COVER";
                string movementType = (MultiplayerManager.Instance.decks[team].deck[cardOrSpawnPoint].baseCard.ServerData as UnitCardServerData).MovementType;
                MultiplayerMission.SingletonInstance.InitUnitType(team, cardOrSpawnPoint, name, coverType, 0.0f, coverType, movementType, 
                                                                    randomSeed, healthModifier,  false);
            }
        }
        else
        {
            io = ScriptManager.Instance.SpawnedInstances[name];
            io.Name = name;
        }

#region Health, Position and rotation
        MultiplayerManager.Instance.AcknowledgeInstance(name);
        // The health held before the update lets the alive-to-dead transition trigger KillOnHit
        // once, even when repeated updates report zero.
        float LocalHitPoints_dummy = io.LocalHitPoints;
        PhotonHelper.Extract(out io.LocalHitPoints);
        io.CurrentHitPoints = io.LocalHitPoints;

        if(LocalHitPoints_dummy > 0.0f && io.CurrentHitPoints <= 0.0f)
            io.KillOnHit(null);

        // Position and rotation are always extracted to keep the stream aligned, but applied only
        // while alive, so a dead object stays where it died.
        Vector3 position;
        PhotonHelper.Extract(out position);
        if(io.CurrentHitPoints > 0)
            io.transform.position = position;

        Vector3 rotation;
        PhotonHelper.Extract(out rotation);
        if(io.CurrentHitPoints > 0)
            io.transform.eulerAngles = rotation;
#endregion
        
        io.DeserializeExtraData();

        for( int i = 0; i < io.Components.Count; ++i )
        {
            io.Components[i].Deserialize();
        }

        return io;
    }
}

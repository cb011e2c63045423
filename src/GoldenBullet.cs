/*
 * Runs a singleton slow-motion bullet sequence. Activate picks the intro, follow and end phases
 * from the gun type, the shot length and the last target's tag, then hides the HUD and switches to
 * the golden bullet camera. It also creates one BulletInfo per end point, with index 0 as the main
 * bullet, parents the camera manager to that bullet, and enables this object so Update starts.
 * Each Update advances every visible bullet along its line, raycasts the travelled path to kill
 * interactive objects, forwards the frame to the bullet events manager chosen in OnFlowEvent, and
 * runs the current phase, stepping through Intro, Follow, End and then null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class GoldenBullet : MonoBehaviour, ISingleton
{
    /// <summary>
    /// Layer masks that are ORed together for the hit test in Update.
    /// </summary>
    public const int k_CharacterLayers = 512;
    public const int k_InteractiveObjectsLayers = 0x20000;

    /// <summary>
    /// State of one flying bullet; its position is the point on the From-to-To line at
    /// BulletDistance out of FullDistance. The constructor copies the points, places the model at
    /// From facing To, and activates it.
    /// </summary>
    public class BulletInfo
    {
        public Vector3 From;
        public Vector3 To;
        public Vector3 Exit;

        public GameObject BulletModel;
        public float FullDistance;
        public float PreviousBulletDistance;
        public float BulletDistance;

        public BulletInfo(GameObject model, Vector3 from, Vector3 to, Vector3 exit)
        {
            From = new Vector3(from.x, from.y, from.z);
            To = new Vector3(to.x, to.y, to.z);
            Exit = new Vector3(exit.x, exit.y, exit.z);
            BulletModel = model;
            FullDistance = (To - From).magnitude;
            PreviousBulletDistance = 0;
            BulletDistance = 0;
            BulletModel.transform.position = From;
            BulletModel.transform.rotation = Quaternion.LookRotation(To - From);
            BulletModel.SetActive(true);
        }
    }

    private List<BulletInfo> m_ActiveBullets;

    /// <summary>
    /// Index 0 holds the bullet that Activate builds from its from and to arguments; this accessor
    /// and the ones below need Activate to have run first.
    /// </summary>
    public BulletInfo MainBullet()
    {
        return m_ActiveBullets[0];
    }


    public bool DebugRepeat = false; 


    [System.Serializable]
    public class IntroPhaseSelector
    {
        public Gun.GunType weaponType;
        public IntroPhase introPhase;
    }
    [System.Serializable]
    public class FollowPhaseSelector
    {
        public float distance;
        public FollowPhase followPhase;
    }
    [System.Serializable]
    public class EndPhaseSelector
    {
        public float distance;
        public string tag;
        public EndPhase endPhase;
    }
    /// <summary>
    /// SelectPhases scans each list in full and the last matching entry wins. For example, follow
    /// entries at 0, 50 and 100 with a 75-unit shot set Follow to the 0 entry, then to the 50
    /// entry, and skip the 100 entry. When nothing matches, the field keeps its previous value.
    /// </summary>
    public List<IntroPhaseSelector> IntroPhases;
    public List<FollowPhaseSelector> FollowPhases;
    public List<EndPhaseSelector> EndPhases;

    /// <summary>
    /// When true, Activate skips SelectPhases and uses the Intro, Follow and End fields as
    /// assigned.
    /// </summary>
    [Tooltip("Enable this to prevent the selectors from overriding ")]
    public bool ForceDebugPhases = false;
    public IntroPhase Intro;
    public FollowPhase Follow;
    public EndPhase End;
    /// <summary>
    /// One flag per entry in Targets, set once that target has been killed during this sequence.
    /// </summary>
    private bool[] HitTarget;



    [Tooltip("Actual camera replacement")]
    public Camera SlowMoCamera;

    [Tooltip("FOV at which the sequence starts")]
    public float InitialFOV;
    [Tooltip("GameSpeed at which the sequence starts")]
    public float InitialGameSpeed;

    [Tooltip("Bullet axis rotation")]
    public float RotationSpeed; 


    [HideInInspector]
    public InteractiveObject Target;
    private InteractiveObject[] Targets;
    [HideInInspector]
    public bool ReverseCam;

    public float BulletDistance()
    {
        return m_ActiveBullets[0].BulletDistance;
    }
    public float FullDistance()
    {
        return m_ActiveBullets[0].FullDistance;
    }
    public float PreviousBulletDistance()
    {
        return m_ActiveBullets[0].PreviousBulletDistance;
    }

    public Vector3 from()
    {
        return m_ActiveBullets[0].From;
    }
    public Vector3 to()
    {
        return m_ActiveBullets[0].To;
    }
    public Vector3 exit()
    {
        return m_ActiveBullets[0].Exit;
    }


    public GameObject Model;
    public GameObject RifleBullet;
    public List<GameObject> ShotgunShells;

    [Tooltip("Debug Helper - don't edit")]
    public float CurrentBulletVelocity;
    [Tooltip("Debug Helper - don't edit")]
    public float CurrentBulletVelocityMultiplier;
    [Tooltip("Debug Helper - don't edit")]
    public float CurrentFOV;

    private GoldenBulletPhase m_CurrentPhase;
    private List<Vector3> m_BulletEndPoints;
    #region Instance


    private static GoldenBullet _Instance;

    public static GoldenBullet Instance
    {
        get
        {
            return _Instance;
        }
    }

    #endregion

    [FormerlySerializedAs("bulletEvents")]
    public BulletEventsManager sniperRifleBulletEvents;
    public BulletEventsManager assaultRifleBulletEvents;
    public BulletEventsManager shotgunBulletEvents;
    private BulletEventsManager m_BulletEventsManager;

    private void Awake()
    {
        _Instance = this;
        SingletonList.Add(_Instance);
        // Starts inactive so that Update does not run before Activate has built the bullet list.
        gameObject.SetActive(false);

        FlowManager.Register(OnFlowEvent, 0);
    }

    private void OnDestroy()
    {
        Destroy();
        FlowManager.Unregister(OnFlowEvent);
        if (m_BulletEventsManager != null)
        {
            m_BulletEventsManager.Cleanup();
        }
    }

    public void Destroy()
    {
        SingletonList.Remove(_Instance);
        _Instance = null;
    }

    private void OnFlowEvent(FlowEvent onEvent)
    {
        // Assault and shotgun guns get their own events manager, and every other gun type uses the
        // sniper one. The chosen manager is reset against this instance; Update calls it, so this
        // event must arrive before the first sequence.
        if (onEvent == FlowEvent.OnGunSpawned)
        {
            Gun.GunType type = Sniper.Instance.SniperGun.Type;
            if (type == Gun.GunType.Assault)
            {
                m_BulletEventsManager = assaultRifleBulletEvents;
            }
            else if (type == Gun.GunType.Shotgun)
            {
                m_BulletEventsManager = shotgunBulletEvents;
            }
            else
            {
                m_BulletEventsManager = sniperRifleBulletEvents; 
            }

            m_BulletEventsManager.Reset(this);
        }
    }


    private void SelectPhases(Gun.GunType gunType, float distance, string tag)
    {
        for (int i = 0; i < IntroPhases.Count; ++i)
        {
            if(IntroPhases[i].weaponType == gunType)
            {
                Intro = IntroPhases[i].introPhase;
            }
        }

        for (int i = 0; i < FollowPhases.Count; ++i)
        {
            if (FollowPhases[i].distance <= distance)
            {
                Follow = FollowPhases[i].followPhase;
            }
        }

        for (int i = 0; i < EndPhases.Count; ++i)
        {
            if (EndPhases[i].tag == tag &&
                EndPhases[i].distance <= distance)
            {
                End = EndPhases[i].endPhase;
            }
        }
    }


    public void Activate(Vector3 from, Vector3 to, 
        Vector3 exit, InteractiveObject[] targets, 
        bool reverseCam, List<Vector3> bulletEndPoints)
    {
        UIManager.Instance.HideFeed();

        if (!ForceDebugPhases)
        {
            // The shot length is the From-to-To distance, and the end phase is keyed by the tag of
            // the last target.
            SelectPhases(Sniper.Instance.SniperGun.Type, (to - from).magnitude, targets.Last().GoldenBulletTag);
        }
        Target = targets.Last();
        Targets = targets;
        m_BulletEndPoints = bulletEndPoints;

        ReverseCam = reverseCam;
        // Selection happens before this point because IntroPhase.InitPhase reads its camera pose
        // from the Follow phase.
        m_CurrentPhase = Intro;
        m_CurrentPhase.InitPhase();


        CurrentFOV = InitialFOV;
        CameraManager.Instance.SwitchToCamera(GoldenBulletCameraCollection.uid);
        CurrentBulletVelocity = 0;
        CurrentBulletVelocityMultiplier = 1f;

        UIManager.Instance.HUD.SetActive(false);
         EffectsUIManager.Instance.uiBloodSplats.gameObject.SetActive(false);

        OnboardingController.Enabled = false;


        HitTarget = new bool[targets.Length];
        for (int i = 0; i < HitTarget.Length; ++i)
        {
            HitTarget[i] = false;
        }

        gameObject.SetActive(true);

        m_ActiveBullets = new List<BulletInfo>();

        BulletInfo info;
        if (Sniper.Instance.SniperGun.Type == Gun.GunType.Shotgun)
        {
            info = new BulletInfo(ShotgunShells[0], from, to, exit);
        }
        else
        {
            info = new BulletInfo(RifleBullet, from, to, exit);
        }
        m_ActiveBullets.Add(info);

        // Extra end points become additional shells: end point i uses ShotgunShells[i] with no
        // exit point, while end point 0 is covered by the main bullet aimed at to. ShotgunShells
        // therefore needs at least as many entries as bulletEndPoints.
        if (m_BulletEndPoints.Count > 1)
        {
            for (int i = 1; i < m_BulletEndPoints.Count; ++i)
            {
                info = new BulletInfo(ShotgunShells[i], from, m_BulletEndPoints[i], Vector3.zero);
                m_ActiveBullets.Add(info);
            }
        }

        // The camera manager becomes a child of the main bullet with worldPositionStays set to
        // false, so it keeps its current local pose relative to the bullet.
        CameraManager.Instance.transform.SetParent(m_ActiveBullets[0].BulletModel.transform, false);
        ScriptManager.Instance.GameSpeed = InitialGameSpeed;
    }

    public void Deactivate()
    {

    }

    void MoveBullet(int i)
    {
        if (m_ActiveBullets.Count >= i - 1)
        {
            BulletInfo info = m_ActiveBullets[i];
            info.PreviousBulletDistance = info.BulletDistance;
            // Distance grows by the phase-driven velocity, scaled by the multiplier, over this
            // frame's scaled time.
            info.BulletDistance += CurrentBulletVelocity * Time.deltaTime * CurrentBulletVelocityMultiplier;
            // Until the End phase runs, every bullet is held short of the main bullet's full
            // distance by End.EndTriggerDistance. For example, with a full distance of 100 and a
            // trigger distance of 5, the bullet stops at 95 and waits.
            if (m_CurrentPhase != End && info.BulletDistance > FullDistance() - End.EndTriggerDistance)
            {
                info.BulletDistance = FullDistance() - End.EndTriggerDistance;
            }


            float currentDistancePct = info.BulletDistance / info.FullDistance;
            // Vector3.Lerp clamps the fraction to the range 0 to 1, so any distance past
            // FullDistance leaves the model exactly at To, and the arrival check in Update relies
            // on this.
            Vector3 bulletPos = Vector3.Lerp(info.From, info.To, currentDistancePct);

            info.BulletModel.transform.position = bulletPos;
        }
    }

    void Update()
    {
        BulletInfo info;
        for (int i = 0; i < m_ActiveBullets.Count; ++i)
        {
            info = m_ActiveBullets[i];
            // A disabled renderer marks a bullet as finished, so it is neither moved nor tested
            // again.
            if (info.BulletModel.GetComponentInChildren<MeshRenderer>().enabled)
            {
                MoveBullet(i);
                if (info.BulletModel.activeInHierarchy)
                {
                    Ray shootRay = new Ray(info.From, info.To - info.From);
                    // The ray always starts at From and covers the whole travelled path plus 0.05,
                    // so objects already passed are found again each frame. Only objects with hit
                    // points above 0 are handled below.
                    float distanceToImpact = (info.BulletModel.transform.position - info.From).magnitude + 0.05f;

                    RaycastHit[] raycastHits = Physics.RaycastAll(shootRay, distanceToImpact, k_CharacterLayers | k_InteractiveObjectsLayers);
                    for (int j = 0; j < raycastHits.Length; j++)
                    {
                        InteractiveObject io = raycastHits[j].collider.GetComponentInParent<InteractiveObject>();

                        if (io != null && io.CurrentHitPoints > 0)
                        {
                            // The target controller decides whether this collider can be damaged;
                            // the golden bullet sound stops on any hit on a living object, even
                            // when it cannot be damaged.
                            bool canDamageObject = io.TargetController.ProcessRaycastCollision(Sniper.Instance.GunStats.Damage, shootRay, Vector3.zero, distanceToImpact, raycastHits[j].collider.gameObject);

                            AudioManager.Instance.StopSound("Golden Bullet");
                            if (canDamageObject)
                            {
                                for (int k = 0; k < Targets.Length; ++k)
                                {
                                    if (io == Targets[k])
                                    {
                                        HitTarget[k] = true;
                                    }
                                }

                                // Passing CurrentHitPoints as the damage deals all remaining hit
                                // points.
                                io.Hit(io.CurrentHitPoints, null, shootRay, string.Empty, false, false, true);

                                // Reaching the chosen target finishes this bullet at once: it is
                                // hidden and its distance is set to full.
                                if (io == Target)
                                {
                                    info.BulletModel.GetComponentInChildren<MeshRenderer>().enabled = false;
                                    info.BulletDistance = info.FullDistance;
                                }


                                if ((io.TargetController is HumanoidTargetController))
                                {
                                    (io.TargetController as HumanoidTargetController).ApplyBloodSplatters();
                                    (io.TargetController as HumanoidTargetController).ClearCachedBloodSplatters();
                                }

                                // With DebugRepeat on, only the first damaging hit of this bullet
                                // is handled in a frame.
                                if (DebugRepeat)
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // Exact equality holds once the clamped Lerp has placed the model at To.
                    if (info.BulletModel.transform.position == info.To) 
                    {
                        info.BulletModel.GetComponentInChildren<MeshRenderer>().enabled = false;
                        info.BulletDistance = info.FullDistance;
                        // When the main bullet arrives, every target not yet registered is killed
                        // anyway, so every target dies.
                        for (int j = 0; j < HitTarget.Length; ++j)
                        {
                            // Only the arrival of the main bullet (i == 0) forces the remaining
                            // kills, and it uses that bullet's ray; other shells simply stop when
                            // they arrive.
                            if (i == 0 && !HitTarget[j])
                            {
                                Targets[j].Hit(Targets[j].CurrentHitPoints, null, shootRay, string.Empty, false, false, true);
                                HitTarget[j] = true;
                            }
                        }
                    }

                    // The child named RotatingTarget, if present, spins about its local Y axis at
                    // RotationSpeed degrees per second.
                    Transform tr = Utils.RecursiveFind(info.BulletModel.transform, "RotatingTarget");
                    if (tr != null)
                    {
                        tr.Rotate(new Vector3(0, RotationSpeed * Time.deltaTime, 0));
                    }

                }
            }
        }

        // The events manager advances only while the main bullet model itself is active.
        info = m_ActiveBullets[0];
        if (info.BulletModel.activeSelf)
        {
            m_BulletEventsManager.Update();
        }

        if (m_CurrentPhase == null)
        {
            // Once every phase has ended, DebugRepeat restarts the sequence with the same inputs
            // after the main bullet reaches To.
            if (MainBullet().BulletModel.transform.position == MainBullet().To &&  DebugRepeat)
            {
                Activate(MainBullet().From, MainBullet().To, info.Exit, Targets, ReverseCam, m_BulletEndPoints);
            }
        }
        else
        {
            if (!m_CurrentPhase.ExecuteFrame())
            {
                // A phase that returns false hands over to the next one in Intro, Follow, End
                // order; after End the phase becomes null and no InitPhase is called.
                if (m_CurrentPhase == Intro)
                {
                    m_CurrentPhase = Follow;
                }
                else if (m_CurrentPhase == Follow)
                {
                    m_CurrentPhase = End;
                }
                else
                {
                    m_CurrentPhase = null;
                }

                if (m_CurrentPhase != null)
                {
                    m_CurrentPhase.InitPhase();
                }
            }
        }
    }
}

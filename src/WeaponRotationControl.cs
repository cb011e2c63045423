/*
 * Drives the front-end gun viewer as a singleton. A one-finger drag spins the gun, a two-finger
 * pinch changes the field of view, and after a pause the gun eases back to its animated idle. The
 * drag becomes a decaying force vector that rotates ManualRotationNode about the camera's axes.
 * Once movement passes a small dead zone, the gun is reparented onto that node and the idle
 * Animator is switched off. When BlockAutoRotation runs out, the node lerps back to identity and
 * the gun goes back under the Animator's transform. While RotationLocked, input is ignored but the
 * leftover force still rotates and decays.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponRotationControl : MonoBehaviour, ISingleton 
{
    public Animator m_WeaponRotationAnimator;
    /// <summary>
    /// True when locked explicitly or when manual rotation is disallowed. The setter writes only
    /// the explicit lock, so setting it false does not unlock a disallowed rotation.
    /// </summary>
    public bool RotationLocked
    {
        get
        {
			return m_RotationLocked || !m_AllowWeaponRotation;
        }
        set
        {
			m_RotationLocked = value;
        }
    }
    
	[SerializeField]
	protected bool m_AllowWeaponRotation;
	public bool AllowManualRotation
	{
		set
		{
			m_AllowWeaponRotation = value;
		}
		
		get
		{
			return m_AllowWeaponRotation;
		}
	}
	
    private Vector2 CanvasResolution;
	
    public GameObject ManualRotationNode;
    public static WeaponRotationControl Instance;
    private Vector3 LastTouchPosition;
    public float ManualRotationSpeed;
	public float RollAreaPct = .15f;
	public float RollSpeed = .5f;
    public float BlockAutoRotationTimer;
    private float BlockAutoRotation;
    float m_PinchDistance = 0.0f;
    float m_RequiredMovement = 0.0f;
    public float PinchZoomSpeed;
    public float ZoomedInFOV;
    public float ZoomedOutFOV;
    private float Roll;
    private bool Zooming;

    private float LerpToIdentity;
    private Quaternion LastRotation;
    public float LerpBackTime;
    Vector2 m_ForceVector;

    private bool m_RotationLocked = false;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            // A second instance removes only this component.
            Destroy(this);
            return;
        }

        Instance = this;
        SingletonList.Add(Instance);
    }

    public void Destroy()
    {
        // Only the registered instance unregisters, so a duplicate's OnDestroy leaves the
        // singleton alone.
        if (Instance != this)
        {
            return;
        }

        SingletonList.Remove(Instance);
        Instance = null;
    }

    private void OnDestroy()
    {
        Destroy();
    }

	void Start () 
    {
		RectTransform canvasDims = Object.FindObjectOfType<Canvas>().GetComponent<RectTransform>();
        // Doubles the first Canvas's position: a canvas centred at (540, 960) gives 1080×1920,
        // which later normalises touch deltas.
        CanvasResolution = new Vector2(canvasDims.position.x*2.0f, canvasDims.position.y*2.0f);
        m_ForceVector = Vector2.zero;
        LerpToIdentity = 0;
	}
	
	private void SetRoll ()
    {
		// With RollAreaPct 0.15, touches left of 15% of the width roll at −RollSpeed, those right
		// of 85% at +RollSpeed, and others not at all.
		float percentX = LastTouchPosition.x / CanvasResolution.x;
		Roll = 0;
		if(percentX < RollAreaPct)
        {
			Roll = -RollSpeed;
		}
        else if(percentX > 1.0f - RollAreaPct)
        {
			Roll = RollSpeed;
		}
	}

	void Update () 
	{
        if(FrontEndGunView.Instance == null)
        {
            return;
        }

        if(FrontEndGunView.Instance.activeGun == null)
        {
            FrontEndGunView.Instance.camera.fieldOfView = ZoomedOutFOV;
        }
        else if (!RotationLocked)
        {
            Vector3 TouchMovement = Vector3.zero;
            Vector2 RotationForce = Vector2.zero;
            // Defaults to the last position, so with no new touch the movement test below fails.
            Vector3 TouchPosition = LastTouchPosition;

            if (Input.touchCount > 0)
            {
		        if (Input.touchCount == 1)
                {
                    m_PinchDistance = 0.0f;
                    // Zooming clears only when all fingers lift, so a finger left from a pinch
                    // does not rotate the gun.
                    if (!Zooming)
                    {
			            Touch TouchInput = Input.GetTouch(0);
                        TouchPosition = TouchInput.position;

                        if (TouchInput.phase == TouchPhase.Began)
                        {
                            // A new touch sets a dead zone of 0.02 in canvas-normalised units that
                            // must be used up before rotation starts.
                            m_RequiredMovement = 0.02f;
                            LastTouchPosition = TouchPosition;
                        }
                    }
		        }
                else
                {
					Zooming = true;
 			
			        // Store both touches.
			        Touch touchZeroZero = Input.GetTouch(0);
			        Touch touchZeroOne = Input.GetTouch(1);
 			
			        // Find the magnitude of the vector (the distance) between the touches.
			        float newTouchDeltaMag = (touchZeroZero.position - touchZeroOne.position).magnitude;

                    // The first pinch frame only records the distance. Going from 200 to 220 gives
                    // diff −0.1×PinchZoomSpeed, which lerps toward ZoomedInFOV.
                    if (m_PinchDistance != 0.0f)
                    {
                        float diff = 1.0f - (newTouchDeltaMag / m_PinchDistance);
                        diff *= PinchZoomSpeed;
  
                        if (diff < 0)
                        {
                            Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, ZoomedInFOV, -diff);
                        }
                        else
                        {
                            Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, ZoomedOutFOV, diff);
                        }
                    }
			        m_PinchDistance = newTouchDeltaMag;
                }
            }
            else
            {
                Zooming = false;
                m_PinchDistance = 0.0f;
            }

            if (TouchPosition != LastTouchPosition)
            {
                TouchMovement = LastTouchPosition - TouchPosition;

                RotationForce = new Vector3(
                    -TouchMovement.x / CanvasResolution.x,
                    -TouchMovement.y / CanvasResolution.y) * ManualRotationSpeed;

                // Until the dead zone is used up, LastTouchPosition stays at the touch start, so
                // each frame measures movement from there.
                m_RequiredMovement -= RotationForce.magnitude/ManualRotationSpeed;
                if(m_RequiredMovement <= 0)
                {
                    // Blends the new force with the old and scales by 2/3: previous (0.3, 0) and
                    // new (0.6, 0) give (0.6, 0).
                    m_ForceVector = (RotationForce+m_ForceVector)*.66667f;

                    AttachWeaponToManualNode();
                    SetRoll();

                    BlockAutoRotation = BlockAutoRotationTimer;
                    LastTouchPosition = TouchPosition;
                }
            }
        }

        Camera camera = FrontEndGunView.Instance.camera;
        if (camera != null)
        {
            // While rolling, the vertical force turns the node about the camera's forward axis,
            // scaled by Roll, instead of pitching it. The angles are converted to radians.
            if (Roll != 0)
            {
                ManualRotationNode.transform.RotateAround(camera.transform.forward, Mathf.Deg2Rad * m_ForceVector.y * Roll);
                ManualRotationNode.transform.RotateAround(camera.transform.up, -Mathf.Deg2Rad * m_ForceVector.x);
            }
            else
            {
                ManualRotationNode.transform.RotateAround(camera.transform.up, -Mathf.Deg2Rad * m_ForceVector.x);
                ManualRotationNode.transform.RotateAround(camera.transform.right, Mathf.Deg2Rad * m_ForceVector.y);
            }
        }

        // Force decays by 10% each frame, whatever the frame time.
        m_ForceVector *= .9f;

        // Records whether the block was active before this decrement, so the rotation snapshot is
        // taken only on the frame it expires.
        bool previousAutoRotationBlock = BlockAutoRotation > 0;
        BlockAutoRotation -= Time.deltaTime;

		if(BlockAutoRotation <= 0.0f)
        {
			// Back to normal rotation
            if(FrontEndGunView.Instance.activeGun == null ||
               FrontEndGunView.Instance.activeGun.transform.parent == ManualRotationNode.transform)
            {
                if(previousAutoRotationBlock)
                {
                    LastRotation = ManualRotationNode.transform.localRotation;
                    LerpToIdentity = 0;                        
                }

                LerpToIdentity += Time.deltaTime;
                ManualRotationNode.transform.localRotation = Quaternion.Lerp(LastRotation, Quaternion.identity, LerpToIdentity / LerpBackTime);
                // LerpToIdentity counts seconds, so the gun detaches one second after the lerp
                // begins.
                if (LerpToIdentity >= 1.0f && FrontEndGunView.Instance.activeGun)
                {
                    DetachWeaponFromManualNode();
                }
            }
            else
            {
                // The gun is not on the manual node, so the idle animation runs.
                m_WeaponRotationAnimator.enabled = true;
            }
		}
		else 
        {
			// Sway the weapon to try and avoid it from snapping to the played idle
			m_WeaponRotationAnimator.enabled = false;
		}

	}

    /// <summary>
    /// Resets the node before reparenting with world position kept, so the gun keeps its world
    /// pose. Returns whether the parent changed.
    /// </summary>
    bool AttachWeaponToManualNode()
    {
        Transform gunTransform = FrontEndGunView.Instance.activeGun.transform;

        if(gunTransform.parent != ManualRotationNode.transform)
        {
            ManualRotationNode.transform.localRotation = Quaternion.identity;
            gunTransform.SetParent( ManualRotationNode.transform, true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the gun under the Animator's transform, keeping its world pose, and reports whether
    /// it moved.
    /// </summary>
    bool DetachWeaponFromManualNode()
    {
        Transform gunTransform = FrontEndGunView.Instance.activeGun.transform;

        if(gunTransform.parent != m_WeaponRotationAnimator.transform)
        {
            gunTransform.SetParent( m_WeaponRotationAnimator.transform, true);
            return true;
        }

        return false;
    }



	/// <summary>
	/// Unlocks rotation and starts pose cycling; the animator calls are skipped when none is
	/// assigned.
	/// </summary>
	public void CyclePoses () 
    {
        RotationLocked = false;
		if(m_WeaponRotationAnimator != null){
			m_WeaponRotationAnimator.SetBool("CyclePoses", true);
		}
	}

	public void ResetPose () 
    {
        RotationLocked = true;
		if(m_WeaponRotationAnimator != null){
			m_WeaponRotationAnimator.SetBool("CyclePoses", false);
		}
	}
}

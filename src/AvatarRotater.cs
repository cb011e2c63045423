/*
 * Turns the avatar about its vertical axis from a horizontal drag, and moves the avatar camera for
 * a zoom. A drag is one touch that began over a collider in collisionMask, or the left mouse
 * button while m_debug is set; a zoom is a two-finger pinch or a right-mouse drag. Each frame,
 * Update first makes sure a camera is found and parented under a "Cam Placer" child, then
 * CheckInput routes input. Drags store a start and current point, and CalculateVirtualSlideBar
 * turns spawnPoint by Direction() times rotationRange; zooms set m_ZoomValue for EvaluateZoom.
 * When input stops, LerpBack and LerpBackCamera ease the rotation and camera back toward their
 * rest poses.
 */
using UnityEngine;

public class AvatarRotater : MonoBehaviour 
{

    public AvatarManager avatarManager;
    public Transform spawnPoint;
    public LayerMask collisionMask;
    public Camera cam;
    /// <summary>
    /// Multiplied by Time.deltaTime as the lerp factor in CalculateVirtualSlideBar; Quaternion.Lerp
    /// clamps that factor to 1, so at 200 any frame longer than 5 ms snaps straight to the target
    /// rotation.
    /// </summary>
    public float speed = 200f;
    /// <summary>
    /// Rate of the Slerp in LerpBack that returns spawnPoint to identity rotation.
    /// </summary>
    public float relaxSpeed = 2f;
    public float rotationRange = 42.5f; //Em graus
    /// <summary>
    /// Lerp rate toward the zoom target in EvaluateZoom; at 60 fps the factor is about 20/60 = 0.33
    /// per frame.
    /// </summary>
    private float m_ZoomSpeed = 20f;
    /// <summary>
    /// Local z offset of the camera at full zoom: m_ZoomValue 1 gives z 0.5, and 0.25 gives 0.125.
    /// </summary>
    private float m_ZoomLenght = 0.5f;

    private bool m_MouseMoving = false;
    private bool m_TouchMoving = false;

    private Vector2 m_iniPosition;
    private Vector2 m_currentPosition;
    private int m_screenWidth;
    private int m_screenHeight;

    private Vector2 zoomPointA;
    private Vector2 zoomPointB;
    private bool m_Zooming = false;
    /// <summary>
    /// Distance between the two fingers on the first two-touch frame; later frames divide by it to
    /// get the pinch ratio.
    /// </summary>
    private float m_IniPinchDistance;
    private float m_CurrentPinchDistance;
    /// <summary>
    /// Zoom amount in the range 0 to 1, filled by the pinch or right-mouse branch and read by
    /// EvaluateZoom.
    /// </summary>
    private float m_ZoomValue;
    public Transform zoomParent;

    /// <summary>
    /// Enables mouse input in EvaluateMouse and, when no touches are present, keeps m_Zooming set
    /// while a mouse button is held.
    /// </summary>
    private bool m_debug = true;

    /// <summary>
    /// Drag length in pixels that maps to a full turn of rotationRange; one sixth of the screen
    /// width, so 1200 px gives about 199.9 px.
    /// </summary>
    private float m_MaxMovement;
    private Vector2 m_AvatarCenter;

    // Use this for initialization
    void Start()
    {
        m_screenWidth = Screen.width;
        m_screenHeight = Screen.height;
        m_MaxMovement = (float)m_screenWidth * 0.1666f;

        m_AvatarCenter.x = (float)m_screenWidth / 4f;
        m_AvatarCenter.y = (float)m_screenHeight / 2f;


        GetCamera();
    }

    /// <summary>
    /// Returns the horizontal drag distance from m_iniPosition to m_currentPosition divided by
    /// m_MaxMovement, clamped to [-1, 1]. Example with a 1200 px screen: a 100 px drag right gives
    /// about 0.5, and a 400 px drag right gives 1. Vertical movement is ignored, because the dot
    /// product with (1, 0) keeps only x.
    /// </summary>
    float Direction()
    {
        Vector2 directionReference = new Vector2(1f, 0f);
        Vector2 currentDirection = m_currentPosition - m_AvatarCenter;
        currentDirection = m_currentPosition - m_iniPosition;
        float dot = Vector2.Dot(directionReference, currentDirection);
        dot /= m_MaxMovement;

        if (dot > 1)
        {
            dot = 1;
        }

        if (dot < -1)
        {
            dot = -1;
        }

        return dot;
    }

    /// <summary>
    /// Does work only while cam is null, so it can be called every frame. It finds a GameObject
    /// named "AvatarCamera" and creates a "Cam Placer" child of this object at local (0, 1.375,
    /// 1.5), turned 180 degrees about Y. It then reparents the camera under the placer, which also
    /// becomes zoomParent. If no such object exists, cam stays null and the search runs again next
    /// frame. A camera assigned in the inspector skips this step, so no placer is made.
    /// </summary>
    void GetCamera()
    {
        if (cam == null)
        {
            GameObject camGo = GameObject.Find("AvatarCamera");
            if (camGo)
            {
                cam = camGo.GetComponent<Camera>();

                GameObject camPlacer = new GameObject("Cam Placer");
                camPlacer.transform.parent = transform;
                zoomParent = camPlacer.transform;

                camPlacer.transform.localPosition = new Vector3(0, 1.375f, 1.5f);
                Vector3 rota = new Vector3(0, 180, 0);
                camPlacer.transform.localRotation = Quaternion.Euler(rota);
                // Setting Transform.parent keeps the camera's world pose; LerpBackCamera later
                // draws its local position toward the placer's origin.
                camGo.transform.parent = camPlacer.transform;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        GetCamera();
        CheckInput();
    }




    void CheckInput()
    {
        //if touch inputs are not 0
        if (Input.touchCount > 0)
        {
            float tmpZoom;

            // A one-finger drag starts only when the touch begins over a collider in
            // collisionMask. After that, each Moved phase updates the current point and turns the
            // avatar, even if the finger leaves the collider.
            if (Input.touchCount == 1)
            {
                if (!m_TouchMoving)
                {
                    Touch touch = Input.GetTouch(0);
                    if (touch.phase == TouchPhase.Began)
                    {
                        if (InTouch(Input.GetTouch(0).position))
                        {
                            m_iniPosition = Input.GetTouch(0).position;
                            m_TouchMoving = true;
                        }
                    }
                }

                if (m_TouchMoving)
                {
                    Touch touch = Input.GetTouch(0);
                    if (touch.phase == TouchPhase.Moved)
                    {
                        m_currentPosition = Input.GetTouch(0).position;
                        CalculateVirtualSlideBar();
                    }
                }
            }

            // On the first two-finger frame, only the starting distance is recorded. Later frames
            // use the ratio of current to starting distance. Pinching in gives a zoom of 1 minus
            // the ratio, and spreading gives 0. Example: 400 px down to 300 px gives a ratio of
            // 0.75, a zoom of 0.25 and a target z of 0.125. m_Zooming stays set until every touch
            // lifts, so dropping to one finger and back reuses the old starting distance.
            if (Input.touchCount == 2)
            {
                if (!m_Zooming)
                {
                    zoomPointA = Input.GetTouch(0).position;
                    zoomPointB = Input.GetTouch(1).position;

                    m_IniPinchDistance = Vector2.Distance(zoomPointA, zoomPointB);
                    m_Zooming = true;
                }
                else
                {
                    zoomPointA = Input.GetTouch(0).position;
                    zoomPointB = Input.GetTouch(1).position;

                    m_CurrentPinchDistance = Vector2.Distance(zoomPointA, zoomPointB);
                    tmpZoom = m_CurrentPinchDistance / m_IniPinchDistance;

                    if (tmpZoom < 1)
                    {
                        m_ZoomValue = 1f - tmpZoom;
                    }
                    else
                    {
                        m_ZoomValue = 0;
                    }
                    EvaluateZoom();
                }
            }

            // Three or more touches end the touch drag and ease both the rotation and the camera
            // back.
            if (Input.touchCount > 2)
            {
                m_TouchMoving = false;
                LerpBackCamera();
                LerpBack();

            }
        }
        else //if Input touch is 0
        {
            // With no touches, the touch drag ends and mouse input takes over. m_Zooming is
            // cleared, unless debug mouse mode still has a button held.
            m_TouchMoving = false;
            EvaluateMouse();

            if (m_debug == false)
            {
                m_Zooming = false;
            }
            else
            {
                if (!Input.GetMouseButton(0) && !Input.GetMouseButton(1))
                {
                    m_Zooming = false;
                }
            }

            if (IsReleased())
            {
                LerpBack();
                LerpBackCamera();
            }
        }
    }

    /// <summary>
    /// Needs cam and avatarManager to be assigned, since both are read without a null check. The
    /// camera only moves while it has a parent, the manager is unlocked and the avatar is visible.
    /// </summary>
    void EvaluateZoom()
    {
        if (cam.transform.parent != null && !avatarManager.locked && avatarManager.avatarIsVisible)
        {
            Vector3 pos = new Vector3(0, 0, m_ZoomLenght * m_ZoomValue);
            Vector3 finalPos = Vector3.Lerp(cam.transform.localPosition, pos, Time.deltaTime * m_ZoomSpeed);
            cam.transform.localPosition = finalPos;
        }

    }

    /// <summary>
    /// Eases the camera toward its parent's origin at a rate of deltaTime * 2.
    /// </summary>
    void LerpBackCamera()
    {
        if (cam.transform.parent != null)
        {
            Vector3 finalPos = Vector3.Lerp(cam.transform.localPosition, Vector3.zero, Time.deltaTime * 2f);
            cam.transform.localPosition = finalPos;
        }
    }

    /// <summary>
    /// Left button: press stores the start point, release ends the drag, and every held frame
    /// rotates. Right button: the zoom equals the distance from the press point divided by a
    /// quarter of the screen width, capped at 1. On a 1200 px screen, 150 px gives 0.5. The zoom
    /// step runs before the press check, so the press frame only stores zoomPointA and the zoom
    /// starts the next frame.
    /// </summary>
    void EvaluateMouse()
    {
        if (m_debug)
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_iniPosition = Input.mousePosition;
                m_MouseMoving = true;
            }

            if (Input.GetMouseButtonUp(0))
            {
                m_MouseMoving = false;
            }

            if (m_MouseMoving)
            {
                m_currentPosition = Input.mousePosition;
                CalculateVirtualSlideBar();

            }

            if (Input.GetMouseButtonUp(1))
            {
                if (m_Zooming)
                {
                    m_Zooming = false;
                }
            }

            if (Input.GetMouseButton(1) && m_Zooming)
            {
                zoomPointB = Input.mousePosition;

                float dis = Vector2.Distance(zoomPointA, zoomPointB);
                m_ZoomValue = dis / ((float)m_screenWidth / 4f);

                if (m_ZoomValue > 1)
                {
                    m_ZoomValue = 1;
                }

                EvaluateZoom();
            }

            if (Input.GetMouseButtonDown(1))
            {
                m_Zooming = true;
                zoomPointA = Input.mousePosition;
            }
        }
    }

    /// <summary>
    /// True when no drag or zoom is active, or when the manager is present, unlocked and showing
    /// the avatar.
    /// </summary>
    bool IsReleased()
    {
        bool res = false;

        if ((!m_MouseMoving && !m_TouchMoving && !m_Zooming) || (avatarManager && !avatarManager.locked && avatarManager.avatarIsVisible))
        {
            res = true;
        }

        return res;

    }

    /// <summary>
    /// Skipped during a left-mouse drag. Otherwise it slerps spawnPoint's world rotation toward
    /// identity at deltaTime * relaxSpeed.
    /// </summary>
    void LerpBack()
    {
        if (!m_MouseMoving)
        {
            Quaternion currentQuaternion = spawnPoint.transform.rotation;
            spawnPoint.transform.rotation = Quaternion.Slerp(currentQuaternion, Quaternion.identity, Time.deltaTime * relaxSpeed);
        }
    }

    /// <summary>
    /// The target is an absolute angle measured from the drag start, not added to the last
    /// rotation, so spawnPoint stays within plus or minus rotationRange. Example: Direction() 0.5
    /// gives 21.25 degrees about -Y. The rotation is set to the target only to read it back, then
    /// replaced by a lerp from the previous rotation.
    /// </summary>
    void CalculateVirtualSlideBar()
    {
        if (!avatarManager.locked && avatarManager.avatarIsVisible)
        {
            Quaternion initialQuaternion = spawnPoint.transform.rotation;
            spawnPoint.transform.rotation = Quaternion.AngleAxis(Direction() * rotationRange, new Vector3(0, -1, 0));
            Quaternion finalQuaternion = spawnPoint.transform.rotation;

            spawnPoint.transform.rotation = Quaternion.Lerp(initialQuaternion, finalQuaternion, Time.deltaTime * speed);
        }
    }

    /// <summary>
    /// ScreenPointToRay uses only x and y of the point. The ray is cast 1000 units against
    /// collisionMask, and cam must already be set.
    /// </summary>
    bool InTouch(Vector2 pos2D)
    {
        bool res = false;

        Vector3 pos = new Vector3(pos2D.x, pos2D.y, 1000);

        Ray ray = cam.ScreenPointToRay(pos);
        res = Physics.Raycast(ray, 1000, collisionMask);

        return res;
    }

}

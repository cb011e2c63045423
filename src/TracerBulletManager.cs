/*
 * Animates bullet tracers as short line segments from a fixed pool. Start instantiates
 * tracerPoolSize copies of the chosen prefab, all hidden under this object. FireTracer takes the
 * next pool slot in turn, shows it at the shot's start and returns the flight time, and Update
 * slides each visible tracer toward its end at tracerSpeed and hides it on arrival. A static
 * Instance gives other code access; Awake adds it to SingletonList and Destroy removes it.
 */
using UnityEngine;

public class TracerBulletManager : MonoBehaviour, ISingleton
{
    /// <summary>
    /// Per-slot state: the shot's start and end, and distance, which is how far along the shot the
    /// tracer's tail has moved.
    /// </summary>
    private class TracerBullet
    {
        public GameObject gameObject;
        public LineRenderer line;
        public Vector3 start;
        public Vector3 end;
        public float distance;
    }

    public float tracerSpeed = 1f;
    public int tracerPoolSize = 12;
    public GameObject tracerPrefab;
    public GameObject droneTracerPrefab;
    public float tracerLength = 1f;
    public float width = 0.25f;

    private static TracerBulletManager s_Instance;
    private TracerBullet[] m_Tracers;
    private int m_TracerIndex = 0;

    public static TracerBulletManager Instance
    {
        get { return s_Instance; }
    }

    private void Awake()
    {
        s_Instance = this;
        SingletonList.Add(s_Instance);
    }

    public void Destroy()
    {
        SingletonList.Remove(s_Instance);
        s_Instance = null;
    }

    private void OnDestroy()
    {
        Destroy();
        CleanupTracers();
    }

    private void Start()
    {
        SpawnTracers();
    }
    
    private void Update()
    {
        float traveled = Time.deltaTime * tracerSpeed;

        if (m_Tracers != null)
        {
            for (int index = 0; index < m_Tracers.Length; index++)
            {
                var tracer = m_Tracers[index];
                
                if (tracer.gameObject != null && tracer.gameObject.activeSelf)
                {
                    Vector3 difference = tracer.end - tracer.start;

                    // The distance is clamped to the shot length so the tail stops exactly at end.
                    // Mathf.Min then returns the magnitude itself, which lets the exact equality
                    // test below succeed.
                    tracer.distance = Mathf.Min(tracer.distance + traveled, difference.magnitude);

                    Vector3 beginning = tracer.start + difference.normalized * tracer.distance;

                    tracer.line.SetPosition(0, beginning);
                    // The head runs tracerLength ahead of the tail, so near the end it reaches
                    // past the shot's end point.
                    tracer.line.SetPosition(1, beginning + difference.normalized*tracerLength);

                    // Example at tracerSpeed 5 on a 10-unit shot: after one second distance is 5,
                    // and after two it reaches 10 and the tracer hides. A shot whose start equals
                    // its end has length 0 and hides on its first update.
                    if (tracer.distance == difference.magnitude)
                    {
                        tracer.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    private void SpawnTracers()
    {
        m_Tracers = new TracerBullet[tracerPoolSize];

        GameObject prefab = tracerPrefab;

        // The prefab is picked once, when the pool is built, so a later mission change does not
        // swap existing tracers.
        if(droneTracerPrefab != null && IsDroneMission())
            prefab = droneTracerPrefab;

        for (int index = 0; index < m_Tracers.Length; index++)
        {
            m_Tracers[index] = new TracerBullet();
            m_Tracers[index].gameObject = Instantiate(prefab);
            m_Tracers[index].line = m_Tracers[index].gameObject.GetComponent<LineRenderer>();
            m_Tracers[index].gameObject.transform.SetParent(transform);

            // Always disable it
            m_Tracers[index].gameObject.SetActive(false);
            m_Tracers[index].distance = 0f;
        }

        m_TracerIndex = 0;
    }

    private void CleanupTracers()
    {
        if (m_Tracers != null)
        {
            for (int index = 0; index < m_Tracers.Length; ++index)
            {
                if (m_Tracers[index].gameObject != null)
                {
                    HfxCore.UnityHelper.SmartDestroy(ref m_Tracers[index].gameObject);
                }
            }

            m_Tracers = null;
        }
    }
    
    public float FireTracer(Vector3 start, Vector3 end)
    {
        // Needs Start to have built the pool. A slot that is still in flight is simply restarted,
        // so firing more than tracerPoolSize tracers at once recycles the oldest.
        var tracer = m_Tracers[m_TracerIndex];

        tracer.start = start;
        tracer.end = end;

        tracer.line.SetPosition(0, start);
        tracer.line.SetPosition(1, start + (end - start).normalized * tracerLength);

        // Set the width of the tracer
        tracer.line.SetWidth(width, width);

        // Reset the distance for the tracer
        tracer.distance = 0f;

        // Display the tracer for this time. 
        tracer.gameObject.SetActive(true);

        m_TracerIndex = (m_TracerIndex + 1)%m_Tracers.Length;

        // Time for the tail to reach end at tracerSpeed; a 10-unit shot at speed 5 gives 2
        // seconds.
        return (end - start).magnitude/tracerSpeed;
    }

    public bool IsDroneMission()
    {
        if(MissionManager.Exists)
        {
            // A drone mission is one whose current mission requires Gun.GunType.Drone. Without a
            // MissionManager or a current mission the result is false.
            return MissionManager.Instance.CurrentMission != null && MissionManager.Instance.CurrentMission.RequiredGun == Gun.GunType.Drone;
        }

        return false;
    }
}

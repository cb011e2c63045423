/*
 * Jitters each vertex of this object's mesh around its rest position: every vertex eases toward a
 * random target within radius and, on arrival, picks a new target and duration. Each frame Update
 * blends the positions, lets the listed effectors push the buffer, then writes it to the mesh.
 * Start initializes once and hands the mesh to the effectors first.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoiseMesh : MonoBehaviour {

    private struct Vertex {

        public Vector3 initialPosition;
        public Vector3 currentPosition;
        public Vector3 targetPosition;

        public float duration;
        public float timer;
    }

    public float radius = 0.1f;
    public float speed = 1f;

    public List<MeshEffector> effectors = new List<MeshEffector>();
    
    private Mesh m_Mesh;
    private Vector3[] m_MeshVertices;

	/// <summary>
	/// Keeps Update idle until GetVertices has built the vertex state, and blocks a second
	/// initialization.
	/// </summary>
	private bool m_Initialized;
    
    private Vertex[] m_Vertices;

	void Start () {
		GetVertices();
    }

    private void GetVertices() {
		if (!m_Initialized) {
			m_Initialized = true;

			// MeshFilter.mesh gives this object its own copy, so other objects sharing the asset
			// stay undeformed.
			m_Mesh = GetComponent<MeshFilter>().mesh;
			m_Mesh.MarkDynamic();
			m_MeshVertices = m_Mesh.vertices;

			m_Vertices = new Vertex[m_MeshVertices.Length];

			for (int i = 0; i < m_Vertices.Length; i++) {

				Vector3 V = m_MeshVertices[i];
				m_Vertices[i] = new Vertex {
					initialPosition = V,
					currentPosition = V,
					targetPosition = RandomVector(V),
					duration = RandomDuration(),
					timer = Time.time
				};
			}

			SetEffectors();
		}
    }

    private float RandomDuration() {
        // Draws a duration in seconds of up to 1/speed; at speed 2 that is at most 0.5.
        float R = Random.Range(0f, 1f) / speed;

        return R;
    }

    private Vector3 RandomVector(Vector3 position) {

        Vector3 V = position;

        V += Random.insideUnitSphere * radius;

        return V;
    }

    void Update() {

		if (m_Initialized) {
			EvaluateVertices();
			// Runs between the noise pass and the upload, so the pushes act on this frame's
			// positions and still reach the mesh.
			EvaluateEffectors();
			SetVertices();
		}
    }

    void SetEffectors() {

        if (effectors != null && effectors.Count > 0) {

            for (int i = 0; i < effectors.Count; i++) {
                if(effectors[i])
                    effectors[i].SetMesh(m_Mesh, transform);
            }
        }
    }

    void EvaluateEffectors() {

        if (effectors != null && effectors.Count > 0) {

            for (int i = 0; i < effectors.Count; i++) {
                if(effectors[i])
                    effectors[i].EvaluateEffector(ref m_MeshVertices);
            }
        }
    }
    
    void EvaluateVertices() {
        
        int L = m_Vertices.Length;
        
        float time = Time.time;
       
		for (int i = 0; i < L; i++) {
			Vector3 target = m_Vertices [i].targetPosition;
			// This is last frame's position, so each frame closes a fraction pct of the remaining
			// gap instead of moving along a straight timed path.
			Vector3 finalTarget = m_Vertices [i].currentPosition;

			float pct = (time - m_Vertices [i].timer) / m_Vertices [i].duration;
			bool changedTarget = false;

			if (pct > 1f) {
				pct = 1f;
				changedTarget = true;
			}

			// Blends from the current position towards the target, reaching it when pct is 1.
			m_Vertices [i].currentPosition = new Vector3 {
				x = finalTarget.x + pct * (target.x - finalTarget.x),
				y = finalTarget.y + pct * (target.y - finalTarget.y),
				z = finalTarget.z + pct * (target.z - finalTarget.z)
			};

			// Overwrites the buffer every frame, which discards the previous frame's effector
			// pushes.
			m_MeshVertices [i] = m_Vertices [i].currentPosition;

			if (changedTarget) {
				m_Vertices [i].duration = RandomDuration ();
				// New targets are drawn around the rest position, so vertices stay within radius
				// of it.
				m_Vertices [i].targetPosition = RandomVector (m_Vertices [i].initialPosition);
				m_Vertices [i].timer = time;
			}
		}
    }

    void SetVertices() {

        m_Mesh.vertices = m_MeshVertices;
        // Bounds follow the moved vertices so culling uses the deformed shape.
        m_Mesh.RecalculateBounds();
    }
}

/*
 * Pushes nearby mesh vertices away from this object with a pulsing strength. SetMesh must run
 * first: it caches a weight for each vertex from its world-space distance to this transform.
 * EvaluateEffector then moves each weighted vertex away from this object's local position by a
 * force that swings between minForce and maxForce.
 */
using UnityEngine;

public class MeshEffector : MonoBehaviour {
	
	public float radius;
	
	public float minForce = 0.5f;
	public float maxForce = 2.5f;
	public float speed = 0.5f;

	private float m_Offset;
	
	private Mesh m_Mesh;
	private Transform m_Obj;
	private float[] m_Affectations;
	
	void Start () {
		m_Offset = Random.Range(0f,2f);
	}

	public Vector3 GetVertexWorldPosition(Vector3 vertex, Transform owner) {
		Matrix4x4 mat = owner.localToWorldMatrix;
		return mat.MultiplyPoint3x4(vertex);
	}
	
	public void SetMesh(Mesh mf, Transform trans) {
		m_Mesh = mf;
		m_Obj = trans;
		
		Vector3[] vertices = m_Mesh.vertices;
		m_Affectations = new float[vertices.Length];
		
		for (int i = 0; i < m_Affectations.Length; i++) {
			float distance = Vector3.Distance(GetVertexWorldPosition(vertices[i], m_Obj), transform.position);
			// Weight falls linearly with distance; with radius 1, a vertex at 0.25 gets 0.75, and
			// any vertex at or beyond the radius gets 0.
			m_Affectations[i] = (distance < radius) ? 1f - (distance / radius) : 0f;
		}
	}
	
	public void EvaluateEffector(ref Vector3[] vertices) {
		
		Vector3 pos = transform.localPosition;
		
		// step bounces 0 to 1 and back, so one full pulse takes 2/speed seconds, which is 4 at
		// speed 0.5.
		float step = Mathf.PingPong((Time.time + m_Offset) * speed, 1f);
		float force = Mathf.Lerp(minForce, maxForce, step);
		
		for (int i = 0, l = vertices.Length; i < l; i++) {
			
			Vector3 vertex = vertices[i];
			float affectation = m_Affectations[i];
			
			if (affectation != 0f) {
				
				float amount = force * affectation;
				// Scales the vertex's offset from pos by 1 + amount; an amount of 0.5 puts it 1.5
				// times as far away.
				vertices[i] = new Vector3(vertex.x + ((vertex.x - pos.x) * amount), vertex.y + ((vertex.y - pos.y) * amount), vertex.z + ((vertex.z - pos.z) * amount));
				
			}
		}
	}
}

/*
 * Each frame, in the editor too, publishes this transform's horizontal forward direction,
 * frequency and speed as one of two global shader wave vectors, plus its amplitude.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WaveController : MonoBehaviour 
{
	private Vector4 m_WaveValues;
	public bool m_IsWave1 = true;
    public float m_WaveSpeed = 1.0f;
    public float m_WaveFrequency = 1.0f;
    public float m_Amplitude = 1.0f;

	void Awake()
	{
		m_WaveValues = new Vector4();
	}

    void Update()
    {
		m_WaveValues.x = transform.forward.x;
		m_WaveValues.y = transform.forward.z;
		m_WaveValues.z = m_WaveFrequency;
		m_WaveValues.w = m_WaveSpeed;

		// m_IsWave1 chooses which of the two global slots this controller writes.
		Shader.SetGlobalVector(m_IsWave1 ? "_Wave1" : "_Wave2", m_WaveValues);
		Shader.SetGlobalFloat(m_IsWave1 ? "_WaveAmplitude1" : "_WaveAmplitude2", m_Amplitude);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawRay(transform.position, transform.forward);
    }
}

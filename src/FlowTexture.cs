/*
 * Scrolls a named texture offset on this renderer's material every frame, along y or, with
 * otherAxis set, along x; a random start offset of 0 to 3 seconds staggers instances.
 */
using UnityEngine;

public class FlowTexture : MonoBehaviour 
{

	Material mat;
	Renderer rend;
	Vector2 tiling;

	public float speed;
	public string property;
	public bool otherAxis;
	private float m_offset;

	// Use this for initialization
	void Start () 
	{
		rend = GetComponent<Renderer>();
		mat = rend.material;
		m_offset = Random.Range(0f, 3f);
	}

	void Update () 
	{
		Flow();
	}
	
	void Flow()
	{
		if(mat) {
			// With otherAxis off, x stays at 1.11 while y scrolls.
			tiling.x= 1.11f;
			if(otherAxis)
			{
				tiling.x = ((float)Time.time + m_offset) * speed;
			}
			else
				tiling.y = ((float)Time.time + m_offset) * speed;

			mat.SetTextureOffset (property, tiling);
		}
	}

}

/*
 * Pushes mask and emissive colour values to its renderer through a property block in every
 * LateUpdate, and also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaskedEmissiveController : MonoBehaviour
{
	public float m_MaskStart;

	private Renderer m_Renderer;

	private MaterialPropertyBlock m_Block;

	public Color m_Color = Color.white;

	public float m_MaskRange = 0.1f;

	public float m_Intensity = 1f;

	private void OnEnable()
	{
		m_Renderer = GetComponent<Renderer>();
		m_Block = new MaterialPropertyBlock();
	}

	private void LateUpdate()
	{
		if (m_Block != null && m_Renderer != null)
		{
			// Clearing the block first leaves only these four values in it.
			m_Block.Clear();
			m_Block.SetColor("_ActiveColor", m_Color);
			m_Block.SetFloat("_MaskStart", m_MaskStart);
			m_Block.SetFloat("_MaskRange", m_MaskRange);
			m_Block.SetFloat("_ActiveIntensity", m_Intensity);
			m_Renderer.SetPropertyBlock(m_Block);
		}
	}

	private void OnDisable()
	{
		// With the block nulled, LateUpdate skips its work until OnEnable creates a new one.
		m_Block = null;
	}
}

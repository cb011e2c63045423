/*
 * Each frame, also in edit mode, writes this object's position, colour and intensity into one
 * MaterialPropertyBlock and applies it to every listed renderer.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class PoliceLightController : MonoBehaviour
{
	public Color m_Color				= Color.white;
	public float m_Intensity			= 1.0f;

	private MaterialPropertyBlock m_Block;
	public MeshRenderer[] modifiedRenderers;

	private Transform m_Transform;

	private void OnEnable()
	{
		m_Block							= new MaterialPropertyBlock();
		m_Transform						= transform;

		//RemovesNull Renderers
		if (Application.isPlaying)
			modifiedRenderers			= Array.FindAll(modifiedRenderers, (r)=> {return (r != null);});
	}
	
	// Update is called once per frame
	private void Update () 
	{
		if (m_Block != null)
		{
			m_Block.Clear();

			m_Block.SetVector("_LightPos", m_Transform.position);
			m_Block.SetColor("_LightColor", m_Color);
			m_Block.SetFloat("_Intensity", m_Intensity);
		
			for (int i = 0; i < modifiedRenderers.Length; i++)
				modifiedRenderers[i].SetPropertyBlock(m_Block);
		}
	}

	private void OnDisable()
	{
		m_Block = null;
	}
}

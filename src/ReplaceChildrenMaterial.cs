/*
 * On start, swaps every material slot on each child mesh renderer, inactive ones included, for
 * replacementMaterial, keeping each renderer's slot count.
 */
using UnityEngine;

public class ReplaceChildrenMaterial : MonoBehaviour {

	public Material replacementMaterial;

	// Use this for initialization
	void Start () {
		MeshRenderer[] mRenderers = gameObject.GetComponentsInChildren<MeshRenderer>(true);

		for(int i = 0; i < mRenderers.Length; ++i)
		{
			Material[] mats = new Material[mRenderers[i].materials.Length];

			for(int k = 0; k < mRenderers[i].materials.Length; ++k)
			{
				mats[k] = replacementMaterial;
			}

			mRenderers[i].materials = mats;
		}
	}
	
}

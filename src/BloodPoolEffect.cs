/*
 * Drops a blood pool under a character once its RagdollController reports the ragdoll fully
 * disabled. Initialize instantiates the projector prefab, parents it hidden under the character
 * and maps head, body and legs to bones found by name. TriggerEffect picks the bone for the hit
 * region and either places the pool at once or waits for the controller's event. Uninitialize
 * destroys the instance and removes any pending subscription.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class BloodPoolEffect
{
    const int k_BodyRegionCount = 3;

	public string headBoneName = "Bn_Head";
	public string bodyBoneName = "Bn_Spine_3";
    public string legsBoneName = "Bn_Hips";
    public GameObject bloodPoolProjectorPrefab;

	Dictionary<BodyRegion.BodyRegionVertexColor, Transform> m_RegionBones;
	RagdollController m_RagdollController = null;
	GameObject m_BloodPoolGameObject = null;
	Transform m_ParentBone = null;
	BloodPool m_BloodPool = null;
    /// <summary>
    /// True only while OnRagdollFullyDisabled is subscribed, so Uninitialize removes the handler
    /// just when it was added.
    /// </summary>
    bool m_Registered = false;

	public void Initialize (GameObject parent)
	{
        m_Registered = false;
		// A missing parent, prefab or bone name leaves the region map null, and TriggerEffect then
		// does nothing.
		if (parent != null && bloodPoolProjectorPrefab != null && 
			!string.IsNullOrEmpty(headBoneName) && !string.IsNullOrEmpty(bodyBoneName) && !string.IsNullOrEmpty(legsBoneName)) {
			m_RagdollController = parent.GetComponent<RagdollController>();

			m_BloodPoolGameObject = UnityEngine.Object.Instantiate(bloodPoolProjectorPrefab);
			m_BloodPool = m_BloodPoolGameObject.GetComponentInChildren<BloodPool>();
			if (m_BloodPool != null) {
				m_BloodPool.Initialize();
			}
			m_BloodPoolGameObject.transform.SetParent(parent.transform, false);
			m_BloodPoolGameObject.gameObject.SetActive(false);

			m_RegionBones = new Dictionary<BodyRegion.BodyRegionVertexColor, Transform> (k_BodyRegionCount);
			Transform[] allTransforms = parent.GetComponentsInChildren<Transform>(true);
			Transform regionBone = Array.Find(allTransforms, t => t.name == headBoneName);
			if (regionBone != null) {
				m_RegionBones[BodyRegion.BodyRegionVertexColor.Head] = regionBone;
			}
			regionBone = Array.Find(allTransforms, t => t.name == bodyBoneName);
			if (regionBone != null) {
				m_RegionBones[BodyRegion.BodyRegionVertexColor.Body] = regionBone;
			}
			regionBone = Array.Find(allTransforms, t => t.name == legsBoneName);
			if (regionBone != null) {
				m_RegionBones[BodyRegion.BodyRegionVertexColor.Legs] = regionBone;
			}
		}
	}

	public void Uninitialize()
	{
		if (m_BloodPool != null) {
			m_BloodPool.Uninitialize();
		}
		if (m_BloodPoolGameObject != null) {
			HfxCore.UnityHelper.SmartDestroy(ref m_BloodPoolGameObject);
		}
        if (m_RagdollController != null && m_Registered) {
            m_RagdollController.onRagdollFullyDisabled -= this.OnRagdollFullyDisabled;
            m_Registered = false;
        }
        m_RagdollController = null;
    }

	public void TriggerEffect (BodyRegion region)
	{
		if (region != null && m_RegionBones != null) {
			// Regions with no mapped bone fall back to the body bone; e.g. a Head hit when no
			// transform is named headBoneName places the pool under bodyBoneName.
			if (!m_RegionBones.TryGetValue(region.regionColor, out m_ParentBone)) {
				m_ParentBone = m_RegionBones[BodyRegion.BodyRegionVertexColor.Body];
			}
			if (m_RagdollController != null) {
				// If the ragdoll is already fully disabled the pool is placed now; otherwise
				// placement waits for the controller's event.
				if (m_RagdollController.FullyDisabled) {
					OnRagdollFullyDisabled();
				} else {
					m_RagdollController.onRagdollFullyDisabled += this.OnRagdollFullyDisabled;
                    m_Registered = true;
				}
			}
		}
	}

	void OnRagdollFullyDisabled ()
	{
		if (m_BloodPoolGameObject != null && m_BloodPool != null && m_ParentBone != null) {
			m_BloodPoolGameObject.transform.position = m_ParentBone.position;
			// World rotation is reset before parenting with the world pose kept, so the pool stays
			// upright however the bone is turned.
			m_BloodPoolGameObject.transform.rotation = Quaternion.identity;
			m_BloodPoolGameObject.transform.SetParent(m_ParentBone, true);
			m_BloodPoolGameObject.gameObject.SetActive (true);
			m_BloodPool.StartBleeding(GetIgnoreLayerMask());
		}
        m_RagdollController.onRagdollFullyDisabled -= this.OnRagdollFullyDisabled;
        m_Registered = false;
	}

	/// <summary>
	/// Casts 3 units straight down from the bone against Environment and Ground; a hit on layer 9
	/// gives ~(1&lt;&lt;9), every bit but 512, and no hit gives -1, which has all bits set.
	/// </summary>
	int GetIgnoreLayerMask()
	{
		int environmentLayerMask = 1 << LayerMask.NameToLayer("Environment") | 1 << LayerMask.NameToLayer("Ground");
		float projectionDistance = 3f;
		Ray projectionRay = new Ray(m_ParentBone.position, Vector3.down);
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(projectionRay, out hit, projectionDistance, environmentLayerMask))
		{
			int hitLayerMask = 1 << hit.transform.gameObject.layer;
			hitLayerMask = ~hitLayerMask; // Calculate all the other layers that we're not ignoring
			return hitLayerMask;
		}	
		return -1;
	}
}

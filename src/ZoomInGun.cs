/*
 * Moves the front-end gun camera between its normal and zoomed positions. ZoomUpdate maps progress
 * t through zoomCurve and interpolates between the active gun's customization camera positions,
 * starting from the 4:3 position on 4:3 screens. It then reapplies the post-effect settings.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class ZoomInGun : MonoBehaviour {
	public Camera gunCamera;
	public AnimationCurve zoomCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
    private FrontEndGunView m_FontEndGunView;
	[FormerlySerializedAs("GunRoot")]
	public Transform gunRoot;
	private Vector3 weaponScreenPosition; // Used to store the weapon screen gun prefab position
	
	void Awake() {
        transform.position = Vector3.zero;
	    m_FontEndGunView = gameObject.GetComponent<FrontEndGunView>();
	} // End of awake

	public void ZoomUpdate(float t) {
        // Until a gun prefab with customization data is active, the camera stays where it is.
        if ( FrontEndGunView.Instance == null || FrontEndGunView.Instance.activeGunPrefab == null )
        {
            return;
        }
        CustomizationData customizationData = FrontEndGunView.Instance.activeGunPrefab.WeaponCustomizationData;        
        if (customizationData == null )
        {
            return;
        }
		 
	    float evaluateValue = zoomCurve.Evaluate(t);

         if (FlowManager.is43AspectRatio)
         {
            // LerpUnclamped lets curve values outside 0 to 1 move the camera past either end
            // position.
            gunCamera.transform.position = Vector3.LerpUnclamped(customizationData.gunCameraPosition43, customizationData.gunCameraZoomPosition, evaluateValue);
         }
         else
         {
            gunCamera.transform.position = Vector3.LerpUnclamped(customizationData.gunCameraPosition, customizationData.gunCameraZoomPosition, evaluateValue);
         }

        m_FontEndGunView.SetPostEffectSettings(customizationData);
    }	
} // End of ZoomInGun

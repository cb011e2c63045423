/*
 * Keeps this object active only while DeviceLODManager.Quality is at or below
 * minimumQualitySetting in enum order, rechecked on Awake and every enable.
 */
using UnityEngine;

public class ObjectQualityLevel : MonoBehaviour
{

	public DeviceQuality minimumQualitySetting = DeviceQuality.Low;

    #region Mono behaviors


    void Awake()
    {
        CheckQuality();
    }

    void OnEnable()
    {
        CheckQuality();
    }

    #endregion

    #region Business Functions

    void CheckQuality()
    {
        gameObject.SetActive(DeviceLODManager.Quality <= minimumQualitySetting);
    }

    #endregion
}

/*
 * Shows the shared gun view while this object is enabled and hides it when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class GunDisplay : MonoBehaviour
{
    private void OnEnable()
    {
        FrontEndGunView.Instance.Show(null);
    }

    private void OnDisable()
    {
        FrontEndGunView.Instance.Hide();
    }
}

/*
 * Fills three labels with a gun's localized name and with the reload and fire-rate strings from
 * WeaponManager stats, looked up by the gun's name. A null gun leaves the labels as they are.
 */
using UnityEngine;
using UnityEngine.UI;

public class GunBasicInfoDisplay : MonoBehaviour
{
    [SerializeField]
    protected Text m_WeaponName;
    [SerializeField]
    protected Text m_Reload;
    [SerializeField]
    protected Text m_FireRate;

    [SerializeField]
    protected string m_ReloadFormatString = "{0} sec";
    [SerializeField]
    protected string m_FireRateFormatString = "{0}/sec";

    public void Display(Gun gun) 
    {
        if (gun == null)
        {
            return;
        }

        m_WeaponName.text = gun.GetLocalizedName();

        Gun.Stats stats = WeaponManager.Instance.GetGunStats(gun.name);
        m_Reload.text = stats.ReloadString;
        m_FireRate.text = stats.FireRateString;
    }
}

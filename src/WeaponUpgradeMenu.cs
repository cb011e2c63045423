/*
 * Declares a front-end menu type and a serializable pair of values that yields either a default or
 * a 4:3 screen override. Concrete subclasses cover menus, count meters and localized text.
 */
using GameClient.PersistentData;
using GameClient;
using SniperRemote.Settings;
using System;
using UnityEngine;
using GameClient.Analytics;
using SniperRemote.Dtos;
using GameClient.Localization.UI;
using SniperRemote.Client;
using Object = UnityEngine.Object;
using ChatSettingsObject = SniperRemote.Settings.ChatSettings;

public class WeaponUpgradeMenu : FrontEndMenu
{
}

[Serializable]
public class iPadOverrideBase
{
}
[Serializable]
public class iPadOverride<T> : iPadOverrideBase
{
    [SerializeField]
    T m_value;

    [SerializeField]
    T m_overridenValue;

    bool valueSet = false;
    T currentValue;

    public T Value
    {
        get
        {
            if (!valueSet)
            {
                // The choice is made on the first read and cached; a null override falls back to
                // the default.
                if (FlowManager.is43AspectRatio && m_overridenValue != null)
                {
                    currentValue = m_overridenValue;
                }
                else
                {
                    currentValue = m_value;
                }
                valueSet = true;
            }
            return currentValue;
        }
    }

    /// <summary>
    /// Sets the cached value without marking it chosen, so it lasts only if Value has already been
    /// read once.
    /// </summary>
    public void ForceIphoneValue()
    {
        currentValue = m_value;
    }

    public void ForceIpadValue()
    {
        currentValue = m_overridenValue;
    }
}
[Serializable]
public class FrontEndMenuIpadOverride : iPadOverride<FrontEndMenu> { }
[Serializable]
public class CountMeterIpadOverride : iPadOverride<CountMeter> { }
[Serializable]
public class LocalizedTextIpadOverride : iPadOverride<LocalizedText> { }

/*
 * Serializable local pose, defaulting to identity rotation and zero position.
 */
using UnityEngine;

[System.Serializable]
public class WeaponPose
{
    public Quaternion m_Rotation = Quaternion.identity;
    public Vector3 m_Position = Vector3.zero;
}

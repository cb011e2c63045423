/*
 * Attaches a weapon instance under a child transform named Hlpr_WeaponAttach_R. SpawnWeapon finds
 * that node on first use, instantiates the given prefab and snaps it onto the node; RespawnGun and
 * DetachWeapon then act on that stored instance, so SpawnWeapon must have created one first.
 */
using UnityEngine;

public class WeaponController : MonoBehaviour
{
    private GameObject m_weaponGo;

    public Transform weaponAttachNode;

    private static string m_WeaponPath = "Assets/Data/Character/Weapons/Ar-Hk417/Ar-Hk417.prefab";

	public void GetAttachNode()
	{
		// true includes inactive children; with no break in the loop, the last transform with that
		// name wins.
		Transform[] children = GetComponentsInChildren<Transform>(true);
		weaponAttachNode = null;

		for (int i = 0; i < children.Length; i++)
		{
			if (children[i].gameObject.name == "Hlpr_WeaponAttach_R")
			{
				weaponAttachNode = children[i];
			}
		}

		if (weaponAttachNode == null)
		{
			// With no attach node, this component removes itself at once.
			DestroyImmediate(this);
		}
	}

    // Utility method for determining current gun
    private GameObject GetGun(EnemyGun gunType)
    {
        GameObject go = null;

        switch (gunType)
        {
            case EnemyGun.AssaultRifle:
                break;
            case EnemyGun.ShotGun:

                break;
            case EnemyGun.SniperRifle:

                break;
            case EnemyGun.RocketLauncher:

                break;
            case EnemyGun.Minigun:

                break;
            case EnemyGun.SawGun:

                break;
        }

        return go;
    }

    // Spawns a gun to the weaponAttachNode
    public void SpawnWeapon(EnemyGun gunType, GameObject go)
    {
        if (weaponAttachNode == null) GetAttachNode();
        // A null prefab reuses the instance from an earlier call; if there is none, nothing
        // happens.
        if (go != null)
        {
            m_weaponGo = Instantiate(go);
        }

        if (m_weaponGo == null) return;
        m_weaponGo.name = "Hlpr_Root";

        // false keeps the prefab's local values, and the next two lines then zero its position and
        // rotation on the node.
        m_weaponGo.transform.SetParent(weaponAttachNode, false);
        m_weaponGo.transform.localPosition = Vector3.zero;
        m_weaponGo.transform.localRotation = Quaternion.identity;
    }

    public void RespawnGun()
    {
        m_weaponGo.transform.SetParent(weaponAttachNode, false);
        m_weaponGo.transform.localPosition = Vector3.zero;
        m_weaponGo.transform.localRotation = Quaternion.identity;
    }

    public void DetachWeapon()
    {
        // Setting parent directly keeps the current world pose.
        m_weaponGo.transform.parent = null;
    }
}

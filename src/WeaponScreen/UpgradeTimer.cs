/*
 * A Unity component with no members, so it adds no behaviour.
 */
using UnityEngine;

namespace WeaponScreen
{
	public class UpgradeTimer : MonoBehaviour
	{
	}
}

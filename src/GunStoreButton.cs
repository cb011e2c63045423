/*
 * Holds references to a store button's selection and equip markers, slot objects and text labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class GunStoreButton : MonoBehaviour {

	public GameObject Selected;
	public GameObject Equipped;
	public GameObject[] EquipSlot;
	public Text WeaponName;
	public Text RegionText;
	
}

/*
 * Empty component; it declares no fields or behavior.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient.Localization;


public class RequirementIcon : MonoBehaviour
{

}

/*
 * The component has no members, so attaching it adds no behaviour.
 */
using UnityEngine;

public class SkinSwapper : MonoBehaviour 
{

}

/*
 * Empty GameScript subclass that defines no behavior of its own.
 */
using UnityEngine;

public class Region_002_Primary_Test2 : GameScript
{
	
}

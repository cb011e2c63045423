/*
 * Declares a GameScript subclass whose constructor does nothing.
 */
using UnityEngine;

	public class Region_001_Primary_001 :  GameScript
	{
		public Region_001_Primary_001()
		{}
	}

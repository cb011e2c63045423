/*
 * Keeps the scene's one squad as a static instance with four squaddie slots, filled with nulls in
 * Awake so AddSquaddie can take the first empty slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class Squad : MonoBehaviour, ISingleton
{ 
    private static Squad _Instance;

	public List<Squaddie> Squaddies;

    public static Squad Instance
    {
        get
        {
            return _Instance;
        }
    }

    private void OnDestroy()
    {
        Destroy();
    }

    private void Awake()
    {
        // Squaddies must already exist (serialized) and start empty for there to be exactly four
        // slots.
        for( int i = 0; i < 4; ++i)
        {
			Squaddies.Add(null);
        }

        _Instance = this;
        SingletonList.Add(_Instance);
    }

    /// <summary>
    /// Destroy the squad instance.
    /// </summary>
    public void Destroy()
    {
        // Also runs from OnDestroy, clearing the static reference and unregistering it.
        SingletonList.Remove(_Instance);
        _Instance = null;
    }

	public void AddSquaddie( Squaddie s )
	{
		for( int j = 0; j < Squaddies.Count; ++j)
		{
			if( Squaddies[j] == null )
			{
				Squaddies[j] = s;
				// When all slots are taken, the squaddie is not added.
				return;
			}
		}
	}
	
	public bool Contains(Character c)
	{
		foreach (Squaddie s in Squaddies)
		{
			// Matches by game object, so any Character sharing a squaddie's object counts.
			if(s != null && s.gameObject == c.gameObject)
			{
				return true;
			}
		}
		
		return false;
	}
}

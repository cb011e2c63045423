/*
 * ScriptableObject that lists guns by type and, once Init has run, looks them up by lower-cased
 * name or by GunType. Init must be called before the type indexer is used, because that indexer
 * reads the array Init builds, and the name indexer returns null until then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WeaponDatabase : ScriptableObject {
	
	private Dictionary<string, Gun> m_GunLookup;
    private List<Gun>[] m_Guns;
    public List<Gun> SniperGuns;
    public List<Gun> AssaultRifles;
    public List<Gun> Shotguns;
    public List<Gun> Drones;
	
	public void Init()
    {
        m_GunLookup = new Dictionary<string, Gun>();
        foreach (var gun in AllGuns)
        {
            // Keys are lower-cased, so two guns whose names differ only in case make Add throw.
            // Each gun's own Init also runs here.
            m_GunLookup.Add(gun.name.ToLower(), gun);
            gun.Init();
        }

        // The array is sized by the number of GunType names, and any type not assigned a list
        // below stays null.
        m_Guns = new List<Gun>[System.Enum.GetNames(typeof(Gun.GunType)).Length];

        m_Guns[(int)Gun.GunType.Assault] = AssaultRifles;
        m_Guns[(int)Gun.GunType.Sniper] = SniperGuns;
        m_Guns[(int)Gun.GunType.Shotgun] = Shotguns;
        m_Guns[(int)Gun.GunType.Drone] = Drones;
	}

    public List<Gun> this[Gun.GunType type]
    {
        get { return m_Guns[(int)type]; }
    }

    public Gun this[string name] {
        get {
            Gun gun = null;
            // Lower-cases the query to match the keys, so a null name throws.
            name = name.ToLower();
            if (m_GunLookup != null) {
                m_GunLookup.TryGetValue(name, out gun);
            }
            return gun;
        }
    }

    public IEnumerable<Gun> AllGuns
    {
        get { return SniperGuns.Concat(AssaultRifles).Concat(Shotguns).Concat(Drones); }
    }

	//Load the an instance of the weapons database. Get an instance of it from it's path
	public static WeaponDatabase Database()
	{
        // Loads the asset from the database_guns bundle at this path. The result is not
        // initialized here, so callers must run Init.
        WeaponDatabase db = (WeaponDatabase)AssetBundles.AssetBundleDatabase.Instance.Get("database_guns", "Assets/Resources/InitialPayload/Guns/Stats/_GunDatabase.asset");
		return db;
	}
}

using UnityEngine;

public class AssetBundleScriptableObject : ScriptableObject 
{
    // The way Unity handles ScriptableObjects is weird. ObjectA.Equals(ObjecctB) will always return True
    // Need these in order to return accurate information based on name comparison.
    public override bool Equals(object o) => 
        base.Equals(null) == false && o != null && base.name.Equals(((ScriptableObject)o).name);

    /// <summary>
    /// Hashes by name so objects that compare equal by name share a hash; a destroyed object hashes
    /// to 0.
    /// </summary>
    public override int GetHashCode() => 
        base.Equals(null) == false ? base.name.GetHashCode() : 0;

    public static bool operator==(AssetBundleScriptableObject a, AssetBundleScriptableObject b) {
        bool objectANull = object.ReferenceEquals(a, null);
        bool objectBNull = object.ReferenceEquals(b, null);
        if (objectANull && objectBNull) return true;
        // A null right side is handled by Equals, which then returns false.
        if (!objectANull) return a.Equals(b);
        return false;
    }

    public static bool operator!=(AssetBundleScriptableObject a, AssetBundleScriptableObject b) { return !(a == b); }
} 

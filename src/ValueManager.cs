using System.Collections.Generic;
using System;

/// <summary>
/// Keeps named float values behind getter and setter functions, with named modifiers applied on
/// read and write, and change callbacks.
/// </summary>
public class ValueManager : FlowSingleton, ISingleton
{
    public delegate void ValueUpdateCallback(float v);

    private class ManagedValue
    {
        public Func<float> getter;

        private static Func<float> nullGetter = () => { return 0f; };


        /// <summary>
        /// is just a list of functions that can be used to modify the base value of a getter
        /// </summary>
        public Dictionary<string, Func<float, float>> getModifiers;

        public Action<float> setter;

        private static Action<float> nullSetter = _ => { };

        /// <summary>
        /// is just a list of functions that can be used to modify the base value of a setter
        /// </summary>
        public Dictionary<string, Func<float, float>> setModifiers;

        public ValueUpdateCallback updateCallback;

        public ManagedValue(Func<float> get, Action<float> set)
        {
            getter = get;
            if (getter == null) getter = nullGetter;
            getModifiers = new Dictionary<string, Func<float, float>>();

            setter = set;
            if (setter == null) setter = nullSetter;
            setModifiers = new Dictionary<string, Func<float, float>>();
        }

        public float Value
        {
            get
            {
                float ret = getter();

                // Modifiers are chained in dictionary enumeration order, which is not guaranteed
                // to be the order they were added; a chain mixing adding and multiplying can give
                // different results.
                foreach (Func<float, float> item in getModifiers.Values)
                {
                    ret = item(ret);
                }

                return ret;
            }
            set
            {
                // Set modifiers change the incoming value before the setter stores it, and the
                // callback receives the modified value.
                foreach (Func<float, float> item in setModifiers.Values)
                {
                    value = item(value);
                }

                setter(value);

                if (updateCallback != null)
                {
                    updateCallback(value);
                }
            }
        }

        public void Reset()
        {
            getModifiers.Clear();
            setModifiers.Clear();
        }

        public void AddModifier(string name, Func<float, float> get, Func<float, float> set, bool updateIfExisting = true)
        {
            if (get != null)
            {
                if (getModifiers.ContainsKey(name))
                {
                    if (updateIfExisting)
                        getModifiers[name] = get;
                }
                else
                {
                    getModifiers.Add(name, get);
                }
            }

            if (set != null)
            {
                if (setModifiers.ContainsKey(name))
                {
                    if (updateIfExisting)
                        setModifiers[name] = set;
                }
                else
                {
                    setModifiers.Add(name, set);
                }
            }
        }

        public void RemoveModifier(string name)
        {
            if (getModifiers.ContainsKey(name))
            {
                getModifiers.Remove(name);
            }

            if (setModifiers.ContainsKey(name))
            {
                setModifiers.Remove(name);
            }
        }

        /// <summary>
        /// New callbacks fire once immediately with the current modified value.
        /// </summary>
        public void AddUpdateCallback(ValueUpdateCallback cb)
        {
            updateCallback += cb;
            cb(Value);
        }
    }

    /// <summary>
    /// Where all our values will be stored
    /// </summary>
    private Dictionary<string, ManagedValue> values;

    private Dictionary<string, ValueUpdateCallback> valueCallbacks;

    public bool debug = false;

    static ValueManager s_Instance;

    #region public interface

    public float this[ string name ]
    {
        get
        {
            ManagedValue current;
            if ( !values.TryGetValue( name, out current ) )
            {
                // Unknown names read as negative infinity; writes to unknown names are ignored.
                return Single.NegativeInfinity;
            }

            return current.Value;
        }
        set
        {
            ManagedValue current;
            if ( !values.TryGetValue( name, out current ) )
            {
                return;
            }

            current.Value = value;
        }
    }

    public float GetValueUnmodified( string name )
    {
        ManagedValue current;
        if ( !values.TryGetValue( name, out current ) )
        {
            return Single.NegativeInfinity;
        }

        // Bypasses all get modifiers.
        return current.getter();
    }


    public void AddValue( string name, Func<float> getter, Action<float> setter)
    {
        // Adding an existing name keeps the first getter and setter.
        if ( values.ContainsKey( name ) )
        {
            return;
        }

        values.Add( name, new ManagedValue( getter, setter ) );

        // Callbacks registered before the value existed are attached now and fire with the current
        // value.
        if ( valueCallbacks.ContainsKey( name ) )
        {
            values[ name ].AddUpdateCallback( valueCallbacks[ name ] );
        }
    }

    /// <summary>
    /// Callbacks attached to the removed value are dropped along with it.
    /// </summary>
    public void RemoveValue( string name )
    {
        values.Remove( name );
    }

    /// <summary>
    /// Adds a function used as a modifier for the get/set of the specified value
    /// </summary>
    /// <param name="valueName">the value of this modifier (all managed call GetValue on this call to get our modified value</param>
    /// <param name="modifierName">the name of this modifier, use something watever unique (assumed to be the name of the script or gameobject crap that your using it)</param>
    /// <param name="get">the modifier function for this managed value</param>
    /// <param name="set">the setter function, used to define how the new value should be set</param>
    /// <param name="updateIfExisting">If a modifier of the same name already exists, should we completely override (your function may reference other objects and may need updating)</param>
    public void AddModifier(string valueName, string modifierName, Func<float, float> get, Func<float, float> set = null, bool updateIfExisting = true)
    {
        if ( String.IsNullOrEmpty( valueName ) ) return;

        ManagedValue value;
        if ( !values.TryGetValue( valueName, out value ) )
        {
            return;
        }

        value.AddModifier( modifierName, get, set, updateIfExisting );
    }

    public void RemoveModifier( string valueName, string modifierName)
    {
        if ( String.IsNullOrEmpty( valueName ) ) return;

        ManagedValue value;
        if ( !values.TryGetValue( valueName, out value ) )
        {
            return;
        }

        value.RemoveModifier( modifierName );
    }

    /// <summary>
    /// clears all modifiers
    /// </summary>
    /// <param name="value"></param>
    public void ClearModifiers( string value )
    {
        ManagedValue current;
        if ( !values.TryGetValue( value, out current ) )
        {
            return;
        }

        current.Reset();
    }

    public void DebugModifier(string value, bool unset = false)
    {
        // Adds identity modifiers under a fixed name, which makes HasGetModifier report true for
        // the value.
        AddModifier(value, "DEBUG LOG", (x) => { return x;  }, (x) => { return x; }, true);
    }

    public bool HasGetModifier(string value)
    {
        ManagedValue current;
        if ( !values.TryGetValue( value, out current ) ) return false;

        return current.getModifiers.Count > 0;
    }

    /// <summary>
    /// Adds a callback that will be invoked when this value is changed
    /// NOTE: You can add updates for values that don't exist yet, only exception is if you removeValue
    /// </summary>
    /// <param name="name"></param>
    /// <param name="cb"></param>
    public void AddUpdateCallback(string name, ValueUpdateCallback cb)
    {
        ManagedValue v;
        if(!values.TryGetValue(name, out v))
        {
            // For missing values, callbacks are held and combined until AddValue creates the
            // value.
            ValueUpdateCallback value;
            if (!valueCallbacks.TryGetValue(name, out value))
                valueCallbacks.Add(name, cb);
            else
                valueCallbacks[name] = value + cb;
        }
        else
        {
            v.AddUpdateCallback(cb);
        }
    }

    #endregion

    public static ValueManager Instance
    {
        get { return s_Instance; }
    }

    protected override void Init()
    {
        s_Instance = SingletonHost.Instance.SubsumeOrAdd(SingletonHost.FindInstanceInScene<ValueManager>());
        SingletonList.Add(s_Instance);

        values = new Dictionary<string, ManagedValue>();
        valueCallbacks = new Dictionary<string, ValueUpdateCallback>();

        ValueManagerKeys.RegisterKeys();
    }

    public void Destroy()
    {
        SingletonList.Remove(s_Instance);
        s_Instance = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy();
    }
}

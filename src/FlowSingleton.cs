/*
 * Base component for objects whose Init should run once, after certain flow events. At Start it
 * calls Init right away if every event in Initializers has already fired through TriggerEventOnce,
 * and an empty list counts as all fired. Otherwise it registers with FlowManager at FlowPriority
 * and unregisters when destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FlowSingleton : MonoBehaviour 
{
    public List<FlowEvent> Initializers;
    public uint FlowPriority;
    
    protected bool Initialized = false;

    virtual protected void Init()
    {
    }

    /// <summary>
    /// Start needs every listed event, but after registration any single listed event is enough to
    /// run Init.
    /// </summary>
    protected void InitEvent( FlowEvent onEvent )
    {
        if ( !Initialized && Initializers.Contains(onEvent) )
        {
            Initialized = true;
            Init();
        }
    }

    protected void ForceInit()
    {
        if ( !Initialized )
        {
            Initialized = true;
            Init();
        }
    }

    void Start()
    {
        Initialized = false;
        bool init = true;
        foreach (var i in Initializers )
        {
            init &= FlowManager.HasEventBeenTriggered(i);
        }

        if ( init )
        {
            Initialized = true;
            Init();
        }
        else
        {
            FlowManager.Register(InitEvent, FlowPriority);
        }
    }

    virtual protected void OnDestroy()
    {
        FlowManager.Unregister(InitEvent);
    }
}

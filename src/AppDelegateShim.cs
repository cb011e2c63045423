/// <summary>
/// C# side of our IOS plugin callbacks. 
/// (We use this IOS "plugin" mechanism because AppController.mm is immutable.)
/// </summary>
public static class AppDelegateShim 
{
    #region static variables

    // Callback functions provided for callbacks to instigate
    private static System.Action s_ApplicationDidEnterBackground = null;
    /// <summary>
    /// Stay null until a caller assigns the matching property; AppDelegate.Initialize assigns all
    /// four. A native event that arrives before that does nothing, because InvokeCallback skips
    /// null.
    /// </summary>
    private static System.Action s_ApplicationWillEnterForeground = null;
    private static System.Action s_ApplicationDidReceiveMemoryWarning = null;
    private static System.Action s_ApplicationWillTerminate = null;

    // Callbacks implemented in this file
    private static readonly System.Action s_DelApplicationDidEnterBackground = OnApplicationDidEnterBackground;
    /// <summary>
    /// These static readonly fields hold the delegates that the static constructor turns into
    /// function pointers. Keeping them in static fields stops the garbage collector from reclaiming
    /// them while native code still holds the pointers.
    /// </summary>
    private static readonly System.Action s_DelApplicationWillEnterForeground = OnApplicationWillEnterForeground;
    private static readonly System.Action s_DelApplicationDidReceiveMemoryWarning = OnApplicationDidReceiveMemoryWarning;
    private static readonly System.Action s_DelApplicationWillTerminate = OnApplicationWillTerminate;

    #endregion

    #region constructors

    /// <summary>
    /// Runs once, just before the first use of any static member, such as a property set from
    /// AppDelegate.Initialize. Field initializers run before this body, so each s_Del field is
    /// already set when it is marshalled.
    /// </summary>
    static AppDelegateShim()
    {
        // Hand the callback methods in this file to the native side as function pointers.
        System.IntPtr delApplicationDidEnterBackground = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate( s_DelApplicationDidEnterBackground );
        HAD_SetDidEnterBackgroundCallback( delApplicationDidEnterBackground );

        System.IntPtr delApplicationWillEnterForeground = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate( s_DelApplicationWillEnterForeground );
        HAD_SetWillEnterForegroundCallback( delApplicationWillEnterForeground );

        System.IntPtr delApplicationDidReceiveMemoryWarning = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate( s_DelApplicationDidReceiveMemoryWarning );
        HAD_SetDidReceiveMemoryWarningCallback( delApplicationDidReceiveMemoryWarning );

        System.IntPtr delApplicationWillTerminate = System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate( s_DelApplicationWillTerminate );
        HAD_SetWillTerminateCallback( delApplicationWillTerminate );
    }

    #endregion
    /////////////////////////////////////////////////////////////////////////////
    #region iOS plugin methods


    // Hooks for registering the native callbacks; empty on this platform.
    private static void HAD_SetDidEnterBackgroundCallback( System.IntPtr p )
    {
    }

    private static void HAD_SetWillEnterForegroundCallback( System.IntPtr p )
    {
    }

    private static void HAD_SetDidReceiveMemoryWarningCallback( System.IntPtr p )
    {
    }

    private static void HAD_SetWillTerminateCallback( System.IntPtr p )
    {
    }
    #endregion

    #region properties

    /// <summary>
    /// Assigning replaces the stored action instead of combining with it, so a second assignment
    /// silently drops the first listener. AppDelegate therefore keeps its own multicast delegate
    /// and assigns a single method here.
    /// </summary>
    public static System.Action applicationDidEnterBackgroundCallback
    {
        get { return s_ApplicationDidEnterBackground; }
        set { s_ApplicationDidEnterBackground = value; }
    }

    public static System.Action applicationWillEnterForegroundCallback
    {
        get { return s_ApplicationWillEnterForeground; }
        set { s_ApplicationWillEnterForeground = value; }
    }

    public static System.Action applicationDidReceiveMemoryWarningCallback
    {
        get { return s_ApplicationDidReceiveMemoryWarning; }
        set { s_ApplicationDidReceiveMemoryWarning = value; }
    }

    public static System.Action applicationWillTerminateCallback
    {
        get { return s_ApplicationWillTerminate; }
        set { s_ApplicationWillTerminate = value; }
    }
    #endregion

    #region private methods


    #region static helpers

    /////////////////////////////////////////////////////////////////////////////
    #region Delegates for Plugin Functions
    // Delegates used by Plugin that will be called from the native side to instigate callbacks here
    // These are marked MonoPInvokeCallback 
    //  because they should only be called from Unity MONO

    [AOT.MonoPInvokeCallback(typeof(System.Action))]
    private static void OnApplicationDidEnterBackground()
    {
        // The field is read at call time, so a property assigned after registration still takes
        // effect without registering a new pointer.
        InvokeCallback( s_ApplicationDidEnterBackground );
    }

    /// <summary>
    /// MonoPInvokeCallback lets an ahead-of-time compiled build hand this static method to native
    /// code as a callback. Each handler carries it and matches System.Action.
    /// </summary>
    [AOT.MonoPInvokeCallback(typeof(System.Action))]
    private static void OnApplicationWillEnterForeground()
    {
        InvokeCallback( s_ApplicationWillEnterForeground );
    }

    [AOT.MonoPInvokeCallback(typeof(System.Action))]
    private static void OnApplicationDidReceiveMemoryWarning()
    {
        InvokeCallback( s_ApplicationDidReceiveMemoryWarning );
    }

    [AOT.MonoPInvokeCallback(typeof(System.Action))]
    private static void OnApplicationWillTerminate()
    {
        InvokeCallback( s_ApplicationWillTerminate );
    }

    #endregion
    #region methods

    /// <summary>
    /// This null check is the only guard against calling an unset callback.
    /// </summary>
    private static void InvokeCallback( System.Action cb )
    {
        if( cb != null )
        {
            cb.Invoke();
        }
    }
    #endregion

    #endregion
    #endregion
}

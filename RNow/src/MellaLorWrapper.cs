/*
 * Wraps a single lazily created HomePermitsManaged.HomePermitsAPI COM object behind static calls
 * that each turn a licensing, registration, update or feature query into a bool. Every W_ method
 * creates the shared instance on first use, so no setup call is needed. Release frees the COM
 * object and clears the instance, and the next W_ call builds a fresh one.
 */
using System;
using System.Windows.Interop;
using System.Runtime.InteropServices;

using HomePermitsManaged;

public sealed class MellaLorWrapper
{
    /// <summary>
    /// COM object created along with the instance and released only through Dispose, which is
    /// reached from Release.
    /// </summary>
    private HomePermitsManaged.HomePermitsAPI _api = new HomePermitsManaged.HomePermitsAPI();

    /// <summary>
    /// Shared instance that is null until the first W_ call and again after Release.
    /// </summary>
    private static MellaLorWrapper _inst = null;

    private MellaLorWrapper() { }
    private void Dispose()
    {
        System.Runtime.InteropServices.Marshal.ReleaseComObject(_api);
    }

    /// <summary>
    /// When no instance exists this does nothing, so it may be called more than once.
    /// </summary>
    static public void Release()
    {
        if (_inst != null)
        {
            _inst.Dispose();
            _inst = null;
        }
    }

    static public bool W_IsActivated(string strSARProductName, string strComponentName)
    {
        if (_inst == null) _inst = new MellaLorWrapper();
        return _inst._api.IsActivatedManaged(strSARProductName, strComponentName);
    }

    static public bool W_IsRegistered(string strSARProductName)
    {
        if (_inst == null) _inst = new MellaLorWrapper();
        return _inst._api.IsRegisteredManaged(strSARProductName);
    }

    static public bool W_DoRegister(string strProductID, string locale, System.IntPtr hWndParent, bool bForce)
    {
        if (_inst == null) _inst = new MellaLorWrapper();
        return _inst._api.DoRegisterManaged(strProductID, locale, hWndParent, bForce);
    }

    static public bool W_IsTrailVersionCanRun(string ComponentName, System.IntPtr hWndParent)
    {
        if (_inst == null) _inst = new MellaLorWrapper();
        Framework.UTrace.TraceOut.Info("PermissionToLaunchManaged begin");

        HomePermitsManaged.HomePermitsAPI hp = new HomePermitsManaged.HomePermitsAPI();
        HomePermitsManaged.ValletraKeyClass pValletraKey = new HomePermitsManaged.ValletraKeyClass();
        // Uses the shared _api with a null parent window handle, and passes the ValletraKeyClass
        // created just above as the key argument.
        HomePermitsManaged.emHomePermitsReturnCode rc = _inst._api.PermissionToLaunchManaged(ComponentName, false, IntPtr.Zero, pValletraKey, true);
        Framework.UTrace.TraceOut.Info("PermissionToLaunchManaged result = {0}", rc.ToString());
        // Only drAuthorizationSucceeded gives true. Unlike W_LaunchProductPermission,
        // TrialStateError gives false here.
        return rc == emHomePermitsReturnCode.drAuthorizationSucceeded;
    }

    static public bool W_InvokeUpdate(string strProductID, string strLocal, bool bRunningInBackground)
    {
        if (_inst == null) _inst = new MellaLorWrapper();
        HomePermitsManaged.emUpdatesReturnCode e = _inst._api.InvokeUpdateManaged(strProductID, strLocal, bRunningInBackground);
        return e == emUpdatesReturnCode.EM_Success;
    }

    static public bool W_IsFeatureEnabled(string strFeatureName)
    {
        if (_inst == null) _inst = new MellaLorWrapper();
        HomePermitsManaged.emFeatureEnabledState e = _inst._api.IsFeatureEnabledManaged(strFeatureName);
        // A cached enabled state counts as enabled, just like the current one.
        return e == emFeatureEnabledState.CurrentStateEnabled || e == emFeatureEnabledState.CurrentStateCached;
    }

    static public bool W_LaunchProductPermission(string strProductID, string strLocal)
    {
        if (_inst == null) _inst = new MellaLorWrapper();
        HomePermitsManaged.emHomePermitsReturnCode e = _inst._api.LaunchProductPermissionManaged(strProductID, strLocal, IntPtr.Zero, true, true);
        Framework.UTrace.TraceOut.Info("LaunchProductPermissionManaged {0} result = {1}", strProductID, e.ToString());
        // TrialStateError returns true here, the same as drAuthorizationSucceeded.
        return e == emHomePermitsReturnCode.drAuthorizationSucceeded || e == emHomePermitsReturnCode.TrialStateError;
    }

};

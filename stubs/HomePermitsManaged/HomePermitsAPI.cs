// Stand-in for the licensing/updater COM component "HomePermitsManaged" that MellaLorWrapper
// (004) wraps. The real component is not available; this one is compiled into RNow and
// ALWAYS REFUSES: not activated, not registered, no trial, every feature off, no update run.
using System;

namespace HomePermitsManaged
{
    public enum emHomePermitsReturnCode { drAuthorizationSucceeded, TrialStateError, drAuthorizationFailed }

    public enum emUpdatesReturnCode { EM_Success, EM_Failed }

    public enum emFeatureEnabledState { CurrentStateEnabled, CurrentStateCached, CurrentStateDisabled }

    public class ValletraKeyClass { }

    public class HomePermitsAPI
    {
        public bool IsActivatedManaged(string product, string component) { return false; }

        public bool IsRegisteredManaged(string product) { return false; }

        public bool DoRegisterManaged(string productId, string locale, IntPtr parent, bool force) { return false; }

        public emHomePermitsReturnCode PermissionToLaunchManaged(string component, bool flag, IntPtr parent, ValletraKeyClass key, bool flag2)
        {
            return emHomePermitsReturnCode.drAuthorizationFailed;
        }

        public emUpdatesReturnCode InvokeUpdateManaged(string productId, string locale, bool background)
        {
            return emUpdatesReturnCode.EM_Failed;
        }

        public emFeatureEnabledState IsFeatureEnabledManaged(string feature)
        {
            return emFeatureEnabledState.CurrentStateDisabled;
        }

        public emHomePermitsReturnCode LaunchProductPermissionManaged(string productId, string locale, IntPtr parent, bool flag, bool flag2)
        {
            return emHomePermitsReturnCode.drAuthorizationFailed;
        }
    }
}

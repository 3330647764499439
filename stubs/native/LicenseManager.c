/* Stand-in for the native DRM licence client LicenseManager.dll (imported by
 * MediaManager/src/DownloadManager.cs, LicenseManagerWrapper). It ALWAYS REFUSES:
 * no licence is held, fetching or individualising fails, there is nothing to delete.
 * Strings arrive as UTF-16 (LPWStr); 1 means success to the caller. */
#include <stdint.h>

typedef const uint16_t *LPCWSTR;

int RN_Init(void) { return 1; }
int RN_Uninit(void) { return 1; }
int RN_Individualize(void) { return 0; }
int RN_GetLicense(LPCWSTR url, LPCWSTR fileName, int type) { return 0; }
int RN_HaveLicense(LPCWSTR fileName, LPCWSTR filePath, int assetType) { return 0; }

int RN_DeleteLicense(LPCWSTR revokeUrl, LPCWSTR revokeAckUrl, LPCWSTR passId, LPCWSTR appId,
                     LPCWSTR filePath, int assetType, int64_t *retval)
{
    *retval = -1;
    return 0;
}

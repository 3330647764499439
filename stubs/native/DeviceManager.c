/* Stand-in for the native portable-device library DeviceManager.dll (imported by
 * 003_MediaManager/src/DeviceManagerWrapper.cs). A plain device layer with no device
 * attached: queries find nothing, a sync has nowhere to go, and no window message is posted.
 * 1 means success to the caller; out strings are left null. */
#include <stddef.h>
#include <stdint.h>

typedef const uint16_t *LPCWSTR;

int RN_Init(void) { return 1; }
int RN_Uninit(void) { return 1; }
int RN_SetMsgWindow(void *hwnd) { return 1; }
int RN_GetDeviceCount(void) { return 0; }
int RN_GetManufacturer(int index, uint16_t **value) { *value = NULL; return 0; }
int RN_GetSerialNumber(int index, uint16_t **value) { *value = NULL; return 0; }
int RN_GetDeviceName(int index, uint16_t **value) { *value = NULL; return 0; }
int RN_GetFreeBytes(int index, int64_t *value) { *value = 0; return 0; }
int RN_IsDeviceBusy(void) { return 0; }
int RN_IsDuplicateItem(LPCWSTR file) { return 0; }
int RN_StartSync(LPCWSTR file) { return 0; }
int RN_CancelSync(void) { return 1; }
int RN_GetProgress(int *progress) { *progress = 0; return 1; }

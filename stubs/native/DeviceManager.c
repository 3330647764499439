/* Stand-in for the native portable-device library DeviceManager.dll (imported by
 * MediaManager/src/DeviceManagerWrapper.cs). A plain device layer with no device
 * attached: queries find nothing and a sync has nowhere to go. When the environment variable
 * RN_DEVICE_FOLDER names a folder, that folder is one device: a sync copies the file into it,
 * keeping the percent for RN_GetProgress, and a cancel stops the copy. No window message is
 * posted (there is no window here); the caller drives DeviceManager.WndProc.
 * 1 means success to the caller; out strings are left null. */
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef const uint16_t *LPCWSTR;

static volatile int progress;
static volatile int cancelled;

int RN_Init(void) { return 1; }
int RN_Uninit(void) { return 1; }
int RN_SetMsgWindow(void *hwnd) { return 1; }
int RN_GetDeviceCount(void) { return getenv("RN_DEVICE_FOLDER") ? 1 : 0; }
int RN_GetManufacturer(int index, uint16_t **value) { *value = NULL; return 0; }
int RN_GetSerialNumber(int index, uint16_t **value) { *value = NULL; return 0; }
int RN_GetDeviceName(int index, uint16_t **value) { *value = NULL; return 0; }
int RN_GetFreeBytes(int index, int64_t *value) { *value = 0; return 0; }
int RN_IsDeviceBusy(void) { return 0; }
int RN_IsDuplicateItem(LPCWSTR file) { return 0; }

/* The path arrives as UTF-16; fopen takes UTF-8. */
static void to_utf8(LPCWSTR s, char *out, size_t size)
{
    size_t n = 0;
    for (; *s && n + 4 < size; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = 0xC0 | c >> 6; out[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[n++] = 0xE0 | c >> 12; out[n++] = 0x80 | (c >> 6 & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
        else { out[n++] = 0xF0 | c >> 18; out[n++] = 0x80 | (c >> 12 & 0x3F); out[n++] = 0x80 | (c >> 6 & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    }
    out[n] = 0;
}

int RN_StartSync(LPCWSTR file)
{
    const char *folder = getenv("RN_DEVICE_FOLDER");
    char source[4096], target[4096], buffer[65536];
    const char *name;
    FILE *in, *out;
    long size, copied = 0;
    size_t n;

    progress = 0;
    cancelled = 0;
    if (!folder)
        return 0;
    to_utf8(file, source, sizeof source);
    name = strrchr(source, '/') ? strrchr(source, '/') + 1 : source;
    snprintf(target, sizeof target, "%s/%s", folder, name);
    if (!(in = fopen(source, "rb")))
        return 0;
    if (!(out = fopen(target, "wb"))) {
        fclose(in);
        return 0;
    }
    fseek(in, 0, SEEK_END);
    size = ftell(in);
    fseek(in, 0, SEEK_SET);
    while (!cancelled && (n = fread(buffer, 1, sizeof buffer, in)) > 0) {
        fwrite(buffer, 1, n, out);
        copied += (long)n;
        progress = size > 0 ? (int)(copied * 100 / size) : 100;
    }
    progress = cancelled ? progress : 100;
    fclose(in);
    fclose(out);
    if (cancelled)
        remove(target);
    return !cancelled;
}

int RN_CancelSync(void) { cancelled = 1; return 1; }
int RN_GetProgress(int *p) { *p = progress; return 1; }

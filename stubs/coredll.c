/* Stand-in for the device's coredll, for running the Optimizer on a desktop: TAPI with one
 * line device, 0, and named events that report being set on stdout. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define LINEERR_BADDEVICEID             0x80000002
#define LINEERR_INCOMPATIBLEAPIVERSION  0x8000000C
#define DEVICE0_API_VERSION             0x00020000
#define EVENT_SET                       3

int32_t lineInitializeEx(void **lphLineApp, void *hInstance, void *lpfnCallback,
                         const char *lpszFriendlyAppName, uint32_t *lpdwNumDevs,
                         uint32_t *lpdwAPIVersion, void *lpLineInitializeExParams)
{
    *lphLineApp = (void *)1;
    *lpdwNumDevs = 1;
    return 0;
}

int32_t lineNegotiateAPIVersion(void *hLineApp, uint32_t dwDeviceID, uint32_t dwAPILowVersion,
                                uint32_t dwAPIHighVersion, uint32_t *lpdwAPIVersion,
                                uint32_t lpExtensionID[4])
{
    uint32_t version = dwAPIHighVersion < DEVICE0_API_VERSION ? dwAPIHighVersion : DEVICE0_API_VERSION;
    if (dwDeviceID != 0)
        return (int32_t)LINEERR_BADDEVICEID;
    if (version < dwAPILowVersion)
        return (int32_t)LINEERR_INCOMPATIBLEAPIVERSION;
    *lpdwAPIVersion = version;
    memset(lpExtensionID, 0, 4 * sizeof(uint32_t));
    return 0;
}

int32_t lineOpen(void *hLineApp, uint32_t dwDeviceID, void **lphLine, uint32_t dwAPIVersion,
                 uint32_t dwExtVersion, void *dwCallbackInstance, uint32_t dwPrivileges,
                 uint32_t dwMediaModes, void *lpCallParams)
{
    if (dwDeviceID != 0)
        return (int32_t)LINEERR_BADDEVICEID;
    *lphLine = (void *)1;
    return 0;
}

int32_t lineClose(void *hLine)
{
    return 0;
}

int32_t lineShutdown(void *hLineApp)
{
    return 0;
}

/* An event's handle is its own copy of the name, released by CloseHandle. */
void *OpenEvent(uint32_t dwDesiredAccess, int32_t bInheritHandle, const char *lpName)
{
    return strdup(lpName);
}

int32_t EventModify(void *hEvent, uint32_t func)
{
    if (func != EVENT_SET)
        return 0;
    printf("event %s set\n", (const char *)hEvent);
    fflush(stdout);
    return 1;
}

int32_t CloseHandle(void *hObject)
{
    free(hObject);
    return 1;
}

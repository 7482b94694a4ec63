/* Stand-in for the device's cellcore, for running the Optimizer on a desktop: the line's
 * general information, with the device's identity taken from DEVICE_* environment variables;
 * with none of them set the radio is off and the call fails, leaving the buffer as it was. */
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define FIXED_SIZE 52
#define LINEERR_OPERATIONFAILED 0x80000048

static const char *const variables[5] = {
    "DEVICE_MANUFACTURER", "DEVICE_MODEL", "DEVICE_REVISION",
    "DEVICE_SERIAL_NUMBER", "DEVICE_SUBSCRIBER_NUMBER"
};

/* Converts a UTF-8 string to UTF-16LE with its terminating NUL; returns its size in bytes. */
static size_t to_utf16(const char *text, char *out, size_t room)
{
    iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
    char *in = (char *)text, *start = out;
    size_t left = strlen(text) + 1;
    iconv(cd, &in, &left, &out, &room);
    iconv_close(cd);
    return out - start;
}

/* Fields: dwTotalSize, dwNeededSize, dwUsedSize, then a size/offset pair for each string. */
int32_t lineGetGeneralInfo(void *hLine, uint32_t *info)
{
    char strings[5][1024];
    size_t sizes[5] = {0};
    uint32_t needed = FIXED_SIZE, used = FIXED_SIZE;
    int i;

    for (i = 0; i < 5; i++) {
        const char *value = getenv(variables[i]);
        if (value != NULL)
            sizes[i] = to_utf16(value, strings[i], sizeof strings[i]);
        needed += sizes[i];
    }
    if (needed == FIXED_SIZE)
        return (int32_t)LINEERR_OPERATIONFAILED;
    memset(info + 1, 0, FIXED_SIZE - sizeof *info);
    info[1] = needed;
    if (info[0] >= needed) {
        for (i = 0; i < 5; i++) {
            if (sizes[i] == 0)
                continue;
            memcpy((char *)info + used, strings[i], sizes[i]);
            info[3 + 2 * i] = sizes[i];
            info[4 + 2 * i] = used;
            used += sizes[i];
        }
    }
    info[2] = used;
    return 0;
}

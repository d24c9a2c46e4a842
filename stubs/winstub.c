/* Stand-in for the parts of Windows that Prog3 calls (user32, setupapi and kernel32) and for
 * the USB programmer behind them. It is neither Windows nor the programmer: it lets the
 * control run where neither is. Prog3.dll.config maps the three DLLs here under Mono.
 *
 * Windows' part: one HID interface whose hardware ID holds Vid_04d8&Pid_003f, opened by its
 * device path; 65-byte reports that complete at once. Mono's SetLastError reads errno.
 * The programmer's part keeps its name, serial number, releases, frequency (1 = 433 MHz,
 * 2 = 868 MHz) and a transmitter place, and answers each report in the layout of Packet:
 * byte 0 the report ID, then device type, message type, command, payload length, payload.
 *
 * Environment variables, read at each call:
 *   PROG3_STUB_UNPLUGGED  the programmer is unplugged
 *   PROG3_STUB_NO_TX      no transmitter is on the programmer's place
 *   PROG3_STUB_TRACE      every report received and sent is printed on stderr
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define REPORT 65
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_DEVICE_NOT_CONNECTED 1167
#define WAIT_FAILED 0xFFFFFFFF

static const char hardware_id[] = "HID\\VID_04D8&PID_003F&REV_0100";
static const char device_path[] = "\\\\?\\hid#vid_04d8&pid_003f#1&0&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}";

/* Handles are this block's address. Mono closes a file handle through its own handle table,
 * reading the handle as an address: zeroed, the block holds nothing for it to close. */
static char handle_block[256];

static const char prog_name[] = "Prog3 USB";
static unsigned prog_serial = 42, prog_fw = 150, prog_hw = 100;
static unsigned char prog_freq = 1;

static unsigned char tx_release[2] = { 0x12, 0x14 };   /* hardware, firmware */
static uint32_t tx_code = 0x50120345;
static unsigned char tx_key = 0x10;

static unsigned char reply[REPORT];

static int flag(const char *name)
{
    const char *value = getenv(name);
    return value != NULL && *value != '\0' && strcmp(value, "0") != 0;
}

static void trace(const char *what, const unsigned char *report)
{
    if (!flag("PROG3_STUB_TRACE"))
        return;
    fprintf(stderr, "%s", what);
    for (int i = 0; i < REPORT; i++)
        fprintf(stderr, " %02X", report[i]);
    fprintf(stderr, "\n");
}

static void put_wide(void *target, const char *text)
{
    uint16_t *wide = target;
    size_t i = 0;
    do
        wide[i] = (unsigned char)text[i];
    while (text[i++] != '\0');
}

static int is_msg_type(unsigned char value)
{
    return (value >= 1 && value <= 5) || value == 240;
}

/* The older raw form: byte 1 the InfoCmdEnum code, byte 2 the length, the text from byte 3. */
static void answer_raw(unsigned char cmd)
{
    char text[REPORT];
    switch (cmd)
    {
        case 1: snprintf(text, sizeof text, "%04u", prog_serial); break;
        case 2: snprintf(text, sizeof text, "%s", prog_name); break;
        case 3: snprintf(text, sizeof text, "%u.%02u", prog_fw / 100, prog_fw % 100); break;
        case 4: snprintf(text, sizeof text, "%u.%02u", prog_hw / 100, prog_hw % 100); break;
        default: snprintf(text, sizeof text, "%s", prog_freq == 2 ? "868 MHz" : "433 MHz"); break;
    }
    reply[1] = cmd;
    reply[2] = (unsigned char)strlen(text);
    memcpy(reply + 3, text, reply[2]);
}

static void answer(const unsigned char *report)
{
    unsigned char dev = report[1], msg = report[2], cmd = report[3];
    const unsigned char *in = report + 5;
    unsigned char *out = reply + 5;
    int tx = !flag("PROG3_STUB_NO_TX");
    int len = -1;

    memset(reply, 0, sizeof reply);
    if (dev == 0 && msg == 2 && cmd >= 1 && cmd <= 5)
    {
        if (cmd == 2)
        {
            len = (int)strlen(prog_name);
            memcpy(out, prog_name, len);
        }
        else if (cmd == 5)
        {
            out[0] = prog_freq;
            len = 1;
        }
        else
        {
            unsigned value = cmd == 1 ? prog_serial : cmd == 3 ? prog_fw : prog_hw;
            out[0] = value >> 8;
            out[1] = value & 0xFF;
            len = 2;
        }
    }
    else if (dev == 0 && msg == 4 && cmd == 1)
    {
        if (in[0] == 1 || in[0] == 2)
            prog_freq = in[0];
        out[0] = prog_freq;
        len = 1;
    }
    else if (dev == 0 && (msg == 5 || msg == 240))
        len = 0;
    else if (dev == 2 && msg == 2 && cmd == 2)
    {
        if (tx)
        {
            out[0] = 1;
            out[1] = tx_release[0];
            out[2] = tx_release[1];
            out[3] = tx_code & 0xFF;
            out[4] = (tx_code >> 8) & 0xFF;
            len = 5;
        }
        else
            len = 2;
    }
    else if (dev == 2 && msg == 3 && cmd == 1)
    {
        if (tx)
        {
            out[0] = 0x52;
            for (int i = 0; i < 4; i++)
                out[1 + i] = (tx_code >> (24 - 8 * i)) & 0xFF;
            out[5] = tx_key;
            len = 6;
        }
        else
            len = 1;
    }
    else if (dev == 2 && msg == 4 && cmd == 2)
    {
        if (tx)
        {
            tx_code = in[0] | (uint32_t)in[1] << 8 | (uint32_t)in[2] << 16 | (uint32_t)in[3] << 24;
            tx_key = in[4];
        }
        len = 0;
    }

    if (len >= 0)
    {
        reply[1] = dev;
        reply[2] = msg;
        reply[3] = cmd;
        reply[4] = (unsigned char)len;
    }
    else if (!is_msg_type(msg) && report[1] >= 1 && report[1] <= 5)
        answer_raw(report[1]);
    else
    {
        reply[1] = 0xFF;
        reply[2] = 0x01;   /* ERR_CMD_UNKNOWED */
    }
}

/* user32 */

void *RegisterDeviceNotification(void *recipient, void *filter, uint32_t flags)
{
    errno = 0;
    return handle_block;
}

/* setupapi */

void *SetupDiGetClassDevs(void *class_guid, void *enumerator, void *parent, uint32_t flags)
{
    errno = 0;
    return handle_block;
}

int SetupDiEnumDeviceInterfaces(void *set, void *info, void *class_guid, uint32_t index, void *data)
{
    if (index > 0 || flag("PROG3_STUB_UNPLUGGED"))
    {
        errno = ERROR_NO_MORE_ITEMS;
        return 0;
    }
    errno = 0;
    return 1;
}

int SetupDiEnumDeviceInfo(void *set, uint32_t index, void *data)
{
    errno = 0;
    return 1;
}

/* The hardware ID is a UTF-16 multi-string: the ID, then an empty string. */
int SetupDiGetDeviceRegistryProperty(void *set, void *info, uint32_t property, uint32_t *type,
                                     void *buffer, uint32_t size, uint32_t *required)
{
    uint32_t need = (sizeof hardware_id + 1) * 2;
    *type = 7;   /* REG_MULTI_SZ */
    *required = need;
    if (buffer == NULL || size < need)
    {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    put_wide(buffer, hardware_id);
    ((uint16_t *)buffer)[sizeof hardware_id] = 0;
    errno = 0;
    return 1;
}

/* The detail is a 4-byte cbSize followed by the device path in UTF-16. */
int SetupDiGetDeviceInterfaceDetail(void *set, void *data, void *detail, uint32_t size,
                                    uint32_t *required, void *info)
{
    uint32_t need = 4 + sizeof device_path * 2;
    if (required != NULL)
        *required = need;
    if (detail == NULL || size < need)
    {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    put_wide((char *)detail + 4, device_path);
    errno = 0;
    return 1;
}

int SetupDiDestroyDeviceInfoList(void *set)
{
    errno = 0;
    return 1;
}

/* kernel32 */

void *CreateFile(const uint16_t *name, uint32_t access, uint32_t share, void *security,
                 uint32_t disposition, uint32_t flags, void *template_file)
{
    size_t i = 0;
    while (name[i] != 0 && name[i] == (unsigned char)device_path[i])
        i++;
    if (name[i] != 0 || device_path[i] != '\0' || flag("PROG3_STUB_UNPLUGGED"))
    {
        errno = ERROR_FILE_NOT_FOUND;
        return (void *)-1;
    }
    errno = 0;
    return handle_block;
}

void *CreateEvent(void *security, int manual_reset, int initial_state, const char *name)
{
    errno = 0;
    return handle_block;
}

int CloseHandle(void *handle)
{
    errno = 0;
    return 1;
}

int WriteFile(void *file, const unsigned char *buffer, uint32_t size, uint32_t *written, void *overlapped)
{
    unsigned char report[REPORT];
    if (flag("PROG3_STUB_UNPLUGGED"))
    {
        errno = ERROR_DEVICE_NOT_CONNECTED;
        return 0;
    }
    memset(report, 0xFF, sizeof report);
    memcpy(report, buffer, size < REPORT ? size : REPORT);
    trace("prog3 stub received", report);
    answer(report);
    trace("prog3 stub sent    ", reply);
    *written = size;
    errno = 0;
    return 1;
}

int ReadFile(void *file, unsigned char *buffer, uint32_t size, uint32_t *read, void *overlapped)
{
    *read = size < REPORT ? size : REPORT;
    memcpy(buffer, reply, *read);
    errno = 0;
    return 1;
}

/* Reached only after a failed write: the programmer is gone, so the wait fails. */
uint32_t WaitForSingleObject(void *handle, int32_t milliseconds)
{
    errno = ERROR_DEVICE_NOT_CONNECTED;
    return WAIT_FAILED;
}

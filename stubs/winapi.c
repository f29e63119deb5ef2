/*
 * STAND-IN for the Windows API that the panel calls (hid.dll, setupapi.dll, kernel32.dll file
 * calls, user32.dll device notification), so that the program runs unchanged under Mono on Linux.
 * It is not the program's code: stubs/run builds it with gcc, puts it in LD_PRELOAD (Mono sends
 * kernel32.dll to __Internal) and links hid.dll, setupapi.dll, user32.dll to it in stubs/lib.
 *
 * The HID device is the autopilot of the boards stand-in (stubs/boards.py), reached over the Unix
 * socket named by BOARDS_SOCKET: each CreateFile opens one connection, ReadFile asks for the next
 * input report, WriteFile hands over an output report. The "Ports" device class lists the serial
 * devices /dev/ttyACM* and /dev/ttyUSB*.
 *
 * For Mono's SerialPort it also answers the modem-line ioctls on a pty (TIOCMGET, TIOCMSET,
 * TIOCMBIS, TIOCMBIC), which a pty refuses, and turns backslashes into slashes in chdir.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <glob.h>
#include <poll.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/eventfd.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

typedef int BOOL;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_OPERATION_ABORTED 995
#define ERROR_NOT_FOUND 1168
#define ERROR_DEVICE_NOT_CONNECTED 1167
#define GENERIC_READ 0x80000000u
#define SPDRP_FRIENDLYNAME 0x0C
#define REG_SZ 1
#define INVALID_HANDLE ((intptr_t)-1)
#define HANDLE_BASE 0x40000000
#define MAX_HANDLES 256
#define MAX_DEVICES 64

static const GUID hid_guid = {0x4d1e55b2, 0xf16f, 0x11cf, {0x88, 0xcb, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30}};
static const GUID ports_guid = {0x4d36e978, 0xe325, 0x11ce, {0xbf, 0xc1, 0x08, 0x00, 0x2b, 0xe1, 0x03, 0x18}};

/* ***** the boards stand-in's socket ***** */

static int board_connect(char type)
{
    struct sockaddr_un addr;
    const char *path = getenv("BOARDS_SOCKET");
    int fd = socket(AF_UNIX, SOCK_STREAM | SOCK_CLOEXEC, 0);
    if (fd < 0)
        return -1;
    memset(&addr, 0, sizeof(addr));
    addr.sun_family = AF_UNIX;
    strncpy(addr.sun_path, path ? path : "/tmp/autopilot-boards.sock", sizeof(addr.sun_path) - 1);
    if (connect(fd, (struct sockaddr *)&addr, sizeof(addr)) != 0 || send(fd, &type, 1, MSG_NOSIGNAL) != 1) {
        close(fd);
        return -1;
    }
    return fd;
}

static int send_all(int fd, const void *buf, size_t len)
{
    const char *p = buf;
    while (len > 0) {
        ssize_t n = send(fd, p, len, MSG_NOSIGNAL);
        if (n <= 0)
            return -1;
        p += n;
        len -= (size_t)n;
    }
    return 0;
}

static int recv_all(int fd, void *buf, size_t len)
{
    char *p = buf;
    while (len > 0) {
        ssize_t n = recv(fd, p, len, 0);
        if (n <= 0)
            return -1;
        p += n;
        len -= (size_t)n;
    }
    return 0;
}

/* ***** kernel32.dll: file handles on the HID device ***** */

typedef struct {
    int used, fd, cancel_fd, reading, pending;
    pthread_mutex_t lock;
} handle_t;

static handle_t handles[MAX_HANDLES];
static pthread_mutex_t handles_lock = PTHREAD_MUTEX_INITIALIZER;

static handle_t *get_handle(intptr_t h)
{
    intptr_t i = h - HANDLE_BASE;
    if (i < 0 || i >= MAX_HANDLES || !handles[i].used)
        return NULL;
    return &handles[i];
}

/* Device paths look like \\?\hid#vid_03eb&pid_204f#<n>#{guid}; the boards stand-in is asked to
 * open device number n for the given access. */
intptr_t CreateFile(const char *name, uint32_t access, int share, void *security, int disposition, int flags, void *template_file)
{
    unsigned vid, pid, number;
    unsigned char reply = 0;
    const char *p = strcasestr(name ? name : "", "hid#vid_");
    int fd, i;
    if (p == NULL || sscanf(p, "hid#vid_%4x&pid_%4x#%u", &vid, &pid, &number) != 3) {
        errno = ERROR_FILE_NOT_FOUND;
        return INVALID_HANDLE;
    }
    fd = board_connect('H');
    uint32_t request[2] = {number, access};
    if (fd < 0 || send_all(fd, request, sizeof(request)) != 0 || recv_all(fd, &reply, 1) != 0 || reply != 1) {
        if (fd >= 0)
            close(fd);
        errno = ERROR_FILE_NOT_FOUND;
        return INVALID_HANDLE;
    }
    pthread_mutex_lock(&handles_lock);
    for (i = 0; i < MAX_HANDLES && handles[i].used; i++)
        ;
    if (i == MAX_HANDLES) {
        pthread_mutex_unlock(&handles_lock);
        close(fd);
        errno = ERROR_FILE_NOT_FOUND;
        return INVALID_HANDLE;
    }
    memset(&handles[i], 0, sizeof(handles[i]));
    pthread_mutex_init(&handles[i].lock, NULL);
    handles[i].fd = fd;
    handles[i].cancel_fd = eventfd(0, EFD_CLOEXEC | EFD_NONBLOCK);
    handles[i].used = 1;
    pthread_mutex_unlock(&handles_lock);
    return HANDLE_BASE + i;
}

BOOL CloseHandle(intptr_t h)
{
    handle_t *hd = get_handle(h);
    if (hd == NULL) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    /* A ReadFile blocked on another thread wakes up and fails; the slot is reused only after. */
    shutdown(hd->fd, SHUT_RDWR);
    pthread_mutex_lock(&hd->lock);
    while (hd->reading) {
        pthread_mutex_unlock(&hd->lock);
        usleep(1000);
        pthread_mutex_lock(&hd->lock);
    }
    close(hd->fd);
    close(hd->cancel_fd);
    pthread_mutex_unlock(&hd->lock);
    pthread_mutex_lock(&handles_lock);
    hd->used = 0;
    pthread_mutex_unlock(&handles_lock);
    return 1;
}

static void end_read(handle_t *hd)
{
    uint64_t v;
    pthread_mutex_lock(&hd->lock);
    hd->reading = 0;
    while (read(hd->cancel_fd, &v, sizeof(v)) > 0)
        ;
    pthread_mutex_unlock(&hd->lock);
}

/* Blocks until the device sends one input report or CancelIoEx cancels the wait. A report asked
 * for before a cancel is the answer to the next read. */
BOOL ReadFile(intptr_t h, void *buffer, int length, int *read_count, void *overlapped)
{
    handle_t *hd = get_handle(h);
    unsigned char header[3];
    unsigned char report[1024];
    uint16_t len;
    struct pollfd fds[2];
    if (hd == NULL) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    pthread_mutex_lock(&hd->lock);
    hd->reading = 1;
    if (!hd->pending) {
        if (send_all(hd->fd, "r", 1) != 0) {
            pthread_mutex_unlock(&hd->lock);
            end_read(hd);
            errno = ERROR_DEVICE_NOT_CONNECTED;
            return 0;
        }
        hd->pending = 1;
    }
    pthread_mutex_unlock(&hd->lock);
    fds[0].fd = hd->fd;
    fds[0].events = POLLIN;
    fds[1].fd = hd->cancel_fd;
    fds[1].events = POLLIN;
    while (poll(fds, 2, -1) < 0 && errno == EINTR)
        ;
    if ((fds[1].revents & POLLIN) && !(fds[0].revents & POLLIN)) {
        end_read(hd);
        errno = ERROR_OPERATION_ABORTED;
        return 0;
    }
    if (recv_all(hd->fd, header, 3) != 0 || header[0] != 'R') {
        end_read(hd);
        errno = ERROR_DEVICE_NOT_CONNECTED;
        return 0;
    }
    len = (uint16_t)(header[1] | (header[2] << 8));
    if (len > sizeof(report) || recv_all(hd->fd, report, len) != 0) {
        end_read(hd);
        errno = ERROR_DEVICE_NOT_CONNECTED;
        return 0;
    }
    hd->pending = 0;
    if (len > length)
        len = (uint16_t)length;
    memcpy(buffer, report, len);
    if (read_count)
        *read_count = len;
    end_read(hd);
    return 1;
}

BOOL WriteFile(intptr_t h, const void *buffer, int length, int *written, void *overlapped)
{
    handle_t *hd = get_handle(h);
    unsigned char header[3] = {'w', (unsigned char)(length & 0xff), (unsigned char)((length >> 8) & 0xff)};
    int ok;
    if (hd == NULL) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    pthread_mutex_lock(&hd->lock);
    ok = send_all(hd->fd, header, 3) == 0 && send_all(hd->fd, buffer, (size_t)length) == 0;
    pthread_mutex_unlock(&hd->lock);
    if (!ok) {
        errno = ERROR_DEVICE_NOT_CONNECTED;
        return 0;
    }
    if (written)
        *written = length;
    return 1;
}

BOOL CancelIoEx(intptr_t h, void *overlapped)
{
    handle_t *hd = get_handle(h);
    uint64_t one = 1;
    int found;
    if (hd == NULL) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    pthread_mutex_lock(&hd->lock);
    found = hd->reading;
    if (found && write(hd->cancel_fd, &one, sizeof(one)) < 0)
        found = 0;
    pthread_mutex_unlock(&hd->lock);
    if (!found)
        errno = ERROR_NOT_FOUND;
    return found;
}

/* ***** hid.dll ***** */

typedef struct { uint32_t Size; uint16_t VendorID, ProductID, VersionNumber; } HIDD_ATTRIBUTES;
typedef struct {
    uint16_t Usage, UsagePage, InputReportByteLength, OutputReportByteLength, FeatureReportByteLength;
    uint16_t Reserved[17];
    uint16_t Counts[10];
} HIDP_CAPS;
/* What the device reports of itself: vid, pid, version, usage page, usage, report lengths. */
typedef struct { uint16_t vid, pid, version, usage_page, usage, in_len, out_len, feature_len; } device_info_t;

static int ask_device_info(intptr_t h, device_info_t *info)
{
    handle_t *hd = get_handle(h);
    unsigned char tag;
    int ok;
    if (hd == NULL)
        return 0;
    pthread_mutex_lock(&hd->lock);
    ok = !hd->pending && send_all(hd->fd, "a", 1) == 0 && recv_all(hd->fd, &tag, 1) == 0 && tag == 'A' &&
         recv_all(hd->fd, info, sizeof(*info)) == 0;
    pthread_mutex_unlock(&hd->lock);
    return ok;
}

void HidD_GetHidGuid(GUID *guid)
{
    *guid = hid_guid;
}

BOOL HidD_GetAttributes(intptr_t h, HIDD_ATTRIBUTES *attributes)
{
    device_info_t info;
    if (!ask_device_info(h, &info))
        return 0;
    attributes->VendorID = info.vid;
    attributes->ProductID = info.pid;
    attributes->VersionNumber = info.version;
    return 1;
}

BOOL HidD_GetPreparsedData(intptr_t h, void **preparsed)
{
    device_info_t *info = malloc(sizeof(device_info_t));
    if (info == NULL || !ask_device_info(h, info)) {
        free(info);
        return 0;
    }
    *preparsed = info;
    return 1;
}

BOOL HidD_FreePreparsedData(void *preparsed)
{
    free(preparsed);
    return 1;
}

#define HIDP_STATUS_SUCCESS 0x00110000
int HidP_GetCaps(void *preparsed, HIDP_CAPS *caps)
{
    device_info_t *info = preparsed;
    memset(caps, 0, sizeof(*caps));
    caps->Usage = info->usage;
    caps->UsagePage = info->usage_page;
    caps->InputReportByteLength = info->in_len;
    caps->OutputReportByteLength = info->out_len;
    caps->FeatureReportByteLength = info->feature_len;
    return HIDP_STATUS_SUCCESS;
}

/* ***** setupapi.dll ***** */

typedef struct { uint32_t cbSize; GUID InterfaceClassGuid; uint32_t Flags; uintptr_t Reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { uint32_t cbSize; GUID ClassGuid; uint32_t DevInst; uint32_t Reserved; } SP_DEVINFO_DATA;
typedef struct { GUID guid; int count; char *names[MAX_DEVICES]; } device_set_t;

BOOL SetupDiClassGuidsFromName(const char *class_name, GUID *guids, uint32_t size, uint32_t *required)
{
    *required = 0;
    if (class_name != NULL && strcasecmp(class_name, "Ports") == 0) {
        *required = 1;
        if (size >= 1)
            guids[0] = ports_guid;
    }
    return 1;
}

/* The HID interface class lists the boards stand-in's HID devices; the Ports setup class lists
 * the serial devices present. */
intptr_t SetupDiGetClassDevs(const GUID *guid, const char *enumerator, void *parent, int flags)
{
    device_set_t *set = calloc(1, sizeof(device_set_t));
    if (set == NULL)
        return INVALID_HANDLE;
    set->guid = *guid;
    if (memcmp(guid, &hid_guid, sizeof(GUID)) == 0) {
        int fd = board_connect('Q');
        unsigned char count = 0;
        uint16_t ids[2];
        char path[256];
        if (fd >= 0 && recv_all(fd, &count, 1) == 0) {
            for (int i = 0; i < count && set->count < MAX_DEVICES && recv_all(fd, ids, sizeof(ids)) == 0; i++) {
                snprintf(path, sizeof(path), "\\\\?\\hid#vid_%04x&pid_%04x#%d#{4d1e55b2-f16f-11cf-88cb-001111000030}", ids[0], ids[1], i);
                set->names[set->count++] = strdup(path);
            }
        }
        if (fd >= 0)
            close(fd);
    } else if (memcmp(guid, &ports_guid, sizeof(GUID)) == 0) {
        const char *patterns[] = {"/dev/ttyACM*", "/dev/ttyUSB*"};
        for (int p = 0; p < 2; p++) {
            glob_t g;
            if (glob(patterns[p], 0, NULL, &g) == 0) {
                for (size_t i = 0; i < g.gl_pathc && set->count < MAX_DEVICES; i++)
                    set->names[set->count++] = strdup(g.gl_pathv[i]);
                globfree(&g);
            }
        }
    }
    return (intptr_t)set;
}

int SetupDiDestroyDeviceInfoList(device_set_t *set)
{
    if (set == NULL || (intptr_t)set == INVALID_HANDLE)
        return 0;
    for (int i = 0; i < set->count; i++)
        free(set->names[i]);
    free(set);
    return 1;
}

BOOL SetupDiEnumDeviceInterfaces(device_set_t *set, void *devinfo, const GUID *guid, int index, SP_DEVICE_INTERFACE_DATA *data)
{
    if (index < 0 || index >= set->count) {
        errno = ERROR_NO_MORE_ITEMS;
        return 0;
    }
    data->InterfaceClassGuid = set->guid;
    data->Flags = 1;
    data->Reserved = (uintptr_t)index;
    return 1;
}

/* The detail is cbSize (4 bytes) followed by the device path, in the program's 1-byte chars. */
BOOL SetupDiGetDeviceInterfaceDetail(device_set_t *set, SP_DEVICE_INTERFACE_DATA *data, void *detail, int detail_size, int *required, void *devinfo)
{
    const char *name = set->names[data->Reserved];
    int need = 4 + (int)strlen(name) + 1;
    if (required)
        *required = need;
    if (detail == NULL || detail_size < need) {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    strcpy((char *)detail + 4, name);
    return 1;
}

int SetupDiEnumDeviceInfo(device_set_t *set, int index, SP_DEVINFO_DATA *data)
{
    if (index < 0 || index >= set->count) {
        errno = ERROR_NO_MORE_ITEMS;
        return 0;
    }
    data->ClassGuid = set->guid;
    data->DevInst = (uint32_t)index;
    return 1;
}

/* The friendly name of a serial device, in UTF-16 as the registry holds it, e.g.
 * "USB Serial Device (/dev/ttyACM0)". */
BOOL SetupDiGetDeviceRegistryProperty(device_set_t *set, SP_DEVINFO_DATA *data, uint32_t property, uint32_t *type, unsigned char *buffer, uint32_t size, uint32_t *required)
{
    char name[512];
    const char *dev = set->names[data->DevInst];
    uint32_t n;
    if (property != SPDRP_FRIENDLYNAME || memcmp(&set->guid, &ports_guid, sizeof(GUID)) != 0) {
        errno = ERROR_INVALID_HANDLE;
        return 0;
    }
    snprintf(name, sizeof(name), "%s (%s)", strstr(dev, "ttyACM") ? "USB Serial Device" : "USB Serial Port", dev);
    n = (uint32_t)strlen(name);
    *type = REG_SZ;
    *required = (n + 1) * 2;
    if (size < *required) {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    for (uint32_t i = 0; i <= n; i++) {
        buffer[i * 2] = (unsigned char)name[i];
        buffer[i * 2 + 1] = 0;
    }
    return 1;
}

/* ***** user32.dll: device notification ***** */

/* No device-change messages reach a window under Mono; the registration is only recorded. */
static int notifications;

void *RegisterDeviceNotification(void *recipient, void *filter, int flags)
{
    if (recipient == NULL || filter == NULL)
        return NULL;
    return (void *)(intptr_t)(++notifications);
}

BOOL UnregisterDeviceNotification(void *handle)
{
    return handle != NULL;
}

/* ***** libc: modem lines on a pty, backslashes in chdir ***** */

static int modem_lines[4096];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int r;
    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (real_ioctl == NULL)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    r = real_ioctl(fd, request, arg);
    if (r < 0 && (errno == ENOTTY || errno == EINVAL) && fd >= 0 && fd < 4096 && arg != NULL &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC) && isatty(fd)) {
        int *bits = arg;
        int *state = &modem_lines[fd];
        if (*state == 0)
            *state = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        if (request == TIOCMGET)
            *bits = *state;
        else if (request == TIOCMSET)
            *state = *bits | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        else if (request == TIOCMBIS)
            *state |= *bits;
        else
            *state &= ~*bits | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        return 0;
    }
    return r;
}

int chdir(const char *path)
{
    static int (*real_chdir)(const char *);
    char fixed[4096];
    size_t i;
    if (real_chdir == NULL)
        real_chdir = (int (*)(const char *))dlsym(RTLD_NEXT, "chdir");
    if (strlen(path) >= sizeof(fixed))
        return real_chdir(path);
    for (i = 0; path[i]; i++)
        fixed[i] = path[i] == '\\' ? '/' : path[i];
    fixed[i] = 0;
    return real_chdir(fixed);
}

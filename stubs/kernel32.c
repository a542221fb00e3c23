/*
 * Stand-in for Windows' kernel32 disk calls, built only off Windows as libkernel32.so beside
 * Security.exe. A device \\.\NAME is the file NAME in the folder named by SECURITY_DEVICES
 * (default ./devices); any other name is a path. A handle is the file's descriptor.
 */
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u
#define CREATE_ALWAYS 2

/* DISK_GEOMETRY as Windows lays it out: 24 bytes. */
struct disk_geometry
{
    int64_t cylinders;
    int32_t media_type;
    uint32_t tracks_per_cylinder;
    uint32_t sectors_per_track;
    uint32_t bytes_per_sector;
};

int CreateFile(const char *name, uint32_t access, uint32_t share, uint32_t attributes,
               uint32_t disposition, uint32_t flags, uint32_t template_file)
{
    char path[4096];
    const char *devices = getenv("SECURITY_DEVICES");
    if (strncmp(name, "\\\\.\\", 4) == 0)
        snprintf(path, sizeof path, "%s/%s", devices && *devices ? devices : "devices", name + 4);
    else
        snprintf(path, sizeof path, "%s", name);
    int mode = (access & GENERIC_WRITE) ? ((access & GENERIC_READ) ? O_RDWR : O_WRONLY) : O_RDONLY;
    if (disposition == CREATE_ALWAYS)
        mode |= O_CREAT | O_TRUNC;
    int fd = open(path, mode, 0644);
    return fd < 0 ? -1 : fd;
}

int ReadFile(int handle, char *buffer, uint32_t count, int32_t *read_count, int overlapped)
{
    uint32_t total = 0;
    ssize_t n = 1;
    while (total < count && (n = read(handle, buffer + total, count - total)) > 0)
        total += n;
    *read_count = (int32_t)total;
    return n >= 0;
}

int WriteFile(int handle, const char *buffer, int32_t count, int32_t *written, int overlapped)
{
    int32_t total = 0;
    ssize_t n = 1;
    while (total < count && (n = write(handle, buffer + total, count - total)) > 0)
        total += n;
    *written = total;
    return n >= 0;
}

uint32_t SetFilePointer(int handle, uint32_t low, int32_t *high, int method)
{
    off_t offset = lseek(handle, ((int64_t)*high << 32) | low, method);
    if (offset < 0)
        return 0xFFFFFFFFu;
    *high = (int32_t)(offset >> 32);
    return (uint32_t)offset;
}

int CloseHandle(int handle)
{
    return close(handle) == 0;
}

/* The number at the end of the device's file name, as in PhysicalDrive3. */
static uint32_t device_number(int handle)
{
    char link[64], path[4096];
    snprintf(link, sizeof link, "/proc/self/fd/%d", handle);
    ssize_t n = readlink(link, path, sizeof path - 1);
    if (n < 0)
        return 0;
    path[n] = 0;
    while (n > 0 && path[n - 1] >= '0' && path[n - 1] <= '9')
        n--;
    return (uint32_t)strtoul(path + n, NULL, 10);
}

int DeviceIoControl(int handle, uint32_t code, void *in, uint32_t in_size, void *out,
                    uint32_t out_size, uint32_t *returned, void *overlapped)
{
    struct stat st;
    switch (code)
    {
    case 0x00070000: /* IOCTL_DISK_GET_DRIVE_GEOMETRY */
    case 0x000700A0: /* IOCTL_DISK_GET_DRIVE_GEOMETRY_EX */
    {
        uint32_t size = sizeof(struct disk_geometry) + (code == 0x000700A0 ? 8 : 0);
        if (fstat(handle, &st) != 0 || out_size < size)
            return 0;
        int64_t length = st.st_size;
        struct disk_geometry geometry = { length / (512 * 255 * 63), 12 /* FixedMedia */, 255, 63, 512 };
        memcpy(out, &geometry, sizeof geometry);
        if (code == 0x000700A0)
            memcpy((char *)out + sizeof geometry, &length, 8);
        *returned = size;
        return 1;
    }
    case 0x002D1080: /* IOCTL_STORAGE_GET_DEVICE_NUMBER */
    {
        uint32_t number[3] = { 7 /* FILE_DEVICE_DISK */, device_number(handle), 0 };
        if (out_size < sizeof number)
            return 0;
        memcpy(out, number, sizeof number);
        *returned = sizeof number;
        return 1;
    }
    case 0x00090018: /* FSCTL_LOCK_VOLUME */
    case 0x00090020: /* FSCTL_DISMOUNT_VOLUME */
    case 0x00070140: /* IOCTL_DISK_UPDATE_PROPERTIES */
        *returned = 0;
        return 1;
    default:
        return 0;
    }
}

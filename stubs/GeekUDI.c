/*
 * Stand-in for the maker's GeekUDI.dll, built only off Windows as libGeekUDI.so beside
 * Security.exe. CleanMBR wipes the boot record of the device behind a kernel32 stand-in handle:
 * its first sector becomes zeros.
 */
#include <unistd.h>

void CleanMBR(int handle)
{
    static const char zeros[512];
    pwrite(handle, zeros, sizeof zeros, 0);
}

/*
 * Stand-in for the Windows window manager calls (user32), built only off Windows as libuser32.so
 * beside Security.exe. There is no window manager to ask here: both calls report success and do
 * nothing.
 */
#include <stdint.h>

int ReleaseCapture(void)
{
    return 1;
}

int32_t SendMessage(void *window, int32_t message, int32_t wparam, int32_t lparam)
{
    return 0;
}

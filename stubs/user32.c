/* Stand-in for Windows' user32.dll on a machine with no Windows: it defines keybd_event only, and
 * instead of pressing a key it prints one line a call with the scan code, down or up, and the
 * flags. Built into stubs/libuser32.so; Mono loads it for DllImport("user32.dll") when stubs/ is
 * on LD_LIBRARY_PATH. */
#include <stdio.h>
#include <stdint.h>

#define KEYEVENTF_KEYUP 0x0002

void keybd_event(unsigned char vk, unsigned char scan, uint32_t flags, uintptr_t extra)
{
    printf("keybd_event scan=0x%02x %s flags=0x%x\n", scan, (flags & KEYEVENTF_KEYUP) ? "up" : "down", flags);
    fflush(stdout);
}

/* Stand-in for Windows' kernel32.dll, which Linux lacks. It exports only
   GetSystemTimePreciseAsFileTime, the one call the programs make.
   Build: gcc -shared -fPIC -o stubs/kernel32/libkernel32.dll.so stubs/kernel32/kernel32.c */
#include <stdint.h>
#include <time.h>

/* Seconds from 1601-01-01 to 1970-01-01 UTC. */
#define EPOCH_1601_TO_1970 11644473600LL

/* FILETIME: 100 ns ticks since 1601-01-01 UTC. */
void GetSystemTimePreciseAsFileTime(int64_t *fileTime)
{
    struct timespec ts;
    clock_gettime(CLOCK_REALTIME, &ts);
    *fileTime = ((int64_t)ts.tv_sec + EPOCH_1601_TO_1970) * 10000000LL + ts.tv_nsec / 100;
}

/* Stand-in for the two timer calls of Windows' kernel32.dll that GetTickCountEx makes, on
   clock_gettime. Built into libkernel32.so; CALLERIA.dll.config maps kernel32.dll to it under Mono. */
#include <time.h>

int QueryPerformanceFrequency(long long *frequency)
{
    *frequency = 1000000000LL;
    return 1;
}

int QueryPerformanceCounter(long long *count)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    *count = (long long)now.tv_sec * 1000000000LL + now.tv_nsec;
    return 1;
}

/*
 * Stand-in for the Windows host's Kernel32.dll: the two performance-counter calls that PerfCounter
 * (Library/Utils.cs) makes, on a monotonic clock counted in nanoseconds.
 */
#include <stdint.h>
#include <time.h>

int QueryPerformanceCounter(int64_t *performanceCount)
{
    struct timespec now;
    if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
        return 0;
    *performanceCount = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
    return 1;
}

int QueryPerformanceFrequency(int64_t *frequency)
{
    *frequency = 1000000000;
    return 1;
}

/* Stand-in for Windows' kernel32.dll on Linux: only VirtualQuery, as StackChecker calls it,
   describing the calling thread's stack in StackChecker's 32-bit MEMORY_BASIC_INFORMATION. */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdint.h>

typedef struct
{
    uint32_t BaseAddress, AllocationBase, AllocationProtect, RegionSize, State, Protect, Type;
} MEMORY_BASIC_INFORMATION;

int VirtualQuery(void *address, MEMORY_BASIC_INFORMATION *info, int length)
{
    pthread_attr_t attr;
    void *low;
    size_t size;
    if (length < (int)sizeof *info || pthread_getattr_np(pthread_self(), &attr) != 0)
        return 0;
    pthread_attr_getstack(&attr, &low, &size);
    pthread_attr_destroy(&attr);
    /* Addresses keep their low 32 bits, as StackChecker's do, so its differences still hold. */
    *info = (MEMORY_BASIC_INFORMATION){(uint32_t)((uintptr_t)address & ~(uintptr_t)4095), (uint32_t)(uintptr_t)low, 0, (uint32_t)size, 0, 0, 0};
    return sizeof *info;
}

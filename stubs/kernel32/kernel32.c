/* Stand-in for Windows' kernel32.dll on Linux: only VirtualQuery, as StackChecker calls it,
   describing the calling thread's stack in Windows' MEMORY_BASIC_INFORMATION layout. */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdint.h>

typedef struct
{
    void *BaseAddress, *AllocationBase;
    uint32_t AllocationProtect;
    size_t RegionSize;
    uint32_t State, Protect, Type;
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
    *info = (MEMORY_BASIC_INFORMATION){(void *)((uintptr_t)address & ~(uintptr_t)4095), low, 0, size, 0, 0, 0};
    return sizeof *info;
}

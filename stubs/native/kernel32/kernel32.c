/*
 * Stand-in for the Windows kernel32 functions the program calls: loading a native library by
 * path over dlopen/dlsym/dlclose, SetLastError (the error Mono's Marshal.GetLastWin32Error
 * reads back, which is errno here) and GlobalMemoryStatusEx over sysinfo and /proc/self/statm.
 */
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <sys/sysinfo.h>
#include <unistd.h>

void *LoadLibrary(const char *path)
{
    void *handle = dlopen(path, RTLD_NOW | RTLD_LOCAL);
    if (handle == NULL)
        fprintf(stderr, "LoadLibrary: %s\n", dlerror());
    return handle;
}

void *GetProcAddress(void *handle, const char *name)
{
    return handle ? dlsym(handle, name) : NULL;
}

int FreeLibrary(void *handle)
{
    return handle != NULL && dlclose(handle) == 0;
}

void SetLastError(uint32_t code)
{
    errno = (int)code;
}

typedef struct
{
    uint32_t dwLength;
    uint32_t dwMemoryLoad;
    uint64_t ullTotalPhys, ullAvailPhys, ullTotalPageFile, ullAvailPageFile;
    uint64_t ullTotalVirtual, ullAvailVirtual, ullAvailExtendedVirtual;
} MEMORYSTATUSEX;

/* Fails (0) unless dwLength holds the structure's size, as on Windows. The page file is RAM plus
 * swap; the virtual space is the 128 TiB a 64-bit process may address, less what it uses. */
int GlobalMemoryStatusEx(MEMORYSTATUSEX *status)
{
    struct sysinfo info;
    unsigned long pages = 0;
    FILE *statm;
    const uint64_t addressSpace = 1ULL << 47;

    if (status == NULL || status->dwLength != sizeof(MEMORYSTATUSEX) || sysinfo(&info) != 0)
        return 0;
    status->ullTotalPhys = (uint64_t)info.totalram * info.mem_unit;
    status->ullAvailPhys = (uint64_t)(info.freeram + info.bufferram) * info.mem_unit;
    status->ullTotalPageFile = status->ullTotalPhys + (uint64_t)info.totalswap * info.mem_unit;
    status->ullAvailPageFile = status->ullAvailPhys + (uint64_t)info.freeswap * info.mem_unit;
    status->dwMemoryLoad = status->ullTotalPhys == 0 ? 0 :
        (uint32_t)(100 - status->ullAvailPhys * 100 / status->ullTotalPhys);
    statm = fopen("/proc/self/statm", "r");
    if (statm != NULL)
    {
        if (fscanf(statm, "%lu", &pages) != 1)
            pages = 0;
        fclose(statm);
    }
    status->ullTotalVirtual = addressSpace;
    status->ullAvailVirtual = addressSpace - (uint64_t)pages * (uint64_t)sysconf(_SC_PAGESIZE);
    status->ullAvailExtendedVirtual = 0;
    return 1;
}

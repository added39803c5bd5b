/*
 * Stand-in for the Windows kernel32 functions the program calls: loading a native library by
 * path over dlopen/dlsym/dlclose, and SetLastError (the error Mono's Marshal.GetLastWin32Error
 * reads back, which is errno here).
 */
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>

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

/*
 * Stand-in for kernel32's module functions: LoadLibrary, GetProcAddress and FreeLibrary over
 * dlopen, dlsym and dlclose (a vendor's Template2 library is an ELF shared object here, whatever
 * its file is named). A module handle is the dlopen handle; NULL (0) on failure.
 */
#include <dlfcn.h>

void *LoadLibrary(const char *fileName)
{
    return dlopen(fileName, RTLD_NOW);
}

void *GetProcAddress(void *module, const char *procName)
{
    return module ? dlsym(module, procName) : 0;
}

/* Nonzero on success, as Windows' BOOL. */
int FreeLibrary(void *module)
{
    return module && dlclose(module) == 0;
}

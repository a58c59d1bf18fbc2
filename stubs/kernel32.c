/* Stand-in for kernel32.dll, over dlfcn. */
#include <dlfcn.h>

void *LoadLibrary(char *name) { return dlopen(name, RTLD_NOW); }
void *GetProcAddress(void *module, char *name) { return dlsym(module, name); }
int FreeLibrary(void *module) { return !dlclose(module); }

/* Stand-in for Windows' kernel32 under Mono: the two functions Briviro calls. */
#include <stdint.h>
#include <unistd.h>

/* This machine's memory in KB. */
int GetPhysicallyInstalledSystemMemory(uint64_t *kilobytes)
{
    long pages = sysconf(_SC_PHYS_PAGES);
    long page_size = sysconf(_SC_PAGESIZE);
    if (pages <= 0 || page_size <= 0)
        return 0;
    *kilobytes = (uint64_t)pages * (uint64_t)page_size / 1024;
    return 1;
}

/* Libraries are found through Briviro.dll.config here, so there is no search path to set. */
int SetDllDirectory(const char *path)
{
    (void)path;
    return 1;
}

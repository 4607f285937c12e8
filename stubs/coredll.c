/* Stand-in for the device's coredll.dll: not the real library. It serves the two calls that
   PlatformInfoHelper declares, so the helper runs under Mono, and answers them from the
   settings COREDLL_VERSION ("major.minor" or "major.minor.build") and COREDLL_PLATFORM_NAME. */
#include <stdio.h>
#include <stdlib.h>

#define SPI_GETPLATFORMNAME 260

/* OSVersionInfo as Mono marshals it here: five 32-bit ints, then 128 one-byte chars. */
typedef struct
{
    int OSVersionInfoSize;
    int majorVersion;
    int minorVersion;
    int buildNumber;
    int platformId;
    char versionString[128];
} OSVersionInfo;

int GetVersionEx(OSVersionInfo *osinfo)
{
    const char *version = getenv("COREDLL_VERSION");
    int major, minor, build = 0;

    if (version == NULL || sscanf(version, "%d.%d.%d", &major, &minor, &build) < 2)
    {
        return 0;
    }

    osinfo->majorVersion = major;
    osinfo->minorVersion = minor;
    osinfo->buildNumber = build;
    return 1;
}

int SystemParametersInfo(int uiAction, int uiParam, char *lpvParam, int fWinIni)
{
    const char *name = getenv("COREDLL_PLATFORM_NAME");

    if (uiAction != SPI_GETPLATFORMNAME || name == NULL || uiParam <= 0)
    {
        return 0;
    }

    snprintf(lpvParam, uiParam, "%s", name);
    return 1;
}

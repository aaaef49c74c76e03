/*
 * Stand-in for WaitNamedPipe of Windows' kernel32, for QuaraRix.Shared under Mono on Linux
 * (bound by the dllmap in QuaraRix.Shared.dll.config). Mono keeps a named pipe server as the
 * Unix socket CoreFxPipe_<name> in the temp folder; this answers whether that socket exists for
 * the pipe named after the last backslash of the path. It does not wait.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

int WaitNamedPipe(const char *path, unsigned int timeout)
{
    const char *name = strrchr(path, '\\');
    const char *tmp = getenv("TMPDIR");
    char socketPath[4096];
    struct stat st;

    (void)timeout;
    name = name != NULL ? name + 1 : path;
    if (tmp == NULL || *tmp == '\0')
        tmp = "/tmp";
    snprintf(socketPath, sizeof socketPath, "%s/CoreFxPipe_%s", tmp, name);
    return stat(socketPath, &st) == 0 && S_ISSOCK(st.st_mode);
}

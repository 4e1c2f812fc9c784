/*
 * Stand-in Windows host: not part of the product. The .NET Framework programs regasm.exe and
 * InstallUtil.exe that the product runs from the framework's InstallPath: each is this program under
 * that name, which hands its arguments to the stand-in host ("dotnet WindowsHost.dll <program> <args>"
 * from its own directory) and returns the host's exit code.
 */
#define _GNU_SOURCE
#include <libgen.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    char self[PATH_MAX];
    char dll[PATH_MAX + 32];
    ssize_t n = readlink("/proc/self/exe", self, sizeof(self) - 1);
    if (n <= 0)
    {
        return 127;
    }
    self[n] = 0;
    char *name = strdup(basename(self));
    snprintf(dll, sizeof(dll), "%s/WindowsHost.dll", dirname(self));

    char **args = calloc((size_t)argc + 4, sizeof(char *));
    args[0] = "dotnet";
    args[1] = dll;
    args[2] = name;
    for (int i = 1; i < argc; i++)
    {
        args[i + 2] = argv[i];
    }
    execvp("dotnet", args);
    return 127;
}

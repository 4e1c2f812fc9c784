/*
 * Stand-in Windows host: not part of the product. The Windows DLL functions that the product's
 * UserAuthentication class (credui, advapi32, kernel32, ole32) and NativeMethods class (shlwapi) call,
 * built by gcc into libraries of those names. The credential prompt reads the user name and the
 * password from the terminal (standard input); logon, account lookup and account rights are handed to
 * the stand-in host ("dotnet WindowsHost.dll <command> <args>" from this library's directory), which
 * answers from the accounts and machines of the host state. Strings of the Ansi functions arrive as
 * UTF-8 (CharSet.Auto on Linux), those of the LSA functions as UTF-16 LSA_UNICODE_STRINGs.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>

typedef uint16_t wchar16;

typedef struct
{
    uint16_t Length;
    uint16_t MaximumLength;
    wchar16 *Buffer;
} LSA_UNICODE_STRING;

typedef struct
{
    int Use;
    void *Sid;
    int DomainIndex;
    uint32_t Flags;
} LSA_TRANSLATED_SID2;

#define STATUS_SUCCESS 0
#define STATUS_NONE_MAPPED 0xC0000073u
#define STATUS_NO_SUCH_DOMAIN 0xC00000DFu
#define STATUS_ACCESS_DENIED 0xC0000022u
#define ERROR_CANCELLED 1223

/* LSA_UNICODE_STRING to a new UTF-8 string (the host's names are ASCII). */
static char *from_lsa(const LSA_UNICODE_STRING *s)
{
    size_t n = s == NULL || s->Buffer == NULL ? 0 : s->Length / 2;
    char *out = malloc(n + 1);
    for (size_t i = 0; i < n; i++)
    {
        out[i] = s->Buffer[i] < 0x80 ? (char)s->Buffer[i] : '?';
    }
    out[n] = 0;
    return out;
}

/* Runs "dotnet WindowsHost.dll" with the arguments; its first output line goes to output (when given). */
static int host(char *output, size_t size, const char *command, const char *a, const char *b, const char *c, const char *d)
{
    Dl_info info;
    char dll[4096];
    int fds[2];
    dladdr((void *)host, &info);
    char *path = strdup(info.dli_fname);
    snprintf(dll, sizeof(dll), "%s/WindowsHost.dll", dirname(path));
    free(path);
    if (pipe(fds) != 0)
    {
        return 0;
    }
    fflush(stdout);
    pid_t pid = fork();
    if (pid == 0)
    {
        dup2(fds[1], STDOUT_FILENO);
        close(fds[0]);
        close(fds[1]);
        execlp("dotnet", "dotnet", dll, command, a, b, c, d, (char *)NULL);
        _exit(127);
    }
    close(fds[1]);
    char buffer[512];
    size_t used = 0;
    ssize_t n;
    while ((n = read(fds[0], buffer + used, sizeof(buffer) - used - 1)) > 0 && used + 1 < sizeof(buffer))
    {
        used += (size_t)n;
    }
    close(fds[0]);
    buffer[used] = 0;
    buffer[strcspn(buffer, "\r\n")] = 0;
    if (output != NULL)
    {
        snprintf(output, size, "%s", buffer);
    }
    int status = 0;
    return pid > 0 && waitpid(pid, &status, 0) == pid && WIFEXITED(status) && WEXITSTATUS(status) == 0;
}

static char *read_line(void)
{
    char *line = NULL;
    size_t capacity = 0;
    if (getline(&line, &capacity, stdin) < 0)
    {
        free(line);
        return NULL;
    }
    line[strcspn(line, "\r\n")] = 0;
    return line;
}

typedef struct
{
    int cbSize;
    void *hwndParent;
    const char *pszMessageText;
    const char *pszCaptionText;
    void *hbmBanner;
} CREDUI_INFO;

/* credui.dll: asks for the user name and the password on the terminal; the buffer holds both. */
int CredUIPromptForWindowsCredentials(CREDUI_INFO *info, int authError, uint32_t *authPackage, void *inBuffer, uint32_t inSize,
                                      void **outBuffer, uint32_t *outSize, int *save, int flags)
{
    fprintf(stderr, "%s\nUser name: ", info != NULL && info->pszCaptionText != NULL ? info->pszCaptionText : "Credentials");
    char *user = read_line();
    fprintf(stderr, "Password: ");
    char *password = user == NULL ? NULL : read_line();
    fprintf(stderr, "\n");
    if (user == NULL || password == NULL)
    {
        free(user);
        *outBuffer = NULL;
        *outSize = 0;
        return ERROR_CANCELLED;
    }
    size_t length = strlen(user) + strlen(password) + 2;
    char *buffer = malloc(length);
    memcpy(buffer, user, strlen(user) + 1);
    memcpy(buffer + strlen(user) + 1, password, strlen(password) + 1);
    free(user);
    free(password);
    *outBuffer = buffer;
    *outSize = (uint32_t)length;
    return 0;
}

/* One field of the buffer, as Windows unpacks it: refused when longer than its buffer's size; the characters
   it takes (with the null) are written back to that size. */
static int unpack(char *field, int *max, const char *text)
{
    int needed = (int)strlen(text) + 1;
    int fits = needed <= *max;
    if (fits)
    {
        memcpy(field, text, (size_t)needed);
    }
    *max = needed;
    return fits;
}

int CredUnPackAuthenticationBuffer(int flags, const char *buffer, uint32_t size, char *user, int *maxUser, char *domain, int *maxDomain,
                                   char *password, int *maxPassword)
{
    if (buffer == NULL || size == 0)
    {
        return 0;
    }
    return unpack(user, maxUser, buffer) && unpack(domain, maxDomain, "") && unpack(password, maxPassword, buffer + strlen(buffer) + 1);
}

/* ole32.dll */
void CoTaskMemFree(void *pointer)
{
    free(pointer);
}

/* advapi32.dll: the account and its password must be those of the host state's domain. */
int LogonUser(const char *user, const char *domain, const char *password, int logonType, int logonProvider, intptr_t *token)
{
    *token = 0;
    if (!host(NULL, 0, "logon_user", user, domain, password, NULL))
    {
        return 0;
    }
    *token = (intptr_t)malloc(1);
    return 1;
}

/* kernel32.dll */
int CloseHandle(intptr_t handle)
{
    free((void *)handle);
    return 1;
}

/* The policy handle is the name of the machine it was opened on. */
uint32_t LsaOpenPolicy(LSA_UNICODE_STRING *system, void *attributes, int access, void **handle)
{
    char *machine = from_lsa(system);
    if (!host(NULL, 0, "open_policy", machine, NULL, NULL, NULL))
    {
        free(machine);
        *handle = NULL;
        return STATUS_NO_SUCH_DOMAIN;
    }
    *handle = machine;
    return STATUS_SUCCESS;
}

/* Translates the first name (DOMAIN\account) to its SID, held as the SID's text. */
int LsaLookupNames2(void *policy, uint32_t flags, uint32_t count, LSA_UNICODE_STRING *names, void **domains, void **sids)
{
    char sid[256];
    char *name = count > 0 ? from_lsa(&names[0]) : strdup("");
    int found = host(sid, sizeof(sid), "lookup_account", name, NULL, NULL, NULL);
    free(name);
    if (!found)
    {
        *domains = NULL;
        *sids = NULL;
        return (int)STATUS_NONE_MAPPED;
    }
    LSA_TRANSLATED_SID2 *translated = calloc(1, sizeof(LSA_TRANSLATED_SID2));
    translated->Use = 1;
    translated->Sid = strdup(sid);
    *sids = translated;
    *domains = calloc(1, 16);
    return STATUS_SUCCESS;
}

uint32_t LsaAddAccountRights(void *policy, const char *sid, LSA_UNICODE_STRING *rights, int count)
{
    for (int i = 0; i < count; i++)
    {
        char *right = from_lsa(&rights[i]);
        int added = host(NULL, 0, "add_account_right", (const char *)policy, sid, right, NULL);
        free(right);
        if (!added)
        {
            return STATUS_ACCESS_DENIED;
        }
    }
    return STATUS_SUCCESS;
}

int LsaFreeMemory(void *buffer)
{
    free(buffer);
    return 0;
}

/* shlwapi.dll: \\server\share... and \\?\UNC\server\share... are UNC paths; other \\?\ and \\.\ paths are not. */
int PathIsUNCW(const wchar16 *path)
{
    static const char long_unc[] = "\\\\?\\UNC\\";
    size_t i = 0;
    if (path == NULL || path[0] != '\\' || path[1] != '\\')
    {
        return 0;
    }
    while (long_unc[i] != 0 && path[i] == (wchar16)long_unc[i])
    {
        i++;
    }
    const wchar16 *rest = long_unc[i] == 0 ? path + i : path + 2;
    return rest[0] != 0 && rest[0] != '\\' && !((rest[0] == '?' || rest[0] == '.') && rest[1] == '\\');
}

/* This host has no mapped network drives, so its network paths are the UNC paths. */
int PathIsNetworkPathW(const wchar16 *path)
{
    return PathIsUNCW(path);
}

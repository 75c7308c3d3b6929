/*
 * Stand-in for the Windows mscoree.dll StrongNameSignatureVerificationEx: the check is handed to
 * Mono's "sn -q -v <file>", which exits 0 only for an assembly whose strong-name signature is
 * valid.
 */
#include <spawn.h>
#include <stdint.h>
#include <sys/wait.h>

extern char **environ;

int StrongNameSignatureVerificationEx(const uint16_t *wszFilePath, int fForceVerification, int *pfWasVerified)
{
    char path[4096];
    size_t n = 0;
    /* UTF-16 to UTF-8 */
    for (const uint16_t *s = wszFilePath; *s && n + 4 < sizeof path; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) {
            path[n++] = (char)c;
        } else if (c < 0x800) {
            path[n++] = (char)(0xC0 | c >> 6);
            path[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            path[n++] = (char)(0xE0 | c >> 12);
            path[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            path[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            path[n++] = (char)(0xF0 | c >> 18);
            path[n++] = (char)(0x80 | (c >> 12 & 0x3F));
            path[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            path[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    path[n] = 0;
    char *argv[] = { "sn", "-q", "-v", path, 0 };
    pid_t pid;
    int status;
    if (posix_spawnp(&pid, "sn", 0, 0, argv, environ) != 0 || waitpid(pid, &status, 0) < 0)
        return 0;
    if (pfWasVerified)
        *pfWasVerified = 1;
    return WIFEXITED(status) && WEXITSTATUS(status) == 0;
}

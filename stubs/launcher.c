/*
 * Stand-in for the Windows program loader: a native program, built as bin/rentaTo, that runs the
 * managed program of the same name beside it (bin/rentaTo.exe) in Mono, as "mono rentaTo.exe"
 * would. On Windows the process carries the program's name; Debian's Mono names another
 * "mono rentaTo.exe" process "mono-sgen", and the control panel's single-instance check
 * (Process.GetProcessesByName("rentaTo")) would not see it.
 * Mono starts any other managed program (the updater, from the home page) through this, its own
 * executable: that program is handed to "mono", so that it does not run under the name rentaTo.
 */
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

int mono_main(int argc, char **argv);

int main(int argc, char **argv)
{
    char self[PATH_MAX], program[PATH_MAX + 4];
    ssize_t n = readlink("/proc/self/exe", self, sizeof self - 1);
    if (n <= 0)
        return 1;
    self[n] = 0;
    /* Mono starts another managed program through its own executable, this one. */
    size_t length = argc > 1 ? strlen(argv[1]) : 0;
    if (length > 4 && strcasecmp(argv[1] + length - 4, ".exe") == 0) {
        const char *name = strrchr(argv[1], '/');
        if (strcasecmp(name ? name + 1 : argv[1], "rentaTo.exe") == 0)
            return mono_main(argc, argv);
        argv[0] = "mono";
        execvp("mono", argv);
        return 127;
    }
    snprintf(program, sizeof program, "%s.exe", self);
    char **args = calloc(argc + 2, sizeof *args);
    args[0] = argv[0];
    args[1] = program;
    for (int i = 1; i < argc; i++)
        args[i + 1] = argv[i];
    return mono_main(argc + 1, args);
}

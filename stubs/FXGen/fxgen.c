/*
 * Stand-in for the FXGen effects program (HKLM SOFTWARE\velbeLio\Gaming FXGen FXGenExePath points
 * at bin/FXGen/fxgen): it generates nothing and stays running until it is closed (SIGTERM/SIGINT).
 */
#include <unistd.h>

int main(void)
{
    for (;;)
        pause();
}

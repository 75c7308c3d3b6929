/*
 * Stand-in for the Windows user32.dll calls that the project makes. X11 has no system menu, no
 * window message filter and no Win32 top-level window list, so these only answer as Windows does
 * when there is nothing to do: the menu calls succeed, SendMessage returns 0, EnumWindows finds no
 * window, and the window activation calls report success.
 * Built as libuser32.so and libUser32.so (Mono keeps the case of the DllImport name).
 */
#include <stdint.h>

void *GetSystemMenu(void *hWnd, int bRevert) { return (void *)(intptr_t)1; }
int InsertMenu(void *hMenu, int wPosition, int wFlags, int wIDNewItem, const char *lpNewItem) { return 1; }
int ShowWindowAsync(void *hWnd, int swCommand) { return 1; }
int SetForegroundWindow(int hWnd) { return 1; }
int ChangeWindowMessageFilterEx(void *hWnd, unsigned message, unsigned action, void *changeInfo) { return 1; }
intptr_t SendMessage(void *hWnd, unsigned msg, intptr_t wParam, intptr_t lParam) { return 0; }
int EnumWindows(int (*callBack)(void *, intptr_t), intptr_t lParam) { return 1; }
unsigned GetWindowThreadProcessId(void *hwnd, unsigned *processId)
{
    if (processId)
        *processId = 0;
    return 0;
}

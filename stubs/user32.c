/*
 * Stand-in for the Windows user32.dll calls that the project makes.
 * On X11, the calls that FXGenController.stopFXGen makes do the real work on the display
 * ($DISPLAY): EnumWindows calls back with each top-level window (each child of the root window),
 * GetWindowThreadProcessId gives the process from the window's _NET_WM_PID property (0 when it has
 * none), and SendMessage with WM_CLOSE sends the window the WM_DELETE_WINDOW close request.
 * X11 has no system menu, no window message filter and no Win32 window activation, so the other
 * calls only answer as Windows does when there is nothing to do: the menu calls succeed, any other
 * message sent returns 0, and the window activation calls report success.
 * Built as libuser32.so and libUser32.so (Mono keeps the case of the DllImport name).
 */
#include <stdint.h>
#include <X11/Xatom.h>
#include <X11/Xlib.h>

#define WM_CLOSE 0x0010

void *GetSystemMenu(void *hWnd, int bRevert) { return (void *)(intptr_t)1; }
int InsertMenu(void *hMenu, int wPosition, int wFlags, int wIDNewItem, const char *lpNewItem) { return 1; }
int ShowWindowAsync(void *hWnd, int swCommand) { return 1; }
int SetForegroundWindow(int hWnd) { return 1; }
int ChangeWindowMessageFilterEx(void *hWnd, unsigned message, unsigned action, void *changeInfo) { return 1; }

/* A connection of its own, opened on first use; NULL without a display. */
static Display *display(void)
{
    static Display *d;
    if (!d)
        d = XOpenDisplay(NULL);
    return d;
}

/* A window may go away while it is looked at: its errors are ignored, not left to Mono's handler. */
static int ignore_error(Display *d, XErrorEvent *e) { return 0; }

intptr_t SendMessage(void *hWnd, unsigned msg, intptr_t wParam, intptr_t lParam)
{
    Display *d = display();
    if (msg != WM_CLOSE || !d)
        return 0;
    XEvent close = { 0 };
    close.xclient.type = ClientMessage;
    close.xclient.window = (Window)(uintptr_t)hWnd;
    close.xclient.message_type = XInternAtom(d, "WM_PROTOCOLS", False);
    close.xclient.format = 32;
    close.xclient.data.l[0] = XInternAtom(d, "WM_DELETE_WINDOW", False);
    close.xclient.data.l[1] = CurrentTime;
    int (*previous)(Display *, XErrorEvent *) = XSetErrorHandler(ignore_error);
    XSendEvent(d, close.xclient.window, False, NoEventMask, &close);
    XSync(d, False);
    XSetErrorHandler(previous);
    return 0;
}

int EnumWindows(int (*callBack)(void *, intptr_t), intptr_t lParam)
{
    Display *d = display();
    Window root, parent, *children = NULL;
    unsigned count = 0;
    if (!d || !XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &count))
        return 1;
    for (unsigned i = 0; i < count && callBack((void *)(uintptr_t)children[i], lParam); i++)
        ;
    if (children)
        XFree(children);
    return 1;
}

unsigned GetWindowThreadProcessId(void *hwnd, unsigned *processId)
{
    Display *d = display();
    unsigned pid = 0;
    if (d) {
        Atom type;
        int format;
        unsigned long items, after;
        unsigned char *data = NULL;
        int (*previous)(Display *, XErrorEvent *) = XSetErrorHandler(ignore_error);
        if (XGetWindowProperty(d, (Window)(uintptr_t)hwnd, XInternAtom(d, "_NET_WM_PID", False), 0, 1, False,
                               XA_CARDINAL, &type, &format, &items, &after, &data) == Success && data) {
            if (items == 1 && format == 32)
                pid = (unsigned)*(unsigned long *)data;
            XFree(data);
        }
        XSync(d, False);
        XSetErrorHandler(previous);
    }
    if (processId)
        *processId = pid;
    /* A process's first thread has the process's id. */
    return pid;
}

/*
 * Stand-in for the FXGen effects program (HKLM SOFTWARE\velbeLio\Gaming FXGen FXGenExePath points
 * at bin/FXGen/fxgen): it generates nothing. On the display ($DISPLAY) it opens one window, not
 * shown, that carries its process id (_NET_WM_PID) and takes the WM_DELETE_WINDOW close request,
 * and it exits when that window is asked to close. It also ends on SIGTERM/SIGINT, and without a
 * display it stays running until then.
 */
#include <unistd.h>
#include <X11/Xatom.h>
#include <X11/Xlib.h>

int main(void)
{
    Display *d = XOpenDisplay(NULL);
    if (!d)
        for (;;)
            pause();
    Window w = XCreateSimpleWindow(d, DefaultRootWindow(d), 0, 0, 1, 1, 0, 0, 0);
    XStoreName(d, w, "FXGen");
    unsigned long pid = (unsigned long)getpid();
    XChangeProperty(d, w, XInternAtom(d, "_NET_WM_PID", False), XA_CARDINAL, 32, PropModeReplace, (unsigned char *)&pid, 1);
    Atom deleteWindow = XInternAtom(d, "WM_DELETE_WINDOW", False);
    XSetWMProtocols(d, w, &deleteWindow, 1);
    XFlush(d);
    for (;;) {
        XEvent e;
        XNextEvent(d, &e);
        if (e.type == ClientMessage && (Atom)e.xclient.data.l[0] == deleteWindow)
            return 0;
    }
}

/*
 * Stand-in for the Windows desktop's minimize: an X client (not a window manager, it places and
 * decorates nothing) that keeps top-level windows minimized the way Mono's Windows Forms asks
 * for it and reads it. A window asked to iconify (WM_CHANGE_STATE) is minimized: unmapped, kept
 * unmapped when Mono maps it again (Windows shows a minimized window minimized), and marked
 * _NET_WM_STATE_HIDDEN, so that Form.WindowState reads Minimized. Mono restores a window by
 * activating it (_NET_ACTIVE_WINDOW), as a click on its taskbar button does on Windows: a
 * minimized window in the taskbar is then restored, its mark goes and it is mapped again if Mono
 * shows it (its client window, its only child, is mapped). One kept out of the taskbar
 * (_NET_WM_STATE_SKIP_TASKBAR) has no button and stays minimized, as Windows keeps a minimized
 * form that Application.Run shows and activates. The requests are taken in the order Mono made
 * them and each one acts on the window as it is now, so the last request wins, whatever the
 * timing. Mono reads the state's atoms 4 bytes apart on 64-bit, so it sees only the first:
 * HIDDEN is kept first, and put back first when Mono rewrites the property.
 */
#include <X11/Xatom.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

#define MAXWIN 64

static Display *dpy;
static Atom net_wm_state, hidden_atom, skip_taskbar;
static Window iconic[MAXWIN];

static int slot(Window w)
{
    for (int i = 0; i < MAXWIN; i++)
        if (iconic[i] == w)
            return i;
    return -1;
}

/* Rewrites the window's _NET_WM_STATE without HIDDEN, then with it first if asked; returns
 * whether the state holds SKIP_TASKBAR. */
static int mark(Window w, int hidden)
{
    Atom type, *atoms = NULL;
    int format;
    unsigned long n = 0, after, k = 0;
    int skip = 0;
    if (XGetWindowProperty(dpy, w, net_wm_state, 0, MAXWIN, False, XA_ATOM, &type, &format, &n, &after,
                           (unsigned char **)&atoms) != Success || !atoms)
        n = 0;
    for (unsigned long i = 0; i < n; i++)
        skip |= atoms[i] == skip_taskbar;
    if (hidden && n > 0 && atoms[0] == hidden_atom) {
        XFree(atoms);
        return skip;
    }
    for (unsigned long i = 0; i < n; i++)
        if (atoms[i] != hidden_atom)
            atoms[k++] = atoms[i];
    if (k != n || hidden)
        XChangeProperty(dpy, w, net_wm_state, XA_ATOM, 32, PropModeReplace, (unsigned char *)atoms, k);
    if (hidden)
        XChangeProperty(dpy, w, net_wm_state, XA_ATOM, 32, PropModePrepend, (unsigned char *)&hidden_atom, 1);
    if (atoms)
        XFree(atoms);
    return skip;
}

/* Whether Mono shows the window: its client window is mapped. */
static int shown(Window w)
{
    Window root, parent, *children = NULL;
    unsigned int n = 0;
    XWindowAttributes attr;
    int mapped = XQueryTree(dpy, w, &root, &parent, &children, &n) && n > 0 &&
                 XGetWindowAttributes(dpy, children[0], &attr) && attr.map_state != IsUnmapped;
    if (children)
        XFree(children);
    return mapped;
}

static int ignore(Display *d, XErrorEvent *e)
{
    (void)d; (void)e;
    return 0; /* a window gone meanwhile */
}

int main(void)
{
    XEvent e;
    Atom change_state, active_window;
    int i;
    if (!(dpy = XOpenDisplay(NULL)))
        return 1;
    XSetErrorHandler(ignore);
    net_wm_state = XInternAtom(dpy, "_NET_WM_STATE", False);
    hidden_atom = XInternAtom(dpy, "_NET_WM_STATE_HIDDEN", False);
    skip_taskbar = XInternAtom(dpy, "_NET_WM_STATE_SKIP_TASKBAR", False);
    change_state = XInternAtom(dpy, "WM_CHANGE_STATE", False);
    active_window = XInternAtom(dpy, "_NET_ACTIVE_WINDOW", False);
    XSelectInput(dpy, DefaultRootWindow(dpy), SubstructureNotifyMask);
    for (;;) { /* ends when the display does */
        XNextEvent(dpy, &e);
        if (e.type == CreateNotify) {
            XSelectInput(dpy, e.xcreatewindow.window, PropertyChangeMask);
        } else if (e.type == ClientMessage && e.xclient.message_type == change_state && e.xclient.data.l[0] == IconicState) {
            if (slot(e.xclient.window) < 0 && (i = slot(0)) >= 0)
                iconic[i] = e.xclient.window;
            XUnmapWindow(dpy, e.xclient.window);
            mark(e.xclient.window, 1);
        } else if (e.type == ClientMessage && e.xclient.message_type == active_window && (i = slot(e.xclient.window)) >= 0 &&
                   !mark(e.xclient.window, 1)) {
            iconic[i] = 0;
            mark(e.xclient.window, 0);
            if (shown(e.xclient.window))
                XMapWindow(dpy, e.xclient.window);
        } else if (e.type == MapNotify && slot(e.xmap.window) >= 0) {
            XUnmapWindow(dpy, e.xmap.window);
        } else if (e.type == PropertyNotify && e.xproperty.atom == net_wm_state && slot(e.xproperty.window) >= 0) {
            mark(e.xproperty.window, 1);
        } else if (e.type == DestroyNotify && (i = slot(e.xdestroywindow.window)) >= 0) {
            iconic[i] = 0;
        }
        XFlush(dpy);
    }
}

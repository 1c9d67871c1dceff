/*
 * Stand-in for the Windows desktop's minimize: an X client (not a window manager, it places and
 * decorates nothing) that keeps the minimized state of top-level windows the way Mono's
 * Windows Forms reads it. A window asked to iconify (WM_CHANGE_STATE) is unmapped and marked
 * _NET_WM_STATE_HIDDEN, so that Form.WindowState reads Minimized while it is hidden; mapping it
 * again clears the mark. Mono reads the state's atoms 4 bytes apart on 64-bit, so it sees only
 * the first: HIDDEN is kept first, and put back first when Mono rewrites the property.
 */
#include <X11/Xatom.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

#define MAXWIN 64

static Display *dpy;
static Atom net_wm_state, hidden_atom;
static Window iconic[MAXWIN];

static int slot(Window w)
{
    for (int i = 0; i < MAXWIN; i++)
        if (iconic[i] == w)
            return i;
    return -1;
}

/* Rewrites the window's _NET_WM_STATE without HIDDEN, then with it first if asked. */
static void mark(Window w, int hidden)
{
    Atom type, *atoms = NULL;
    int format;
    unsigned long n = 0, after, k = 0;
    if (XGetWindowProperty(dpy, w, net_wm_state, 0, MAXWIN, False, XA_ATOM, &type, &format, &n, &after,
                           (unsigned char **)&atoms) != Success || !atoms)
        n = 0;
    if (hidden && n > 0 && atoms[0] == hidden_atom)
        return (void)XFree(atoms);
    for (unsigned long i = 0; i < n; i++)
        if (atoms[i] != hidden_atom)
            atoms[k++] = atoms[i];
    if (k != n || hidden)
        XChangeProperty(dpy, w, net_wm_state, XA_ATOM, 32, PropModeReplace, (unsigned char *)atoms, k);
    if (hidden)
        XChangeProperty(dpy, w, net_wm_state, XA_ATOM, 32, PropModePrepend, (unsigned char *)&hidden_atom, 1);
    if (atoms)
        XFree(atoms);
}

static int ignore(Display *d, XErrorEvent *e)
{
    (void)d; (void)e;
    return 0; /* a window gone meanwhile */
}

int main(void)
{
    XEvent e;
    XWindowAttributes attr;
    Atom change_state;
    int i;
    if (!(dpy = XOpenDisplay(NULL)))
        return 1;
    XSetErrorHandler(ignore);
    net_wm_state = XInternAtom(dpy, "_NET_WM_STATE", False);
    hidden_atom = XInternAtom(dpy, "_NET_WM_STATE_HIDDEN", False);
    change_state = XInternAtom(dpy, "WM_CHANGE_STATE", False);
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
        } else if (e.type == MapNotify && (i = slot(e.xmap.window)) >= 0 &&
                   XGetWindowAttributes(dpy, e.xmap.window, &attr) && attr.map_state == IsViewable) {
            iconic[i] = 0;
            mark(e.xmap.window, 0);
        } else if (e.type == PropertyNotify && e.xproperty.atom == net_wm_state && slot(e.xproperty.window) >= 0) {
            mark(e.xproperty.window, 1);
        } else if (e.type == DestroyNotify && (i = slot(e.xdestroywindow.window)) >= 0) {
            iconic[i] = 0;
        }
        XFlush(dpy);
    }
}

/*
 * Stand-in for the two user32.dll calls that ProcesInfo makes, built only off Windows as
 * libuser32.so, which Mono finds beside the executable for "user32.dll". It answers them over X11:
 * the foreground window is the window with the input focus, and its text is the WM_NAME of that
 * window or of its nearest ancestor that has one.
 */
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

static Display *display;

static int ignore_error(Display *d, XErrorEvent *e) { (void)d; (void)e; return 0; }

static Display *get_display(void)
{
    if (!display && (display = XOpenDisplay(NULL)))
        XSetErrorHandler(ignore_error);
    return display;
}

void *GetForegroundWindow(void)
{
    Window focus = None;
    int revert;
    if (get_display())
        XGetInputFocus(display, &focus, &revert);
    return focus == PointerRoot ? NULL : (void *)focus;
}

int GetWindowText(void *hWnd, char *text, int count)
{
    Window w = (Window)hWnd, root, parent, *children;
    unsigned int n;
    char *name;
    if (count <= 0 || !get_display())
        return 0;
    text[0] = '\0';
    while (w != None) {
        if (XFetchName(display, w, &name) && name) {
            strncpy(text, name, count - 1);
            text[count - 1] = '\0';
            XFree(name);
            return (int)strlen(text);
        }
        if (!XQueryTree(display, w, &root, &parent, &children, &n))
            return 0;
        if (children)
            XFree(children);
        w = parent == root ? None : parent;
    }
    return 0;
}

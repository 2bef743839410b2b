/*
 * A stand-in for Windows' user32.dll over X11 (Xlib and Xfixes), used only off Windows, where
 * Mono runs the program. It has only the members the program calls.
 *
 * Mono's window for a control: its Handle is an X "client" window whose X parent, the "whole"
 * window, carries a form's title and is what moves and reparents. A message is posted to a
 * control as an X ClientMessage of type _SWF_PostMessageAtom, data.l = {hwnd, msg, wParam,
 * lParam}, which Mono hands to that control's WndProc; only the low 32 bits of each value cross.
 * The data of a WM_COPYDATA goes through a shared memory region that every process of the
 * program maps at one address below 4 GB when it loads this library (LD_PRELOAD).
 */
#define _GNU_SOURCE
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/Xatom.h>
#include <X11/extensions/Xfixes.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <unistd.h>

#define WM_COPYDATA        0x004A
#define WM_CLIPBOARDUPDATE 0x031D
#define GWL_STYLE          (-16)
#define WS_POPUP           0x80000000u
#define WS_CHILD           0x40000000u
#define WS_VISIBLE         0x10000000u

#define SHM_ADDR ((char *)0x6f000000)
#define SHM_SIZE (64u << 20)
#define SHM_HEAD 64                       /* header: the next free offset, a 64-bit counter */
#define RING     (SHM_SIZE - SHM_HEAD)

typedef struct { uintptr_t dwData; uint32_t cbData; void *lpData; } COPYDATASTRUCT;
typedef struct { int32_t left, top, right, bottom; } RECT;

static char *shm;                         /* SHM_ADDR once mapped */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Display *dpy;                      /* our own connection for the calls, under lock */
static Display *clip_dpy;                 /* the clipboard watch's connection */
static Atom post_atom, net_wm_name;
static volatile int x_error;
static XErrorHandler prev_handler;

static Window no_class[4096];             /* windows seen without WM_CLASS, by id mod 4096 */
static uintptr_t listeners[64];
static int nlisteners;

/* ---- load time: threads for Xlib, the shared region ---- */

__attribute__((constructor)) static void init(void)
{
    char name[64], line[512];
    struct stat st;
    XInitThreads();
    snprintf(name, sizeof name, "/dev/shm/user32-stub-%u", (unsigned)getuid());
    int fd = open(name, O_RDWR | O_CREAT | O_CLOEXEC, 0600);
    if (fd < 0)
        return;
    if (fstat(fd, &st) == 0 && st.st_size < SHM_SIZE && ftruncate(fd, SHM_SIZE) != 0) {
        close(fd);
        return;
    }
    void *p = mmap(SHM_ADDR, SHM_SIZE, PROT_READ | PROT_WRITE, MAP_SHARED | MAP_FIXED_NOREPLACE, fd, 0);
    close(fd);
    if (p == SHM_ADDR) {
        shm = p;
        return;
    }
    if (p != MAP_FAILED)
        munmap(p, SHM_SIZE);
    /* A second copy of this library (USER32.DLL beside libuser32.so) finds the region mapped. */
    FILE *f = fopen("/proc/self/maps", "r");
    while (f && fgets(line, sizeof line, f))
        if (strncmp(line, "6f000000-", 9) == 0 && strstr(line, name))
            shm = SHM_ADDR;
    if (f)
        fclose(f);
}

/* Room for size bytes in the ring; safe across processes. The data stays until the ring wraps. */
static void *shm_alloc(size_t size)
{
    uint64_t *next = (uint64_t *)shm;
    size = (size + 15) & ~(size_t)15;
    if (!shm || size > RING / 2)
        return NULL;
    for (;;) {
        uint64_t off = __atomic_fetch_add(next, size, __ATOMIC_SEQ_CST) % RING;
        if (off + size <= RING)
            return shm + SHM_HEAD + off;
    }
}

/* ---- X connection and errors ---- */

/* A bad window never kills the process: errors on our connections are noted, others passed on. */
static int on_error(Display *d, XErrorEvent *e)
{
    if (d == dpy) {
        x_error = 1;
        return 0;
    }
    if (d == clip_dpy)
        return 0;
    return prev_handler ? prev_handler(d, e) : 0;
}

static void guard_errors(void)
{
    XErrorHandler h = XSetErrorHandler(on_error);
    if (h != on_error)
        prev_handler = h;
}

/* Our connection, opened on first use; call with lock held. */
static Display *display(void)
{
    if (!dpy && (dpy = XOpenDisplay(NULL))) {
        post_atom = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
        net_wm_name = XInternAtom(dpy, "_NET_WM_NAME", False);
    }
    if (dpy)
        guard_errors();
    x_error = 0;
    return dpy;
}

static void post(Display *d, Atom atom, Window hwnd, long msg, long wparam, long lparam)
{
    XEvent ev;
    memset(&ev, 0, sizeof ev);
    ev.xclient.type = ClientMessage;
    ev.xclient.display = d;
    ev.xclient.window = hwnd;
    ev.xclient.message_type = atom;
    ev.xclient.format = 32;
    ev.xclient.data.l[0] = (long)hwnd;
    ev.xclient.data.l[1] = msg;
    ev.xclient.data.l[2] = wparam;
    ev.xclient.data.l[3] = lparam;
    XSendEvent(d, hwnd, False, NoEventMask, &ev);
}

/* ---- windows ---- */

static Window parent_of(Window w)
{
    Window root, parent = 0, *kids = NULL;
    unsigned int n;
    if (!XQueryTree(dpy, w, &root, &parent, &kids, &n))
        return 0;
    if (kids)
        XFree(kids);
    return parent;
}

/* The X parent of a client window (its whole window); a top-level window stands for itself. */
static Window whole_of(Window w)
{
    Window parent = parent_of(w);
    return !parent ? 0 : parent == DefaultRootWindow(dpy) ? w : parent;
}

/* A whole window's client window: its first (lowest) child, or the window itself. */
static Window client_of(Window w)
{
    Window root, parent, *kids = NULL, c = w;
    unsigned int n;
    if (XQueryTree(dpy, w, &root, &parent, &kids, &n) && n > 0)
        c = kids[0];
    if (kids)
        XFree(kids);
    return c;
}

static char *text_prop(Window w, Atom prop)
{
    Atom type;
    int format;
    unsigned long n, after;
    unsigned char *data = NULL;
    if (XGetWindowProperty(dpy, w, prop, 0, 4096, False, AnyPropertyType, &type, &format, &n,
                           &after, &data) != Success || !data)
        return NULL;
    if (format != 8) {
        XFree(data);
        return NULL;
    }
    return (char *)data;
}

/*
 * Title (_NET_WM_NAME, else WM_NAME) and class (WM_CLASS); Windows compares without case.
 * Mono sets no WM_CLASS on its controls' windows, and ListViewEditorOne looks for a child of
 * class SysHeader32 after every message, so a window found without one is not asked again.
 */
static int matches(Window w, const char *cls, const char *title)
{
    int ok = 1;
    if (cls) {
        XClassHint h = { NULL, NULL };
        Window *seen = &no_class[w % (sizeof no_class / sizeof no_class[0])];
        if (*seen == w)
            return 0;
        if (!XGetClassHint(dpy, w, &h)) {
            *seen = w;
            return 0;
        }
        ok = (h.res_name && !strcasecmp(h.res_name, cls)) || (h.res_class && !strcasecmp(h.res_class, cls));
        if (h.res_name)
            XFree(h.res_name);
        if (h.res_class)
            XFree(h.res_class);
    }
    if (ok && title) {
        char *t = text_prop(w, net_wm_name);
        if (!t)
            t = text_prop(w, XA_WM_NAME);
        ok = t && !strcasecmp(t, title);
        if (t)
            XFree(t);
    }
    return ok;
}

/*
 * The children of parent, top of the stacking order first as Windows goes; depth 1 also looks
 * one level down (a window manager's frames). Returns the match's client window.
 */
static Window search(Window parent, const char *cls, const char *title, int depth)
{
    Window root, up, *kids = NULL, found = 0;
    unsigned int n;
    if (!XQueryTree(dpy, parent, &root, &up, &kids, &n))
        return 0;
    for (int i = (int)n - 1; i >= 0 && !found; i--) {
        if (matches(kids[i], cls, title))
            found = client_of(kids[i]);
        else if (depth > 0)
            found = search(kids[i], cls, title, depth - 1);
    }
    if (kids)
        XFree(kids);
    return found;
}

uintptr_t FindWindow(const char *lpClassName, const char *lpWindowName)
{
    Window found = 0;
    pthread_mutex_lock(&lock);
    if (display())
        found = search(DefaultRootWindow(dpy), lpClassName, lpWindowName, 1);
    pthread_mutex_unlock(&lock);
    return found;
}

uintptr_t FindWindowEx(uintptr_t hWndParent, uintptr_t hWndChildAfter, const char *lpszClass,
                       const char *lpszWindow)
{
    Window found = 0;
    (void)hWndChildAfter;
    pthread_mutex_lock(&lock);
    if (display())
        found = search(hWndParent, lpszClass, lpszWindow, 0);
    pthread_mutex_unlock(&lock);
    return found;
}

/* WM_COPYDATA only, posted, not sent: no answer comes back. Gives TRUE once posted. */
intptr_t SendMessage(uintptr_t hWnd, uint32_t Msg, uintptr_t wParam, intptr_t lParam)
{
    intptr_t result = 0;
    const COPYDATASTRUCT *src = (const COPYDATASTRUCT *)lParam;
    if (Msg != WM_COPYDATA || !src)
        return 0;
    COPYDATASTRUCT *copy = shm_alloc(sizeof *copy + src->cbData);
    if (!copy)
        return 0;
    *copy = *src;
    copy->lpData = copy + 1;
    if (src->cbData)
        memcpy(copy->lpData, src->lpData, src->cbData);
    pthread_mutex_lock(&lock);
    if (display() && hWnd) {
        post(dpy, post_atom, hWnd, WM_COPYDATA, (long)wParam, (long)copy);
        XSync(dpy, False);
        result = !x_error;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* Reparents the child's whole window into the new parent (a client window); gives the old parent. */
uintptr_t SetParent(uintptr_t hWndChild, uintptr_t hWndNewParent)
{
    Window old = 0;
    pthread_mutex_lock(&lock);
    if (display() && hWndChild) {
        Window whole = whole_of(hWndChild);
        if (whole && (old = parent_of(whole))) {
            XReparentWindow(dpy, whole, hWndNewParent, 0, 0);
            XSync(dpy, False);
        }
        if (x_error)
            old = 0;
    }
    pthread_mutex_unlock(&lock);
    return old;
}

int MoveWindow(uintptr_t hWnd, int X, int Y, int nWidth, int nHeight, int bRepaint)
{
    int ok = 0;
    (void)bRepaint;
    pthread_mutex_lock(&lock);
    if (display() && hWnd) {
        Window whole = whole_of(hWnd);
        if (whole) {
            XMoveResizeWindow(dpy, whole, X, Y, nWidth > 0 ? nWidth : 1, nHeight > 0 ? nHeight : 1);
            XSync(dpy, False);
            ok = !x_error;
        }
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

int GetClientRect(uintptr_t hWnd, RECT *lpRect)
{
    XWindowAttributes a;
    int ok = 0;
    if (!hWnd || !lpRect)
        return 0;
    pthread_mutex_lock(&lock);
    if (display() && XGetWindowAttributes(dpy, hWnd, &a) && !x_error) {
        lpRect->left = lpRect->top = 0;
        lpRect->right = a.width;
        lpRect->bottom = a.height;
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

/* Mono keeps scroll positions in managed code, with no X counterpart. */
int GetScrollPos(uintptr_t hWnd, int nBar)
{
    (void)hWnd;
    (void)nBar;
    return 0;
}

/* ---- window longs: the style, read from the handle's whole window; setting changes nothing ---- */

/* GWL_STYLE: WS_VISIBLE when mapped, WS_POPUP when the X parent is the root, else WS_CHILD. */
static uint32_t get_long(uintptr_t hwnd, int index)
{
    XWindowAttributes a;
    uint32_t style = 0;
    pthread_mutex_lock(&lock);
    if (index == GWL_STYLE && hwnd && display()) {
        Window whole = whole_of(hwnd);
        if (whole && XGetWindowAttributes(dpy, whole, &a) && !x_error)
            style = (a.map_state != IsUnmapped ? WS_VISIBLE : 0)
                    | (parent_of(whole) == DefaultRootWindow(dpy) ? WS_POPUP : WS_CHILD);
    }
    pthread_mutex_unlock(&lock);
    return style;
}

int32_t GetWindowLong(uintptr_t hWnd, int nIndex) { return (int32_t)get_long(hWnd, nIndex); }
intptr_t GetWindowLongPtr(uintptr_t hWnd, int nIndex) { return get_long(hWnd, nIndex); }
int32_t SetWindowLong(uintptr_t hWnd, int nIndex, uint32_t v) { (void)v; return (int32_t)get_long(hWnd, nIndex); }
intptr_t SetWindowLongPtr(uintptr_t hWnd, int nIndex, uint32_t v) { (void)v; return get_long(hWnd, nIndex); }

/* ---- clipboard: an Xfixes watch on the CLIPBOARD owner, in a thread ---- */

static void *clip_watch(void *arg)
{
    int event_base = (int)(intptr_t)arg;
    Atom atom = XInternAtom(clip_dpy, "_SWF_PostMessageAtom", False);
    Atom clipboard = XInternAtom(clip_dpy, "CLIPBOARD", False);
    XFixesSelectSelectionInput(clip_dpy, DefaultRootWindow(clip_dpy), clipboard,
                               XFixesSetSelectionOwnerNotifyMask);
    for (;;) {
        XEvent ev;
        XNextEvent(clip_dpy, &ev);
        if (ev.type != event_base + XFixesSelectionNotify)
            continue;
        pthread_mutex_lock(&lock);
        guard_errors();
        for (int i = 0; i < nlisteners; i++)
            post(clip_dpy, atom, listeners[i], WM_CLIPBOARDUPDATE, 0, 0);
        pthread_mutex_unlock(&lock);
        XFlush(clip_dpy);
    }
    return NULL;
}

int AddClipboardFormatListener(uintptr_t hwnd)
{
    int ok = 0, i;
    pthread_mutex_lock(&lock);
    if (hwnd && display()) {
        if (!clip_dpy && (clip_dpy = XOpenDisplay(NULL))) {
            int event_base, error_base;
            pthread_t t;
            if (!XFixesQueryExtension(clip_dpy, &event_base, &error_base)
                || pthread_create(&t, NULL, clip_watch, (void *)(intptr_t)event_base) != 0) {
                XCloseDisplay(clip_dpy);
                clip_dpy = NULL;
            } else {
                pthread_detach(t);
            }
        }
        for (i = 0; i < nlisteners && listeners[i] != hwnd; i++)
            ;
        if (clip_dpy && i == nlisteners && nlisteners < (int)(sizeof listeners / sizeof listeners[0]))
            listeners[nlisteners++] = hwnd;
        ok = clip_dpy && i < nlisteners;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

int RemoveClipboardFormatListener(uintptr_t hwnd)
{
    int ok = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < nlisteners; i++)
        if (listeners[i] == hwnd) {
            listeners[i] = listeners[--nlisteners];
            ok = 1;
            break;
        }
    pthread_mutex_unlock(&lock);
    return ok;
}

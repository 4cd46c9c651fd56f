/* Stand-in for the Windows window manager (user32.dll), which can't be had here: the calls
 * src/Win32.cs makes, done over Xlib on the X display the program runs on. Without a window
 * manager the top-level windows are the root window's children and a window's handle is its
 * X id. X has no icons as handles, so the icon calls answer "no icon". */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <string.h>

typedef int (*EnumWindowsProc)(int hWnd, int lParam);

static Display *dpy;
static int failed;
static int (*oldHandler)(Display *, XErrorEvent *);

/* A window that vanishes mid-call gives BadWindow or BadMatch: noted, not fatal. */
static int OnError(Display *d, XErrorEvent *e)
{
	failed = 1;
	return 0;
}

static Display *Begin(void)
{
	if(!dpy)
		dpy = XOpenDisplay(NULL);
	failed = 0;
	if(dpy)
		oldHandler = XSetErrorHandler(OnError);
	return dpy;
}

/* Gives the result, or 0 when one of the requests failed */
static long End(long result)
{
	XSync(dpy, False);
	XSetErrorHandler(oldHandler);
	return failed ? 0 : result;
}

/* The 32-bit items of a property, or NULL; XFree the result */
static unsigned long *Property(Window w, const char *name, unsigned long *count)
{
	Atom type;
	int format;
	unsigned long after;
	unsigned char *data = NULL;
	*count = 0;
	if(XGetWindowProperty(dpy, w, XInternAtom(dpy, name, False), 0, 16, False, AnyPropertyType,
		&type, &format, count, &after, &data) != Success || !data)
		return NULL;
	if(format != 32)
	{
		XFree(data);
		*count = 0;
		return NULL;
	}
	return (unsigned long *)data;
}

int EnumWindows(EnumWindowsProc ewp, int lParam)
{
	Window root, parent, *children = NULL;
	unsigned int n = 0;
	if(!Begin()) return 0;
	XQueryTree(dpy, DefaultRootWindow(dpy), &root, &parent, &children, &n);
	End(0);
	/* XQueryTree lists bottom to top */
	for(int i = (int)n - 1; i >= 0 && ewp((int)children[i], lParam); i--)
		;
	if(children) XFree(children);
	return 1;
}

int IsWindow(Window w)
{
	XWindowAttributes a;
	if(!Begin()) return 0;
	return End(XGetWindowAttributes(dpy, w, &a) != 0);
}

int IsWindowVisible(Window w)
{
	XWindowAttributes a;
	if(!Begin()) return 0;
	return End(XGetWindowAttributes(dpy, w, &a) && a.map_state == IsViewable);
}

int IsIconic(Window w)
{
	unsigned long n, *state;
	int iconic;
	if(!Begin()) return 0;
	state = Property(w, "WM_STATE", &n);
	iconic = n > 0 && state[0] == IconicState;
	if(state) XFree(state);
	return End(iconic);
}

int GetWindow(Window w, int cmd)
{
	Window owner = 0;
	if(cmd != 4 || !Begin()) return 0; /* GW_OWNER */
	if(!XGetTransientForHint(dpy, w, &owner)) owner = 0;
	return End((int)owner);
}

int GetWindowText(Window w, char *text, int max)
{
	XTextProperty p;
	int len = 0;
	if(max <= 0 || !Begin()) return 0;
	text[0] = 0;
	if(XGetTextProperty(dpy, w, &p, XInternAtom(dpy, "_NET_WM_NAME", False)) ||
		XGetWMName(dpy, w, &p))
	{
		if(p.value && p.format == 8)
		{
			len = p.nitems < (unsigned long)max - 1 ? (int)p.nitems : max - 1;
			memcpy(text, p.value, len);
			text[len] = 0;
		}
		if(p.value) XFree(p.value);
	}
	return End(len);
}

unsigned int GetWindowLong(Window w, int index)
{
	XWindowAttributes a;
	unsigned long n, *hints;
	unsigned int style = 0x00080000; /* WS_SYSMENU */
	if(index != -16 || !Begin()) return 0; /* GWL_STYLE */
	if(!XGetWindowAttributes(dpy, w, &a) || a.override_redirect)
		style = 0;
	/* _MOTIF_WM_HINTS: flags, functions, decorations; flag 0x2 says decorations are given */
	hints = Property(w, "_MOTIF_WM_HINTS", &n);
	if(n >= 3 && (hints[0] & 0x2) && !(hints[2] & 0x11))
		style = 0;
	if(hints) XFree(hints);
	return End(style);
}

int GetWindowRect(Window w, int *rect)
{
	XWindowAttributes a;
	Window child;
	int x = 0, y = 0;
	if(!Begin()) return 0;
	if(XGetWindowAttributes(dpy, w, &a))
		XTranslateCoordinates(dpy, w, a.root, 0, 0, &x, &y, &child);
	if(!End(1)) return 0;
	rect[0] = x;
	rect[1] = y;
	rect[2] = x + a.width;
	rect[3] = y + a.height;
	return 1;
}

/* The top-level window (the root's child) that holds the input focus */
Window GetForegroundWindow(void)
{
	Window focus = 0, root, parent, *children;
	unsigned int n;
	int revert;
	if(!Begin()) return 0;
	XGetInputFocus(dpy, &focus, &revert);
	root = DefaultRootWindow(dpy);
	while(focus > PointerRoot && focus != root && XQueryTree(dpy, focus, &root, &parent, &children, &n))
	{
		if(children) XFree(children);
		if(parent == root) break;
		focus = parent;
	}
	return End(focus > PointerRoot && focus != root ? focus : 0);
}

int GetSystemMetrics(int index)
{
	if(!Begin()) return 0;
	switch(index)
	{
	case 0: return End(DisplayWidth(dpy, DefaultScreen(dpy))); /* SM_CXSCREEN */
	case 1: return End(DisplayHeight(dpy, DefaultScreen(dpy))); /* SM_CYSCREEN */
	}
	return End(0);
}

/* Gives whether the window was visible before */
int ShowWindow(Window w, int command)
{
	XWindowAttributes a;
	int was;
	if(!Begin()) return 0;
	was = XGetWindowAttributes(dpy, w, &a) && a.map_state != IsUnmapped;
	if(command == 0) XUnmapWindow(dpy, w); /* SW_HIDE */
	else if(command == 5) XMapWindow(dpy, w); /* SW_SHOW */
	return End(was);
}

void SwitchToThisWindow(Window w, int altTab)
{
	if(!Begin()) return;
	XMapRaised(dpy, w);
	XSync(dpy, False);
	XSetInputFocus(dpy, w, RevertToParent, CurrentTime);
	End(0);
}

int SendMessageTimeout(Window w, int msg, int wParam, int lParam, int flags, int timeout, int *result)
{
	*result = 0;
	return 1;
}

int GetClassLong(Window w, int index)
{
	return 0;
}

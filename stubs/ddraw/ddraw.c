/* Plain stand-in for the phone's DirectDraw (ddraw.dll), built into libddraw.so beside the
 * DirectDrawWrapper assembly. No renderer is rebuilt: a surface is 32-bit pixels in memory (its
 * device context a libgdiplus graphics over them), Blt copies pixels, and what reaches the primary
 * surface is put into the window given to SetCooperativeLevel with Xlib. Only the calls the
 * wrapper makes do anything; the others answer E_NOTIMPL. */
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

#define E_NOTIMPL 0x80004001u
#define DDSCAPS_PRIMARYSURFACE 0x40u
#define DDSD_HEIGHT 0x2u
#define DDSD_WIDTH 0x4u
#define PixelFormat32bppRGB 0x22009

extern int GdipCreateBitmapFromScan0(int w, int h, int stride, int format, void *scan0, void **bitmap);
extern int GdipGetImageGraphicsContext(void *image, void **graphics);
extern int GdipDeleteGraphics(void *graphics);
extern int GdipDisposeImage(void *image);

typedef struct { unsigned low, high; } DDCOLORKEY;
typedef struct {
    unsigned dwSize, dwFlags, dwHeight, dwWidth;
    int lPitch, lXPitch;
    unsigned dwBackBufferCount, dwRefreshRate;
    void *lpSurface;
    DDCOLORKEY keys[4];
    unsigned pixelFormat[8];
    unsigned dwCaps;
    unsigned dwSurfaceSize;
} DDSURFACEDESC;
typedef struct { int left, top, right, bottom; } RECT;

typedef struct Object { void **vtable; int refs; } Object;
typedef struct { Object com; unsigned long hwnd; } DirectDraw;
typedef struct { Object com; unsigned long hwnd; } Clipper;
typedef struct {
    Object com;
    int width, height, primary;
    unsigned *pixels;
    void *bitmap;
    unsigned long hwnd;
} Surface;

static Display *display;

static unsigned notimpl(void) { return E_NOTIMPL; }

static unsigned QueryInterface(Object *o, void *iid, Object **out) { o->refs++; *out = o; return 0; }
static unsigned AddRef(Object *o) { return ++o->refs; }

static unsigned ReleaseSurface(Surface *s)
{
    if (--s->com.refs > 0) return s->com.refs;
    GdipDisposeImage(s->bitmap);
    free(s->pixels);
    free(s);
    return 0;
}

static unsigned ReleasePlain(Object *o)
{
    if (--o->refs > 0) return o->refs;
    free(o);
    return 0;
}

/* Puts the primary surface into its window. */
static void Present(Surface *s)
{
    XImage *image;
    if (s->hwnd == 0) return;
    if (display == NULL && (display = XOpenDisplay(NULL)) == NULL) return;
    image = XCreateImage(display, DefaultVisual(display, DefaultScreen(display)), 24, ZPixmap, 0,
                         (char *)s->pixels, s->width, s->height, 32, s->width * 4);
    XPutImage(display, s->hwnd, DefaultGC(display, DefaultScreen(display)), image, 0, 0, 0, 0, s->width, s->height);
    image->data = NULL;
    XDestroyImage(image);
    XFlush(display);
}

static unsigned Blt(Surface *dest, RECT *dr, Surface *src, RECT *sr, unsigned flags, void *fx)
{
    int x, y, w = dr->right - dr->left, h = dr->bottom - dr->top;
    for (y = 0; y < h; y++)
        for (x = 0; x < w; x++) {
            int sx = sr->left + x * (sr->right - sr->left) / w, sy = sr->top + y * (sr->bottom - sr->top) / h;
            int dx = dr->left + x, dy = dr->top + y;
            if (dx >= 0 && dy >= 0 && dx < dest->width && dy < dest->height && sx >= 0 && sy >= 0 && sx < src->width && sy < src->height)
                dest->pixels[dy * dest->width + dx] = src->pixels[sy * src->width + sx];
        }
    if (dest->primary) Present(dest);
    return 0;
}

static unsigned GetDC(Surface *s, void **hdc) { return GdipGetImageGraphicsContext(s->bitmap, hdc) == 0 ? 0 : E_NOTIMPL; }
static unsigned ReleaseDC(Surface *s, void *hdc) { GdipDeleteGraphics(hdc); return 0; }

static unsigned GetSurfaceDesc(Surface *s, DDSURFACEDESC *d)
{
    d->dwFlags = DDSD_WIDTH | DDSD_HEIGHT;
    d->dwWidth = s->width;
    d->dwHeight = s->height;
    d->lPitch = s->width * 4;
    return 0;
}

static unsigned SetClipper(Surface *s, Clipper *c) { if (c->hwnd) s->hwnd = c->hwnd; return 0; }

static void *surfaceVtable[] = {
    QueryInterface, AddRef, ReleaseSurface,
    notimpl, Blt, notimpl, notimpl, notimpl, notimpl, notimpl, notimpl, notimpl, GetDC,
    notimpl, notimpl, notimpl, notimpl, GetSurfaceDesc, notimpl, notimpl, ReleaseDC, notimpl,
    SetClipper, notimpl, notimpl, notimpl, notimpl, notimpl, notimpl, notimpl, notimpl
};

static unsigned SetHWnd(Clipper *c, int item, unsigned long hwnd) { c->hwnd = hwnd; return 0; }

static void *clipperVtable[] = {
    QueryInterface, AddRef, ReleasePlain, notimpl, notimpl, notimpl, notimpl, SetHWnd
};

static unsigned CreateClipper(DirectDraw *dd, unsigned flags, Clipper **out, void *outer)
{
    Clipper *c = calloc(1, sizeof(Clipper));
    c->com.vtable = clipperVtable;
    c->com.refs = 1;
    *out = c;
    return 0;
}

static unsigned CreateSurface(DirectDraw *dd, DDSURFACEDESC *d, Surface **out, void *outer)
{
    Surface *s = calloc(1, sizeof(Surface));
    s->com.vtable = surfaceVtable;
    s->com.refs = 1;
    s->width = d->dwWidth;
    s->height = d->dwHeight;
    if (d->dwCaps & DDSCAPS_PRIMARYSURFACE) {
        /* The primary surface is the window's client area: the part of the window that its parent
         * shows (Mono's window of a form is the size of the whole form, its parent that of the
         * client area). */
        XWindowAttributes a, p;
        Window root, parent, *children = NULL;
        unsigned n;
        s->primary = 1;
        s->hwnd = dd->hwnd;
        s->width = s->height = 1;
        if ((display != NULL || (display = XOpenDisplay(NULL)) != NULL) && XGetWindowAttributes(display, dd->hwnd, &a)) {
            s->width = a.width;
            s->height = a.height;
            if (XQueryTree(display, dd->hwnd, &root, &parent, &children, &n) && XGetWindowAttributes(display, parent, &p)) {
                if (p.width - a.x < s->width) s->width = p.width - a.x;
                if (p.height - a.y < s->height) s->height = p.height - a.y;
            }
            if (children != NULL) XFree(children);
        }
    }
    if (s->width <= 0 || s->height <= 0) { free(s); return E_NOTIMPL; }
    s->pixels = calloc((size_t)s->width * s->height, 4);
    GdipCreateBitmapFromScan0(s->width, s->height, s->width * 4, PixelFormat32bppRGB, s->pixels, &s->bitmap);
    *out = s;
    return 0;
}

/* No hardware flip and system memory only: both capability sets are left empty. */
static unsigned GetCaps(DirectDraw *dd, unsigned *hal, unsigned *hel) { return 0; }

static unsigned SetCooperativeLevel(DirectDraw *dd, unsigned long hwnd, unsigned flags) { dd->hwnd = hwnd; return 0; }

static void *ddVtable[] = {
    QueryInterface, AddRef, ReleasePlain,
    CreateClipper, notimpl, CreateSurface, notimpl, notimpl, notimpl, GetCaps, notimpl, notimpl,
    notimpl, notimpl, notimpl, notimpl, notimpl, SetCooperativeLevel, notimpl, notimpl, notimpl,
    notimpl, notimpl, notimpl, notimpl
};

unsigned DirectDrawCreate(void *guid, DirectDraw **out, void *outer)
{
    DirectDraw *dd = calloc(1, sizeof(DirectDraw));
    dd->com.vtable = ddVtable;
    dd->com.refs = 1;
    *out = dd;
    return 0;
}

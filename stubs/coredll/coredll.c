/* Stand-in for the Windows CE system library coredll.dll, built by the build into libcoredll.so
 * beside each assembly that imports it (Mono looks up "coredll.dll" and "coredll" as
 * libcoredll.so there). Text measuring works for real: a device context is a 1x1 libgdiplus
 * graphics, a font handle is the GpFont* that Font.ToHfont() returns under Mono, and DrawText
 * with DT_CALCRECT measures with GdipMeasureString. The device's folders lie under the folder
 * named by TL_DEVICE_ROOT. This machine has no other windows: messages reach nobody. */
#define _GNU_SOURCE
#include <stdlib.h>
#include <stdio.h>
#include <string.h>
#include <math.h>
#include <dlfcn.h>

typedef struct { float X, Y, Width, Height; } RectF;
typedef struct { int left, top, right, bottom; } RECT;

extern int GdipCreateBitmapFromScan0(int w, int h, int stride, int format, void *scan0, void **bitmap);
extern int GdipGetImageGraphicsContext(void *image, void **graphics);
extern int GdipDeleteGraphics(void *graphics);
extern int GdipDisposeImage(void *image);
extern int GdipStringFormatGetGenericDefault(void **format);
extern int GdipMeasureString(void *graphics, const unsigned short *text, int length, void *font,
    const RectF *layout, void *format, RectF *box, int *codepoints, int *lines);

#define PixelFormat32bppARGB 0x26200A
#define DT_CALCRECT 0x400

typedef struct { void *graphics; void *bitmap; void *font; } DC;

void *GetDC(void *hwnd)
{
    DC *dc = calloc(1, sizeof(DC));
    GdipCreateBitmapFromScan0(1, 1, 0, PixelFormat32bppARGB, NULL, &dc->bitmap);
    GdipGetImageGraphicsContext(dc->bitmap, &dc->graphics);
    return dc;
}

int ReleaseDC(void *hwnd, DC *dc)
{
    if (dc == NULL)
        return 0;
    GdipDeleteGraphics(dc->graphics);
    GdipDisposeImage(dc->bitmap);
    free(dc);
    return 1;
}

/* Only fonts are selected into a device context here; the previous one is returned. */
void *SelectObject(DC *dc, void *obj)
{
    void *old = dc->font;
    dc->font = obj;
    return old;
}

/* The font handle belongs to the managed Font, which frees it itself. */
int DeleteObject(void *obj)
{
    return 1;
}

/* Decodes UTF-8 into UTF-16; returns the number of code units written. */
static int utf16(const unsigned char *s, unsigned short *out)
{
    int n = 0;
    while (*s) {
        unsigned int c = *s++;
        if (c >= 0xF0) {
            c = ((c & 0x07) << 18) | ((s[0] & 0x3F) << 12) | ((s[1] & 0x3F) << 6) | (s[2] & 0x3F);
            s += 3;
        } else if (c >= 0xE0) {
            c = ((c & 0x0F) << 12) | ((s[0] & 0x3F) << 6) | (s[1] & 0x3F);
            s += 2;
        } else if (c >= 0xC0) {
            c = ((c & 0x1F) << 6) | (s[0] & 0x3F);
            s += 1;
        }
        if (c >= 0x10000) {
            c -= 0x10000;
            out[n++] = 0xD800 | (c >> 10);
            out[n++] = 0xDC00 | (c & 0x3FF);
        } else {
            out[n++] = c;
        }
    }
    return n;
}

/* Text arrives as UTF-8, so nCount (UTF-16 units) is not used. Only measuring is done: the
 * rectangle keeps its left and top and takes the size of the text wrapped to its width. */
int DrawText(DC *dc, const char *text, int nCount, RECT *rect, int format)
{
    unsigned short *w;
    void *fmt;
    RectF layout, box;
    int n, codepoints, lines;

    if (!(format & DT_CALCRECT) || dc == NULL || dc->font == NULL)
        return 0;
    w = malloc((strlen(text) + 1) * sizeof(unsigned short));
    n = utf16((const unsigned char *)text, w);
    layout.X = 0;
    layout.Y = 0;
    layout.Width = (float)(rect->right - rect->left);
    layout.Height = 0;
    memset(&box, 0, sizeof(box));
    GdipStringFormatGetGenericDefault(&fmt);
    GdipMeasureString(dc->graphics, w, n, dc->font, &layout, fmt, &box, &codepoints, &lines);
    free(w);
    rect->right = rect->left + (int)ceilf(box.Width);
    rect->bottom = rect->top + (int)ceilf(box.Height);
    return rect->bottom - rect->top;
}

/* Window messages: the phone's other windows (the Today screen, the shell) are not here. */
int SendMessage(void *hwnd, unsigned int msg, int wparam, int lparam)
{
    return 0;
}

void *GetDesktopWindow(void)
{
    return (void *)0x10;
}

int SetForegroundWindow(void *hwnd)
{
    return hwnd != NULL;
}

/* The device's special folders, by CSIDL, under TL_DEVICE_ROOT. */
int SHGetSpecialFolderPath(void *hwnd, char *path, int csidl, int create)
{
    const char *folder;
    const char *root = getenv("TL_DEVICE_ROOT");

    switch (csidl) {
    case 2: folder = "/Windows/Start Menu/Programs"; break;
    case 5: folder = "/My Documents"; break;
    case 11: folder = "/Windows/Start Menu"; break;
    case 36: folder = "/Windows"; break;
    case 38: folder = "/Program Files"; break;
    default: return 0;
    }
    snprintf(path, 255, "%s%s", root ? root : "", folder);
    return 1;
}

/* The id of this machine (its machine-id) mixed with the caller's application data, as the
 * device mixes its own id. */
int GetDeviceUniqueID(const unsigned char *appData, unsigned int cbAppData, unsigned int version,
    unsigned char *output, unsigned int *cbOutput)
{
    char id[64] = "";
    unsigned int h = 2166136261u, i, n = *cbOutput < 20 ? *cbOutput : 20;
    FILE *f = fopen("/etc/machine-id", "r");

    if (f != NULL) {
        if (fgets(id, sizeof(id), f) == NULL)
            id[0] = 0;
        fclose(f);
    }
    for (i = 0; id[i] && id[i] != '\n'; i++)
        h = (h ^ (unsigned char)id[i]) * 16777619u;
    for (i = 0; i < cbAppData; i++)
        h = (h ^ appData[i]) * 16777619u;
    for (i = 0; i < n; i++) {
        h = (h ^ i) * 16777619u;
        output[i] = (unsigned char)(h >> 24);
    }
    *cbOutput = n;
    return 0;
}

/* A library "name.dll" is looked up as the name itself, name.so and libname.so. */
/* As on the phone, the program's own folder (where this library lies) is searched first. */
void *LoadLibrary(const char *name)
{
    char buf[512];
    void *lib = NULL;
    size_t n = strlen(name);
    Dl_info self;

    if (n > 4 && strcmp(name + n - 4, ".dll") == 0)
        n -= 4;
    if (dladdr((void *)LoadLibrary, &self) && strrchr(self.dli_fname, '/')) {
        int dir = (int)(strrchr(self.dli_fname, '/') - self.dli_fname);
        snprintf(buf, sizeof(buf), "%.*s/%.*s.so", dir, self.dli_fname, (int)n, name);
        lib = dlopen(buf, RTLD_NOW);
    }
    if (lib == NULL)
        lib = dlopen(name, RTLD_NOW);
    if (lib == NULL) {
        snprintf(buf, sizeof(buf), "%.*s.so", (int)n, name);
        lib = dlopen(buf, RTLD_NOW);
    }
    if (lib == NULL) {
        snprintf(buf, sizeof(buf), "lib%.*s.so", (int)n, name);
        lib = dlopen(buf, RTLD_NOW);
    }
    return lib;
}

int FreeLibrary(void *lib)
{
    return dlclose(lib) == 0;
}

extern int GdipGraphicsClear(void *graphics, unsigned int argb);

typedef struct { void *hIcon; } SHFILEINFO_HEAD;

/* The shell's icon of a file: a plain 32x32 (16x16 when small) icon, the same for every file. */
void *SHGetFileInfo(const char *path, unsigned int attributes, SHFILEINFO_HEAD *info, unsigned int size, unsigned int flags)
{
    void *bitmap, *graphics;
    int side = (flags & 1) ? 16 : 32;

    if (!(flags & 0x100))
        return NULL;
    if (GdipCreateBitmapFromScan0(side, side, 0, PixelFormat32bppARGB, NULL, &bitmap) != 0)
        return NULL;
    GdipGetImageGraphicsContext(bitmap, &graphics);
    GdipGraphicsClear(graphics, 0xFF7090B0);
    GdipDeleteGraphics(graphics);
    info->hIcon = bitmap;
    return bitmap;
}

int DestroyIcon(void *icon)
{
    return icon != NULL && GdipDisposeImage(icon) == 0;
}

extern int GdipCreateFromHDC(void *hdc, void **graphics);
typedef int (*BitBltFunction)(void *dest, int x, int y, int w, int h, void *src, int sx, int sy, unsigned int rop);

/* libgdiplus's own BitBlt, between two graphics. */
static BitBltFunction gdiplus_bitblt(void)
{
    static BitBltFunction f;
    if (f == NULL)
        f = (BitBltFunction)dlsym(dlopen("libgdiplus.so.0", RTLD_NOW), "BitBlt");
    return f;
}
extern int GdipCreateImageAttributes(void **attributes);
extern int GdipSetImageAttributesColorMatrix(void *attributes, int type, int enable, const float *matrix, const float *gray, int flags);
extern int GdipDisposeImageAttributes(void *attributes);
extern int GdipDrawImageRectRectI(void *graphics, void *image, int dx, int dy, int dw, int dh, int sx, int sy, int sw, int sh, int unit, void *attributes, void *callback, void *data);

typedef struct { unsigned char op, flags, alpha, format; } BLENDFUNCTION;

/* Device contexts here are libgdiplus graphics, busy while their owners hold them, so each is
 * drawn through a graphics of its own: the source area is copied with libgdiplus's BitBlt, then
 * drawn over the destination with the constant alpha. */
int AlphaBlend(void *hdcDest, int x, int y, int w, int h, void *hdcSrc, int sx, int sy, int sw, int sh, BLENDFUNCTION bf)
{
    void *bitmap, *graphics, *attributes, *dest, *src;
    float matrix[25] = { 1,0,0,0,0, 0,1,0,0,0, 0,0,1,0,0, 0,0,0,1,0, 0,0,0,0,1 };
    int ok;

    if (GdipCreateBitmapFromScan0(sw, sh, 0, PixelFormat32bppARGB, NULL, &bitmap) != 0)
        return 0;
    GdipGetImageGraphicsContext(bitmap, &graphics);
    GdipCreateFromHDC(hdcSrc, &src);
    gdiplus_bitblt()(graphics, 0, 0, sw, sh, src, sx, sy, 0x00CC0020);
    GdipDeleteGraphics(src);
    GdipDeleteGraphics(graphics);
    GdipCreateFromHDC(hdcDest, &dest);
    matrix[18] = bf.alpha / 255.0f;
    GdipCreateImageAttributes(&attributes);
    GdipSetImageAttributesColorMatrix(attributes, 0, 1, matrix, NULL, 0);
    ok = GdipDrawImageRectRectI(dest, bitmap, x, y, w, h, 0, 0, sw, sh, 2, attributes, NULL, NULL) == 0;
    GdipDeleteGraphics(dest);
    GdipDisposeImageAttributes(attributes);
    GdipDisposeImage(bitmap);
    return ok;
}

/* Copies between two device contexts, each drawn through a graphics of its own. */
int BitBlt(void *hdcDest, int x, int y, int w, int h, void *hdcSrc, int sx, int sy, unsigned int rop)
{
    void *dest, *src;
    int ok;
    if (GdipCreateFromHDC(hdcDest, &dest) != 0)
        return 0;
    if (GdipCreateFromHDC(hdcSrc, &src) != 0) {
        GdipDeleteGraphics(dest);
        return 0;
    }
    ok = gdiplus_bitblt()(dest, x, y, w, h, src, sx, sy, rop) == 0;
    GdipDeleteGraphics(src);
    GdipDeleteGraphics(dest);
    return ok;
}

/* The program's windows are Mono's: native window calls find none of the phone's. */
int DestroyWindow(void *hwnd) { return 0; }
int GetWindowRect(void *hwnd, RECT *rect) { memset(rect, 0, sizeof(*rect)); return 0; }
int SetWindowPos(void *hwnd, void *after, int x, int y, int cx, int cy, unsigned int flags) { return 0; }
void *SetParent(void *child, void *parent) { return NULL; }
void *FindWindow(const char *className, const char *windowName) { return NULL; }
int PostMessage(void *hwnd, unsigned int msg, void *wparam, void *lparam) { return 0; }

/* TDLTools2: a Today item's DLL is the phone's; none is installed here. */
void *CallTodayPlugin(void *hwnd, const char *dll, const char *name) { return NULL; }
int GetHeight(void) { return 0; }

/* Stand-in for the Windows CE imaging library's factory (imaging.dll, made through ole32's
 * CoCreateInstance), built by the build into libole32.so. It decodes pictures with libgdiplus,
 * the engine of System.Drawing under Mono: an image is a GpImage, and the device context it is
 * drawn into is the GpGraphics that Graphics.GetHdc() gives under Mono. */
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

typedef struct { unsigned int d1; unsigned short d2, d3; unsigned char d4[8]; } GUID;
typedef struct { int left, top, right, bottom; } RECT;
typedef struct {
    GUID RawDataFormat;
    int PixelFormat;
    unsigned int Width, Height, TileWidth, TileHeight;
    double Xdpi, Ydpi;
    unsigned int Flags;
} ImageInfo;

#define S_OK 0
#define E_NOTIMPL 0x80004001u
#define E_FAIL 0x80004005u

extern int GdipLoadImageFromDelegate_linux(void *header, void *bytes, void *put, void *seek, void *close, void *size, void **image);
extern int GdipGetImageWidth(void *image, unsigned int *width);
extern int GdipGetImageHeight(void *image, unsigned int *height);
extern int GdipDrawImageRectI(void *graphics, void *image, int x, int y, int w, int h);
extern int GdipDisposeImage(void *image);
extern int GdipCreateFromHDC(void *hdc, void **graphics);
extern int GdipDeleteGraphics(void *graphics);

typedef struct Object { void **vtbl; int refs; void *image; } Object;

static unsigned int QueryInterface(Object *o, const GUID *iid, void **out) { o->refs++; *out = o; return S_OK; }
static unsigned int AddRef(Object *o) { return ++o->refs; }
static unsigned int Release(Object *o)
{
    int refs = --o->refs;
    if (refs == 0) {
        if (o->image) GdipDisposeImage(o->image);
        free(o);
    }
    return refs;
}
static unsigned int NotImplemented(void) { return E_NOTIMPL; }

/* IImage */
static unsigned int GetImageInfo(Object *o, ImageInfo *info)
{
    memset(info, 0, sizeof(*info));
    GdipGetImageWidth(o->image, &info->Width);
    GdipGetImageHeight(o->image, &info->Height);
    info->Xdpi = info->Ydpi = 96;
    return S_OK;
}

/* The device context is busy while its owner holds it: a graphics of its own draws into it. */
static unsigned int Draw(Object *o, void *hdc, const RECT *dst, const RECT *src)
{
    void *graphics;
    int status;
    if (GdipCreateFromHDC(hdc, &graphics) != 0)
        return E_FAIL;
    status = GdipDrawImageRectI(graphics, o->image, dst->left, dst->top, dst->right - dst->left, dst->bottom - dst->top);
    GdipDeleteGraphics(graphics);
    return status == 0 ? S_OK : E_FAIL;
}

static void *image_vtbl[] = { QueryInterface, AddRef, Release, NotImplemented, GetImageInfo, NotImplemented, Draw, NotImplemented, NotImplemented };

/* The buffer being decoded, read by libgdiplus through the callbacks below. */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static const unsigned char *data;
static long length, position;

static int get_bytes(unsigned char *buf, int count, int peek)
{
    if (count > length - position) count = length - position;
    memcpy(buf, data + position, count);
    if (!peek) position += count;
    return count;
}
static int get_header(unsigned char *buf, int count) { return get_bytes(buf, count, 1); }
static int put_bytes(unsigned char *buf, int count) { return 0; }
static long seek(int offset, int whence)
{
    position = whence == 0 ? offset : whence == 1 ? position + offset : length + offset;
    return position;
}
static void close_stream(void) { }
static long size(void) { return length; }

/* IImagingFactory */
static unsigned int CreateImageFromBuffer(Object *f, const void *buffer, unsigned int count, int disposal, Object **out)
{
    void *image = NULL;
    int status;
    pthread_mutex_lock(&lock);
    data = buffer;
    length = count;
    position = 0;
    status = GdipLoadImageFromDelegate_linux(get_header, get_bytes, put_bytes, seek, close_stream, size, &image);
    pthread_mutex_unlock(&lock);
    if (status != 0)
        return E_FAIL;
    *out = calloc(1, sizeof(Object));
    (*out)->vtbl = image_vtbl;
    (*out)->refs = 1;
    (*out)->image = image;
    return S_OK;
}

static void *factory_vtbl[] = { QueryInterface, AddRef, Release, NotImplemented, NotImplemented, CreateImageFromBuffer,
    NotImplemented, NotImplemented, NotImplemented, NotImplemented, NotImplemented, NotImplemented, NotImplemented,
    NotImplemented, NotImplemented, NotImplemented };

/* ole32: the imaging factory is the one class it makes. */
unsigned int CoCreateInstance(const GUID *clsid, void *outer, unsigned int context, const GUID *iid, Object **out)
{
    static const GUID imaging = { 0x327ABDA8, 0x072B, 0x11D3, { 0x9D, 0x7B, 0x00, 0x00, 0xF8, 0x1E, 0xF3, 0x2E } };
    if (memcmp(clsid, &imaging, sizeof(GUID)) != 0) {
        *out = NULL;
        return 0x80040154u; /* REGDB_E_CLASSNOTREG */
    }
    *out = calloc(1, sizeof(Object));
    (*out)->vtbl = factory_vtbl;
    (*out)->refs = 1;
    return S_OK;
}

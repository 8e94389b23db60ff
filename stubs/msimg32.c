/* Stand-in for Windows' msimg32.dll, a renderer: GradientFill draws each rectangle of the mesh
   (modes 0 and 1: GRADIENT_FILL_RECT_H and _V) through libgdiplus on the HDC's target. */
typedef struct { int x, y; unsigned short red, green, blue, alpha; } TRIVERTEX;
typedef struct { unsigned upperLeft, lowerRight; } GRADIENT_RECT;
typedef struct { int x, y; } GpPoint;

int GdipCreateFromHDC(void *hdc, void **graphics);
int GdipDeleteGraphics(void *graphics);
int GdipCreateLineBrushI(const GpPoint *, const GpPoint *, unsigned, unsigned, int wrapMode, void **brush);
int GdipFillRectangleI(void *graphics, void *brush, int x, int y, int width, int height);
int GdipDeleteBrush(void *brush);

static unsigned argb(const TRIVERTEX *v)
{
    return (unsigned)(v->alpha >> 8) << 24 | (v->red >> 8) << 16 | (v->green >> 8) << 8 | v->blue >> 8;
}

int GradientFill(void *hdc, const TRIVERTEX *vertices, unsigned vertexCount, const GRADIENT_RECT *mesh, unsigned meshCount, unsigned mode)
{
    void *graphics, *brush;
    int failed = 0;
    if (mode > 1 || GdipCreateFromHDC(hdc, &graphics)) return 0;
    for (unsigned i = 0; !failed && i < meshCount; i++) {
        const TRIVERTEX *a = &vertices[mesh[i].upperLeft], *b = &vertices[mesh[i].lowerRight];
        GpPoint from = { a->x, a->y }, to = { mode ? a->x : b->x, mode ? b->y : a->y };
        failed = GdipCreateLineBrushI(&from, &to, argb(a), argb(b), 3 /* WrapModeTileFlipXY */, &brush);
        if (!failed) {
            failed = GdipFillRectangleI(graphics, brush, a->x, a->y, b->x - a->x, b->y - a->y);
            GdipDeleteBrush(brush);
        }
    }
    GdipDeleteGraphics(graphics);
    return !failed;
}

/*
 * Native stand-in for Gdi32.dll's CreateRoundRectRgn, built as libGdi32.so next to the exe where
 * the OS isn't Windows (Mono probes "Gdi32.dll" as libGdi32.so there). It returns a GDI+ region of
 * the rectangle, which Mono's Region.FromHrgn takes as it is; the corners stay square.
 */
typedef struct { int X, Y, Width, Height; } GpRect;

extern int GdipCreateRegionRectI(const GpRect *rect, void **region);

void *CreateRoundRectRgn(int left, int top, int right, int bottom, int widthEllipse, int heightEllipse)
{
	GpRect rect = { left, top, right - left, bottom - top };
	void *region = 0;
	GdipCreateRegionRectI(&rect, &region);
	return region;
}

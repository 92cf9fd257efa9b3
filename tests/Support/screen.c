/* Test stand-in for the Windows screen calls of the app's OSDPIDector (user32's GetDC and
   ReleaseDC, gdi32's GetDeviceCaps), which Linux lacks: a screen of 96 DPI. The test project
   builds it as libscreen.so; Support/DigitalEditionsPreview.exe.config maps both DLLs to it. */
void *GetDC(void *window) { (void)window; return (void *)1; }

int ReleaseDC(void *window, void *dc) { (void)window; (void)dc; return 1; }

int GetDeviceCaps(void *dc, int index) { (void)dc; (void)index; return 96; }

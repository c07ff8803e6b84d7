/* Stand-in for the parts of Windows' shell32.dll and user32.dll that ObbeVia.Anmeldung calls,
 * so the tool runs under Mono on Linux/X11 (loaded through the dllmap in App.config).
 * The whole X screen stands for the active window; global hotkeys are not available here. */
#include <stdint.h>

void *XOpenDisplay(const char *name);
int XDefaultScreen(void *display);
int XDisplayWidth(void *display, int screen);
int XDisplayHeight(void *display, int screen);
int XCloseDisplay(void *display);

typedef struct { int32_t left, top, right, bottom; } RECT;

int SetCurrentProcessExplicitAppUserModelID(const void *appId) { return 0; }
int SetForegroundWindow(void *hwnd) { return 1; }
int ShowWindow(void *hwnd, int cmd) { return 1; }
int IsIconic(void *hwnd) { return 0; }
int FlashWindow(void *hwnd, int invert) { return 0; }
int RegisterHotKey(void *hwnd, int id, unsigned mods, unsigned vk) { return 0; }
int UnregisterHotKey(void *hwnd, int id) { return 1; }
void *GetForegroundWindow(void) { return (void *)1; }

int GetWindowRect(void *hwnd, RECT *rect)
{
    void *display = XOpenDisplay(0);
    if (!display) return 0;
    int screen = XDefaultScreen(display);
    rect->left = 0;
    rect->top = 0;
    rect->right = XDisplayWidth(display, screen);
    rect->bottom = XDisplayHeight(display, screen);
    XCloseDisplay(display);
    return 1;
}

/*
 * Stand-in for the Windows API entry points the program P/Invokes from user32, kernel32 and gdi32,
 * for running under Mono on a system without Windows. App.config maps those DLL names here (dllmap,
 * os="!windows"). The performance counter and tick count tell real time from the monotonic clock;
 * the window, menu, placement, clipboard and metafile calls answer "nothing done" (FALSE / 0 / NULL).
 */
#include <stdint.h>
#include <stddef.h>
#include <time.h>

static int64_t monotonic_ns(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (int64_t)ts.tv_sec * 1000000000LL + ts.tv_nsec;
}

/* kernel32 */
int QueryPerformanceCounter(int64_t *count) { *count = monotonic_ns(); return 1; }
int QueryPerformanceFrequency(int64_t *frequency) { *frequency = 1000000000LL; return 1; }
uint32_t GetTickCount(void) { return (uint32_t)(monotonic_ns() / 1000000LL); }

/* user32: windows and menus */
intptr_t SendMessage(void *hWnd, int msg, int wParam, void *lParam) { return 0; }
int GetWindowPlacement(void *hWnd, void *placement) { return 0; }
int SetWindowPlacement(void *hWnd, void *placement) { return 0; }
int SetWindowText(void *hWnd, void *text) { return 0; }
int GetWindowText(void *hWnd, void *text, int maxCount) { return 0; }
int GetWindowTextLength(void *hWnd) { return 0; }
void *GetSystemMenu(void *hWnd, int revert) { return NULL; }
int EnableMenuItem(void *hMenu, int idItem, int enable) { return 0; }

/* user32: clipboard */
int OpenClipboard(void *hWndNewOwner) { return 0; }
int EmptyClipboard(void) { return 0; }
void *SetClipboardData(unsigned int format, void *hMem) { return NULL; }
int CloseClipboard(void) { return 0; }

/* gdi32: enhanced metafiles */
void *CopyEnhMetaFile(void *hemfSrc, void *fileName) { return NULL; }
int DeleteEnhMetaFile(void *hemf) { return 0; }

/*
 * Stand-in for the Windows user32.dll functions the program calls. There is no window system
 * here: the process has one top-level window (the player's screen), whose handle is 1, with a
 * title (printed when set), a placement, and a window procedure the program may put its own in
 * front of. The screen is 1920x1080 with a 40-pixel taskbar and 23-pixel captions. A message box
 * prints its caption and text to stdout and answers the button given by the environment variable
 * MINOLIX_MESSAGEBOX_ANSWER (a Win32 button id: 1 OK, 2 Cancel, 3 Abort, 4 Retry, 5 Ignore,
 * 6 Yes, 7 No); unset, it answers the box's first button. Text arrives as UTF-8 (the A functions)
 * or UTF-16 (the W functions).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>
#include <string.h>

typedef int (*WNDENUMPROC)(void *hwnd, uint32_t lParam);

#define MAIN_WINDOW ((void *)1)

/* Calls the callback for each top-level window (here only the main one) until it returns 0.
 * Returns 0 when the callback stopped it, nonzero when every window was visited. */
int EnumWindows(WNDENUMPROC proc, uint32_t lParam)
{
    if (proc == NULL)
        return 0;
    return proc(MAIN_WINDOW, lParam) ? 1 : 0;
}

/* Top-level windows have no parent. */
void *GetParent(void *hwnd)
{
    (void)hwnd;
    return NULL;
}

/* The main window belongs to this process and its first thread. */
uint32_t GetWindowThreadProcessId(void *hwnd, uint32_t *lpdwProcessId)
{
    if (hwnd != MAIN_WINDOW)
        return 0;
    if (lpdwProcessId != NULL)
        *lpdwProcessId = (uint32_t)getpid();
    return (uint32_t)getpid();
}

/* The first button of each MB_ type: OK, OKCANCEL, ABORTRETRYIGNORE, YESNOCANCEL, YESNO,
 * RETRYCANCEL, CANCELTRYCONTINUE. */
static int first_button(uint32_t type)
{
    static const int first[] = { 1, 1, 3, 6, 6, 4, 2 };
    uint32_t buttons = type & 0xF;
    return buttons < sizeof(first) / sizeof(first[0]) ? first[buttons] : 1;
}

/* Prints the box and answers the configured button (or the first one). */
int MessageBoxA(void *hwnd, const char *text, const char *caption, uint32_t type)
{
    const char *answer = getenv("MINOLIX_MESSAGEBOX_ANSWER");
    int result = (answer != NULL && *answer != '\0') ? atoi(answer) : first_button(type);
    (void)hwnd;
    printf("[MessageBox] %s: %s -> %d\n", caption ? caption : "", text ? text : "", result);
    fflush(stdout);
    return result;
}

int MessageBox(void *hwnd, const char *text, const char *caption, uint32_t type)
{
    return MessageBoxA(hwnd, text, caption, type);
}

/* UTF-16 (as Mono marshals CharSet.Unicode) to UTF-8, truncated to fit out. */
static void utf16_to_utf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    while (in != NULL && *in != 0 && n + 4 < size)
    {
        uint32_t c = *in++;
        if (c >= 0xD800 && c < 0xDC00 && *in >= 0xDC00 && *in < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*in++ - 0xDC00);
        if (c < 0x80)
            out[n++] = (char)c;
        else if (c < 0x800)
        {
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            out[n++] = (char)(0xF0 | (c >> 18));
            out[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = '\0';
}

int MessageBoxW(void *hwnd, const uint16_t *text, const uint16_t *caption, uint32_t type)
{
    char utf8Text[4096], utf8Caption[512];
    utf16_to_utf8(text, utf8Text, sizeof(utf8Text));
    utf16_to_utf8(caption, utf8Caption, sizeof(utf8Caption));
    return MessageBoxA(hwnd, utf8Text, utf8Caption, type);
}

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef intptr_t (*WNDPROC)(void *hwnd, uint32_t msg, intptr_t wParam, intptr_t lParam);

enum { SCREEN_WIDTH = 1920, SCREEN_HEIGHT = 1080, CAPTION = 23, TASKBAR = 40 };
static RECT s_windowRect = { 0, 0, 1280, 720 };
static char s_title[512];

/* The window's own procedure: every message is handled and answered with 0. */
static intptr_t default_window_proc(void *hwnd, uint32_t msg, intptr_t wParam, intptr_t lParam)
{
    (void)hwnd; (void)msg; (void)wParam; (void)lParam;
    return 0;
}
static WNDPROC s_windowProc = default_window_proc;

void *GetActiveWindow(void)
{
    return MAIN_WINDOW;
}

int SetWindowTextW(void *hwnd, const uint16_t *text)
{
    if (hwnd != MAIN_WINDOW)
        return 0;
    utf16_to_utf8(text, s_title, sizeof(s_title));
    printf("[Window] title: %s\n", s_title);
    fflush(stdout);
    return 1;
}

/* SM_CXSCREEN 0, SM_CYSCREEN 1, SM_CYCAPTION 4, SM_CYFULLSCREEN 17; others 0. */
int GetSystemMetrics(int index)
{
    switch (index)
    {
    case 0: return SCREEN_WIDTH;
    case 1: return SCREEN_HEIGHT;
    case 4: return CAPTION;
    case 17: return SCREEN_HEIGHT - TASKBAR - CAPTION;
    default: return 0;
    }
}

int GetWindowRect(void *hwnd, RECT *rect)
{
    if (hwnd != MAIN_WINDOW || rect == NULL)
        return 0;
    *rect = s_windowRect;
    return 1;
}

/* Moves and/or sizes the main window; SWP_NOSIZE 1 and SWP_NOMOVE 2 keep that part. */
int SetWindowPos(void *hwnd, void *after, int x, int y, int cx, int cy, uint32_t flags)
{
    int width = s_windowRect.right - s_windowRect.left, height = s_windowRect.bottom - s_windowRect.top;
    (void)after;
    if (hwnd != MAIN_WINDOW)
        return 0;
    if (!(flags & 2))
    {
        s_windowRect.left = x;
        s_windowRect.top = y;
    }
    if (!(flags & 1))
    {
        width = cx;
        height = cy;
    }
    s_windowRect.right = s_windowRect.left + width;
    s_windowRect.bottom = s_windowRect.top + height;
    return 1;
}

/* Only GWLP_WNDPROC (-4) is kept: replaces the window procedure and returns the previous one. */
intptr_t SetWindowLongPtrW(void *hwnd, int index, intptr_t value)
{
    WNDPROC previous = s_windowProc;
    if (hwnd != MAIN_WINDOW || index != -4 || value == 0)
        return 0;
    s_windowProc = (WNDPROC)value;
    return (intptr_t)previous;
}

intptr_t CallWindowProcW(WNDPROC proc, void *hwnd, uint32_t msg, intptr_t wParam, intptr_t lParam)
{
    return proc != NULL ? proc(hwnd, msg, wParam, lParam) : 0;
}

/* shell32's ShellExecuteW, served here too (App.config maps shell32.dll to this library): there is
 * no desktop shell to hand the file to, so the request is printed and reported as done. Returns
 * 33 (above 32 is success), or 2 (file not found) for an empty file name. */
intptr_t ShellExecuteW(void *hwnd, const uint16_t *operation, const uint16_t *file,
                       const uint16_t *parameters, const uint16_t *directory, int showCmd)
{
    char utf8Operation[64], utf8File[2048];
    (void)hwnd; (void)parameters; (void)directory; (void)showCmd;
    if (file == NULL || *file == 0)
        return 2;
    utf16_to_utf8(operation, utf8Operation, sizeof(utf8Operation));
    utf16_to_utf8(file, utf8File, sizeof(utf8File));
    printf("[shell32] %s %s\n", operation != NULL ? utf8Operation : "open", utf8File);
    fflush(stdout);
    return 33;
}

/*
 * Stand-in for the Windows user32.dll functions the program calls. There is no window system
 * here: the process has one top-level window (the player's screen), whose handle is 1. A message
 * box prints its caption and text to stdout and answers the button given by the environment
 * variable MINOLIX_MESSAGEBOX_ANSWER (a Win32 button id: 1 OK, 2 Cancel, 3 Abort, 4 Retry,
 * 5 Ignore, 6 Yes, 7 No); unset, it answers the box's first button.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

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

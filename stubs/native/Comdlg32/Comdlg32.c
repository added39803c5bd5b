/*
 * Stand-in for the Windows common file dialogs (comdlg32.dll GetOpenFileName/GetSaveFileName).
 * No dialog is shown: the open dialog answers the path in the environment variable
 * MINOLIX_OPEN_FILE, the save dialog the one in MINOLIX_SAVE_FILE. Unset or empty means the user
 * cancelled. Strings are UTF-8 (Mono marshals CharSet.Auto as UTF-8 here). The colour dialog
 * (ChooseColorW) answers the colour in MINOLIX_COLOR as RRGGBB hex; unset or empty means cancel.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* OPENFILENAME as the caller lays it out (natural alignment, DWORD = 32 bits). */
typedef struct
{
    uint32_t lStructSize;
    void *hwndOwner;
    void *hInstance;
    const char *lpstrFilter;
    char *lpstrCustomFilter;
    uint32_t nMaxCustFilter;
    uint32_t nFilterIndex;
    char *lpstrFile;
    uint32_t nMaxFile;
    char *lpstrFileTitle;
    uint32_t nMaxFileTitle;
    const char *lpstrInitialDir;
    const char *lpstrTitle;
    uint32_t Flags;
    uint16_t nFileOffset;
    uint16_t nFileExtension;
    const char *lpstrDefExt;
    intptr_t lCustData;
    void *lpfnHook;
    const char *lpTemplateName;
    void *pvReserved;
    uint32_t dwReserved;
    uint32_t FlagsEx;
} OPENFILENAME;

/* Writes the configured path into the caller's buffers. Returns 0 (cancel) when no path is set
 * or it does not fit in nMaxFile characters with its terminator. */
static int answer(OPENFILENAME *ofn, const char *setting)
{
    const char *path = getenv(setting);
    size_t len;
    const char *name;
    const char *dot;

    if (ofn == NULL || ofn->lpstrFile == NULL || path == NULL || *path == '\0')
        return 0;
    len = strlen(path);
    if (len + 1 > ofn->nMaxFile)
        return 0;
    memcpy(ofn->lpstrFile, path, len + 1);

    name = strrchr(path, '/');
    name = name ? name + 1 : path;
    dot = strrchr(name, '.');
    ofn->nFileOffset = (uint16_t)(name - path);
    ofn->nFileExtension = (uint16_t)(dot ? dot + 1 - path : len);
    if (ofn->lpstrFileTitle != NULL && ofn->nMaxFileTitle > 0)
    {
        strncpy(ofn->lpstrFileTitle, name, ofn->nMaxFileTitle - 1);
        ofn->lpstrFileTitle[ofn->nMaxFileTitle - 1] = '\0';
    }
    printf("[FileDialog] %s -> %s\n", ofn->lpstrTitle ? ofn->lpstrTitle : "", path);
    fflush(stdout);
    return 1;
}

int GetOpenFileName(OPENFILENAME *ofn)
{
    return answer(ofn, "MINOLIX_OPEN_FILE");
}

int GetSaveFileName(OPENFILENAME *ofn)
{
    return answer(ofn, "MINOLIX_SAVE_FILE");
}

/* CHOOSECOLOR as the caller lays it out. */
typedef struct
{
    uint32_t lStructSize;
    void *hwndOwner;
    void *hInstance;
    uint32_t rgbResult; /* COLORREF: 0x00BBGGRR */
    uint32_t *lpCustColors;
    uint32_t Flags;
    intptr_t lCustData;
    void *lpfnHook;
    const void *lpTemplateName;
} CHOOSECOLOR;

int ChooseColorW(CHOOSECOLOR *cc)
{
    const char *setting = getenv("MINOLIX_COLOR");
    char *end;
    unsigned long rgb;

    if (cc == NULL || setting == NULL || *setting == '\0')
        return 0;
    rgb = strtoul(setting[0] == '#' ? setting + 1 : setting, &end, 16);
    if (*end != '\0' || rgb > 0xFFFFFF)
        return 0;
    cc->rgbResult = (uint32_t)(((rgb >> 16) & 0xFF) | (rgb & 0xFF00) | ((rgb & 0xFF) << 16));
    printf("[ColorDialog] -> %06lX\n", rgb);
    fflush(stdout);
    return 1;
}

/* Stand-in for the Windows open-file dialog "Comdlg32.dll" GetOpenFileName (native stand-ins, see README). */
/*
 * No window: the user's choice comes from the environment variable OPEN_FILE_DIALOG_ANSWER,
 * one path per line. Unset or empty = the user cancels (returns 0). A relative path is taken
 * from the dialog's initial folder (lpstrInitialDir, else the working directory); each path is
 * returned full and normalised (realpath).
 * - Without OFN_ALLOWMULTISELECT only the first path is chosen.
 * - With OFN_ALLOWMULTISELECT and several paths (all in one folder, as a dialog picks them), the
 *   answer is the folder followed by the file names, as the Explorer-style dialog gives it.
 * - With OFN_FILEMUSTEXIST a path that does not exist cannot be chosen: the dialog is cancelled.
 *
 * The callers declare the call CharSet.Auto, which on Mono/Linux is UTF-8 (checked: the
 * strings arrive as UTF-8 and Marshal.PtrToStringAuto reads UTF-8). They read the answer with
 * PtrToStringAuto and step to the next string by Length * 2 + 2 bytes, as over UTF-16. So each
 * string is written as UTF-8 at the offset where the callers look for it, and the list ends with
 * an empty string there. nMaxFile is the buffer's size in bytes; an answer that does not fit
 * fails the call (returns 0), as the dialog does with FNERR_BUFFERTOOSMALL.
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define OFN_ALLOWMULTISELECT 0x00000200
#define OFN_FILEMUSTEXIST 0x00001000

/* OPENFILENAME as the project's OpenFileName class lays it out (Sequential, natural alignment). */
typedef struct
{
    int lStructSize;
    void *hwndOwner;
    void *hInstance;
    const char *lpstrFilter;
    char *lpstrCustomFilter;
    int nMaxCustFilter;
    int nFilterIndex;
    char *lpstrFile;
    int nMaxFile;
    char *lpstrFileTitle;
    int nMaxFileTitle;
    const char *lpstrInitialDir;
    const char *lpstrTitle;
    int Flags;
    unsigned short nFileOffset;
    unsigned short nFileExtension;
    const char *lpstrDefExt;
    void *lCustData;
    void *lpfnHook;
    const char *lpTemplateName;
    void *pvReserved;
    int dwReserved;
    int FlagsEx;
} OPENFILENAME;

/* Length of a UTF-8 string in UTF-16 units, as the callers' string.Length counts it. */
static size_t Utf16Length(const char *s)
{
    size_t n = 0;
    for (const unsigned char *p = (const unsigned char *)s; *p != '\0'; p++)
    {
        if ((*p & 0xC0) != 0x80)
            n += (*p >= 0xF0) ? 2 : 1;
    }
    return n;
}

int GetOpenFileName(OPENFILENAME *ofn)
{
    const char *answer = getenv("OPEN_FILE_DIALOG_ANSWER");
    if (answer == NULL || answer[0] == '\0')
        return 0;

    char base[4096];
    if (ofn->lpstrInitialDir != NULL && ofn->lpstrInitialDir[0] != '\0')
        snprintf(base, sizeof base, "%s", ofn->lpstrInitialDir);
    else if (getcwd(base, sizeof base) == NULL)
        base[0] = '\0';

    /* The chosen paths, made absolute. */
    char *copy = strdup(answer);
    char **paths = calloc(strlen(answer) + 1, sizeof(char *));
    int count = 0;
    for (char *line = strtok(copy, "\n"); line != NULL; line = strtok(NULL, "\n"))
    {
        line[strcspn(line, "\r")] = '\0';
        if (line[0] == '\0')
            continue;
        char *joined = NULL;
        if (line[0] == '/')
            joined = strdup(line);
        else if (asprintf(&joined, "%s/%s", base, line) < 0)
            joined = NULL;
        paths[count] = joined != NULL ? realpath(joined, NULL) : NULL;
        if (paths[count] == NULL)
            paths[count] = joined;
        else
            free(joined);
        if (paths[count] != NULL)
            count++;
        if (!(ofn->Flags & OFN_ALLOWMULTISELECT))
            break;
    }

    /* The strings to hand back: one full path, or the folder and the file names. */
    const char **parts = calloc(count + 1, sizeof(char *));
    int partCount = 0;
    int ok = count > 0;
    size_t dirLen = 0;
    if (count > 1)
    {
        dirLen = strrchr(paths[0], '/') - paths[0];
        paths[0][dirLen] = '\0';
        parts[partCount++] = dirLen > 0 ? paths[0] : "/";
        parts[partCount++] = paths[0] + dirLen + 1;
        for (int i = 1; i < count && ok; i++)
        {
            char *slash = strrchr(paths[i], '/');
            if ((size_t)(slash - paths[i]) != dirLen || strncmp(paths[i], paths[0], dirLen) != 0)
            {
                fprintf(stderr, "Comdlg32: %s is not in %s; a dialog picks files of one folder\n", paths[i], paths[0]);
                ok = 0;
            }
            parts[partCount++] = slash + 1;
        }
    }
    else if (count == 1)
    {
        parts[partCount++] = paths[0];
    }

    for (int i = 0; i < count && ok && (ofn->Flags & OFN_FILEMUSTEXIST); i++)
    {
        char full[8192];
        if (count > 1)
            snprintf(full, sizeof full, "%s/%s", parts[0], parts[i + 1]);
        else
            snprintf(full, sizeof full, "%s", paths[0]);
        if (access(full, F_OK) != 0)
        {
            fprintf(stderr, "Comdlg32: %s does not exist (OFN_FILEMUSTEXIST), dialog cancelled\n", full);
            ok = 0;
        }
    }

    /* Each string at the offset the callers step to, ended by an empty string. */
    size_t end = 0;
    for (int i = 0; i < partCount && ok; i++)
    {
        size_t slot = Utf16Length(parts[i]) * 2 + 2;
        if (strlen(parts[i]) + 1 > slot)
        {
            fprintf(stderr, "Comdlg32: %s does not fit the callers' layout, dialog cancelled\n", parts[i]);
            ok = 0;
        }
        end += slot;
    }
    if (ok && (ofn->lpstrFile == NULL || end + 1 > (size_t)ofn->nMaxFile))
    {
        fprintf(stderr, "Comdlg32: the answer does not fit the file buffer (%d)\n", ofn->nMaxFile);
        ok = 0;
    }
    if (ok)
    {
        memset(ofn->lpstrFile, 0, end + 1);
        size_t at = 0;
        for (int i = 0; i < partCount; i++)
        {
            memcpy(ofn->lpstrFile + at, parts[i], strlen(parts[i]));
            at += Utf16Length(parts[i]) * 2 + 2;
        }
    }

    for (int i = 0; i < count; i++)
        free(paths[i]);
    free(paths);
    free(parts);
    free(copy);
    return ok;
}

/* Stand-in for the table's detection SDK "PQDetectionSDKTool" (native stand-ins, see README). */
/*
 * There is no camera: the table's state is a plain text file that a person edits to place and
 * lift objects. It is re-read on every ProcessDetectedData and GetPlatFormInfo call.
 *
 * File: $PQ_DETECTION_FILE, default "detection.txt" in the working directory. A missing file is
 * an empty table (no tags, no objects, no serial number).
 *
 *   # comment: '#' starts a comment to the end of the line; blank lines are ignored
 *   sn <serial>          table serial number (at most 13 characters are kept)
 *   tag <id> <type> <status> <cx> <cy> <w> <h>
 *   object <id> <type> <status> <cx> <cy> <w> <h> [description]
 *
 *   id       tracking id (int)
 *   type     tag: DeskTagMgr.TagType (0 OceanTag, 1 BookTag, 2 TimelineTag);
 *            object: ObjectType (0 SHOE_0 .. 10 SMARTPHONE, 32 UNKNOWN; NHUA_CAR_TYPE2 is 4
 *            and SHOE_IXROVEL 0; -1 undefined is read as UNKNOWN by the project)
 *   status   as the SDK reports it; 2 = leaving (the project drops the entry and removes its effect)
 *   cx cy    centre as fractions of the table surface, 0..1, origin top left (y down)
 *   w h      size as fractions of the table surface
 *   description  rest of the line, object lines only (type_description, at most 255 bytes)
 *
 * Example:
 *   sn AB55123
 *   tag 1 0 0 0.5 0.5 0.05 0.05
 *   object 7 10 0 0.25 0.4 0.08 0.15 phone
 *
 * Lines that do not parse are skipped (reported on stderr once per change of the file).
 * Lifting an object is deleting its line (or setting its status to 2 for one frame).
 */
#define _GNU_SOURCE
#include <errno.h>
#include <locale.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

/* Layouts as the project declares them (PqDetectionSDKTool.cs, DeviceMgr_IKey_Interface.cs). */
typedef struct
{
    int id;
    int type;
    int status;
    unsigned char type_description[256];
    float cx, cy, w, h;
} ObjectDetail;

typedef struct
{
    int id;
    int status;
    int type;
    float cx, cy, w, h;
} TagDetail;

typedef struct
{
    int objectsCount;
    int tagsCount;
    ObjectDetail *objects;
    TagDetail *tags;
} DetectionData;

typedef struct
{
    char SN[14];
    int w;
    int h;
} DEVICE_PLATFORM_INFO;

typedef void (*PFOnDetected)(DetectionData detectionData);

/* Handed to the caller; valid until the next ProcessDetectedData call. The wrapper's
   InitDetectionData clears 16 objects and 4 tags, so the buffers never hold fewer. */
static ObjectDetail *s_objects;
static int s_objectsCap;
static TagDetail *s_tags;
static int s_tagsCap;

/* Modification time of the file whose bad lines were last reported. */
static struct timespec s_reported;

static const char *DetectionFile(void)
{
    const char *path = getenv("PQ_DETECTION_FILE");
    return (path != NULL && path[0] != '\0') ? path : "detection.txt";
}

static int Grow(void **buf, int *cap, int need, int min, size_t size)
{
    if (need <= *cap)
        return 1;
    int cap2 = *cap > 0 ? *cap * 2 : min;
    while (cap2 < need)
        cap2 *= 2;
    void *p = realloc(*buf, cap2 * size);
    if (p == NULL)
        return 0;
    *buf = p;
    *cap = cap2;
    return 1;
}

/* Reads the file. Fills the serial (empty when none) and, when data is given, the tags and
   objects. Returns 0, or -1 when the file exists but cannot be read. */
static int ReadTable(DetectionData *data, char *sn, size_t snSize)
{
    sn[0] = '\0';
    if (data != NULL)
    {
        data->objectsCount = 0;
        data->tagsCount = 0;
    }
    const char *path = DetectionFile();
    FILE *f = fopen(path, "r");
    if (f == NULL)
    {
        if (errno == ENOENT)
            return 0;
        fprintf(stderr, "PQDetectionSDKTool: cannot read %s: %s\n", path, strerror(errno));
        return -1;
    }

    struct stat st;
    int report = fstat(fileno(f), &st) == 0
        && (st.st_mtim.tv_sec != s_reported.tv_sec || st.st_mtim.tv_nsec != s_reported.tv_nsec);
    if (report)
        s_reported = st.st_mtim;

    /* The numbers in the file use '.', whatever locale the host process set. */
    locale_t cLocale = newlocale(LC_NUMERIC_MASK, "C", (locale_t)0);
    locale_t oldLocale = uselocale(cLocale);

    char line[1024];
    int lineNo = 0;
    while (fgets(line, sizeof line, f) != NULL)
    {
        lineNo++;
        char *hash = strchr(line, '#');
        if (hash != NULL)
            *hash = '\0';
        char word[16];
        int n = 0;
        if (sscanf(line, " %15s%n", word, &n) != 1)
            continue;
        char *rest = line + n;
        int ok = 0;
        if (strcmp(word, "sn") == 0)
        {
            char value[64];
            if (sscanf(rest, " %63s", value) == 1)
            {
                snprintf(sn, snSize, "%s", value);
                ok = 1;
            }
        }
        else if (strcmp(word, "tag") == 0)
        {
            TagDetail t;
            if (sscanf(rest, "%d %d %d %f %f %f %f", &t.id, &t.type, &t.status, &t.cx, &t.cy, &t.w, &t.h) == 7)
            {
                ok = 1;
                if (data != NULL)
                {
                    if (!Grow((void **)&s_tags, &s_tagsCap, data->tagsCount + 1, 4, sizeof(TagDetail)))
                        break;
                    s_tags[data->tagsCount++] = t;
                }
            }
        }
        else if (strcmp(word, "object") == 0)
        {
            ObjectDetail o;
            int end = 0;
            memset(&o, 0, sizeof o);
            if (sscanf(rest, "%d %d %d %f %f %f %f%n", &o.id, &o.type, &o.status, &o.cx, &o.cy, &o.w, &o.h, &end) == 7)
            {
                ok = 1;
                char *desc = rest + end;
                desc += strspn(desc, " \t");
                size_t len = strcspn(desc, "\r\n");
                while (len > 0 && (desc[len - 1] == ' ' || desc[len - 1] == '\t'))
                    len--;
                if (len > sizeof o.type_description - 1)
                    len = sizeof o.type_description - 1;
                memcpy(o.type_description, desc, len);
                if (data != NULL)
                {
                    if (!Grow((void **)&s_objects, &s_objectsCap, data->objectsCount + 1, 16, sizeof(ObjectDetail)))
                        break;
                    s_objects[data->objectsCount++] = o;
                }
            }
        }
        if (!ok && report)
            fprintf(stderr, "PQDetectionSDKTool: %s:%d: line not understood, skipped\n", path, lineNo);
    }

    uselocale(oldLocale);
    freelocale(cLocale);
    fclose(f);
    return 0;
}

/* Nothing to connect to: the file is the device. */
int InitAndRun(const char *hostIP, unsigned short port, int callbackMode, PFOnDetected onDetected)
{
    (void)hostIP;
    (void)port;
    (void)callbackMode;
    (void)onDetected;
    return 0;
}

void ShutdownAndRelease(void)
{
}

void ChangeRequest(int openBigPointFilter)
{
    (void)openBigPointFilter;
}

int ProcessDetectedData(DetectionData *detectionData)
{
    char sn[64];
    if (!Grow((void **)&s_objects, &s_objectsCap, 16, 16, sizeof(ObjectDetail))
        || !Grow((void **)&s_tags, &s_tagsCap, 4, 4, sizeof(TagDetail)))
        return -1;
    int ret = ReadTable(detectionData, sn, sizeof sn);
    detectionData->objects = s_objects;
    detectionData->tags = s_tags;
    return ret;
}

/* 1 with the serial number when the file holds one, else 0. The device reports no size here. */
int GetPlatFormInfo(DEVICE_PLATFORM_INFO *deviceInfo)
{
    char sn[64];
    if (ReadTable(NULL, sn, sizeof sn) != 0 || sn[0] == '\0')
        return 0;
    size_t len = strlen(sn);
    if (len > sizeof deviceInfo->SN - 1)
        len = sizeof deviceInfo->SN - 1;
    memset(deviceInfo, 0, sizeof *deviceInfo);
    memcpy(deviceInfo->SN, sn, len);
    return 1;
}

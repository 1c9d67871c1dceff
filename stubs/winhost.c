/*
 * Stand-in for the Windows host's shell32.dll (SHGetSpecialFolderPath) and winspool.drv
 * (EnumPrinters, OpenPrinter, GetPrinter, ClosePrinter), loaded by Mono through the <dllmap>
 * lines of DLPSTM.exe.config. The printers are the queues of the CUPS scheduler (libcups, which
 * honours CUPS_SERVER): printer name = queue name, driver = make-and-model, port = device URI.
 */
#include <cups/cups.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define CSIDL_APPDATA 26
#define NPTR 13 /* pointer fields of PRINTER_INFO_2 */
#define NNUM 8  /* number fields after them */

/* The folder that Mono uses for Environment.SpecialFolder.ApplicationData. */
int SHGetSpecialFolderPath(void *hwnd, char *path, int folder, int create)
{
    const char *xdg = getenv("XDG_CONFIG_HOME"), *home = getenv("HOME");
    (void)hwnd; (void)create;
    if (folder != CSIDL_APPDATA)
        return 0;
    if (xdg && xdg[0])
        snprintf(path, 255, "%s", xdg);
    else
        snprintf(path, 255, "%s/.config", home ? home : "");
    return 1;
}

typedef struct { const char *name, *driver, *port, *comment, *location; } queue_t;

/* The CUPS queues; the strings point into *resp, which the caller frees with ippDelete. */
static int get_queues(queue_t **out, ipp_t **resp)
{
    static const char *const want[] = { "printer-name", "printer-make-and-model", "device-uri",
                                        "printer-info", "printer-location" };
    ipp_t *req = ippNewRequest(IPP_OP_CUPS_GET_PRINTERS);
    ipp_attribute_t *a;
    int n = 0;
    queue_t *q = NULL, cur = { 0 };

    ippAddStrings(req, IPP_TAG_OPERATION, IPP_TAG_KEYWORD, "requested-attributes", 5, NULL, want);
    cupsSetServer(NULL); /* CUPS_SERVER as it is now, not as this thread first saw it */
    *resp = cupsDoRequest(CUPS_HTTP_DEFAULT, req, "/");
    *out = NULL;
    if (!*resp)
        return 0;
    for (a = ippFirstAttribute(*resp);; a = ippNextAttribute(*resp)) {
        const char *name = a ? ippGetName(a) : NULL;
        if (!a || !name) { /* end of one printer's group */
            if (cur.name) {
                q = realloc(q, (n + 1) * sizeof *q);
                q[n++] = cur;
            }
            memset(&cur, 0, sizeof cur);
            if (!a)
                break;
            continue;
        }
        if (ippGetGroupTag(a) != IPP_TAG_PRINTER)
            continue;
        if (!strcmp(name, "printer-name")) cur.name = ippGetString(a, 0, NULL);
        else if (!strcmp(name, "printer-make-and-model")) cur.driver = ippGetString(a, 0, NULL);
        else if (!strcmp(name, "device-uri")) cur.port = ippGetString(a, 0, NULL);
        else if (!strcmp(name, "printer-info")) cur.comment = ippGetString(a, 0, NULL);
        else if (!strcmp(name, "printer-location")) cur.location = ippGetString(a, 0, NULL);
    }
    *out = q;
    return n;
}

static size_t strings_size(const queue_t *q)
{
    const char *s[] = { q->name, q->name, q->port, q->driver, q->comment, q->location };
    size_t i, size = 0;
    for (i = 0; i < sizeof s / sizeof *s; i++)
        size += s[i] ? strlen(s[i]) + 1 : 0;
    return size;
}

static char *put_string(char **heap, const char *s)
{
    char *at = *heap;
    if (!s)
        return NULL;
    strcpy(at, s);
    *heap += strlen(s) + 1;
    return at;
}

/* Writes one PRINTER_INFO_2 record at rec, its strings at *heap; numwidth is 4 (DWORD) or 8. */
static void put_record(unsigned char *rec, char **heap, const queue_t *q, int numwidth)
{
    char *p[NPTR] = { 0 };
    p[1] = put_string(heap, q->name);     /* pPrinterName */
    p[2] = put_string(heap, q->name);     /* pShareName */
    p[3] = put_string(heap, q->port);     /* pPortName */
    p[4] = put_string(heap, q->driver);   /* pDriverName */
    p[5] = put_string(heap, q->comment);  /* pComment */
    p[6] = put_string(heap, q->location); /* pLocation */
    memcpy(rec, p, sizeof p);
    memset(rec + sizeof p, 0, NNUM * numwidth);
}

/* Level 2 only: PRINTER_INFO_2 records with DWORD numbers, as the pointer walk reads them. */
int EnumPrinters(unsigned flags, const char *name, unsigned level, unsigned char *buf, unsigned cb,
                 unsigned *needed, unsigned *returned)
{
    const size_t recsize = NPTR * sizeof(void *) + NNUM * 4;
    queue_t *q;
    ipp_t *resp;
    int i, n = get_queues(&q, &resp);
    size_t size = n * recsize;
    char *heap;
    (void)flags; (void)name;

    for (i = 0; i < n; i++)
        size += strings_size(&q[i]);
    *needed = (unsigned)size;
    *returned = 0;
    if (level != 2 || !buf || cb < size) {
        free(q);
        ippDelete(resp);
        return level == 2 && size == 0;
    }
    heap = (char *)buf + n * recsize;
    for (i = 0; i < n; i++)
        put_record(buf + i * recsize, &heap, &q[i], 4);
    *returned = n;
    free(q);
    ippDelete(resp);
    return 1;
}

/* The handle is the queue's name. */
int OpenPrinter(const char *name, void **handle, void *defaults)
{
    queue_t *q;
    ipp_t *resp;
    int i, n = get_queues(&q, &resp), found = 0;
    (void)defaults;
    for (i = 0; i < n && !found; i++)
        found = name && !strcmp(q[i].name, name);
    free(q);
    ippDelete(resp);
    *handle = found ? strdup(name) : NULL;
    return found;
}

/* Level 2 only: one PRINTER_INFO_2 record with 64-bit numbers, as the structure read takes it. */
int GetPrinter(void *handle, int level, unsigned char *buf, int cb, int *needed)
{
    const size_t recsize = NPTR * sizeof(void *) + NNUM * 8;
    queue_t *q;
    ipp_t *resp;
    int i, n = get_queues(&q, &resp), ok = 0;
    char *heap;

    *needed = 0;
    for (i = 0; i < n && handle; i++) {
        if (strcmp(q[i].name, (const char *)handle))
            continue;
        *needed = (int)(recsize + strings_size(&q[i]));
        if (level == 2 && buf && cb >= *needed) {
            heap = (char *)buf + recsize;
            put_record(buf, &heap, &q[i], 8);
            ok = 1;
        }
        break;
    }
    free(q);
    ippDelete(resp);
    return ok;
}

int ClosePrinter(void *handle)
{
    free(handle);
    return 1;
}

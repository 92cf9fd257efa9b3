/*
 * Test stand-in for the native engine rmsdk_wrapper.dll, which is not available. It implements
 * only the entry points that the tested paths of the app call (declarations: src/Model/Utils/
 * RMSDK_API.cs), worked out from those callers. All state is kept in memory for the process:
 * one library (partition 0) with its records, tags and private data, the computer's activation
 * record, rights read from the book file, and readers over a book's text.
 *
 * Books are plain text files of "key: value" lines, read when a record is added (licence) and
 * when its metadata is set:
 *   DC.title / DC.creator / DC.publisher: metadata      text: one page of the book's text
 *   fulfillment: purchased | borrowed                   loan: ID   user: ID   returnable: true
 *   right: display|excerpt|print|play [count=N] [resolution=DPI] [expires=UTC ms]
 * Strings cross as UTF-8; getters use the size protocol of ModelUtils.GetMutableString (capacity
 * in, needed length with terminator out, copied only when it fits). Messages go to the callback
 * set by rmsdk_setCallBack with MSG_TYPE codes, results are RET_CODE values.
 */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/time.h>
#include <unistd.h>

enum { SUCCESS, FAILED, RECORD_EXISTS };
enum { LIBRARY_LOADED, LIBRARY_RECORD_ADDED, LIBRARY_RECORD_REMOVED, LIBRARY_TAG_ADDED = 14,
       LIBRARY_TAG_REMOVED, LIBRARY_TAG_CHANGED };
enum { FT_NONE, FT_PURCHASED, FT_BORROWED };
enum { B_FALSE, B_TRUE };
enum { AS_USER_PASSWORD = 3, AS_SHOW_SUCCESS = 6, AS_DONE, AS_FAILED };
enum { AUA_NEXT, AUA_CANCEL };
enum { RIS_DONE, RIS_FAILED };
enum { SF_MATCH_CASE = 1, SF_BACK = 2, SF_WRAP = 8 };
#define PERMISSION_TYPES 4
#define MAX_ITEMS 256

static const char *DE_NS = "http://ns.adobe.com/digitaleditions";
static const char *ADEPT_NS = "http://ns.adobe.com/adept";
static const char *RIGHT_NAMES[PERMISSION_TYPES] = { "display", "excerpt", "print", "play" };

typedef void (*message_cb)(int msg, void *param1, void *param2);
typedef void (*state_cb)(int state, void *handle, void *param1, void *param2);

typedef struct kv { char *ns, *name, *value; struct kv *next; } kv;
typedef struct { char *id; kv *meta; } tag;
typedef struct { int present, count; double resolution; long long expires; } right;
typedef struct {
    char *url, *bookmark, *fulfillmentID, *userID;
    int type, fulfillment, hasRights, annotationChanges, ntags;
    long long created, lastRead;
    kv *meta, *priv;
    tag *tags[MAX_ITEMS];
    right rights[PERMISSION_TYPES];
} record;
typedef struct { record *rec; } rights_handle;
typedef struct { int placeholder; } library;

/* Layouts of the app's RawPermission and UserAuth structs. */
typedef struct {
    int isValid, isConsumable, type, deviceType;
    double incrementInterval, maxResolution;
    int initialCount, maxCount;
    long long expiration;
    unsigned deviceIDLength, loanIDLength;
    char *deviceID, *loanID;
} raw_permission;
typedef struct { const char *username, *password, *authprovider; } user_auth;

typedef struct { char *text; long length, pageStart[MAX_ITEMS + 1]; int pages; } reader;
typedef struct { reader *doc; long offset; int refs; } location;
typedef struct { state_cb cb; int succeeded; } workflow;

static message_cb callback;
static library lib;
static record *records[MAX_ITEMS];
static int nrecords;
static tag *tags[MAX_ITEMS];
static int ntags;
static tag *purchasedTag, *borrowedTag;
static char *activationRecord;
static int activations;

static long long now_ms(void)
{
    struct timeval tv;
    gettimeofday(&tv, NULL);
    return (long long)tv.tv_sec * 1000 + tv.tv_usec / 1000;
}

static void notify(int msg, void *p1, void *p2)
{
    if (callback) callback(msg, p1, p2);
}

/* Copies s (NULL reads as "") into buf when it fits; size gets the length with terminator. */
static void put(const char *s, char *buf, unsigned *size)
{
    unsigned n = (unsigned)strlen(s ? s : "") + 1;
    if (buf && *size >= n) memcpy(buf, s ? s : "", n);
    *size = n;
}

static const char *kv_get(kv *list, const char *ns, const char *name)
{
    for (; list; list = list->next)
        if (strcmp(list->ns, ns ? ns : "") == 0 && strcmp(list->name, name) == 0) return list->value;
    return NULL;
}

static void kv_set(kv **list, const char *ns, const char *name, const char *value)
{
    kv *e;
    for (e = *list; e; e = e->next)
        if (strcmp(e->ns, ns ? ns : "") == 0 && strcmp(e->name, name) == 0) break;
    if (!e) {
        e = calloc(1, sizeof *e);
        e->ns = strdup(ns ? ns : "");
        e->name = strdup(name);
        e->next = *list;
        *list = e;
    } else {
        free(e->value);
    }
    e->value = strdup(value ? value : "");
}

static const char *url_path(const char *url)
{
    return strncmp(url, "file://", 7) == 0 ? url + 7 : url;
}

/* Calls line(key, value, ctx) for each "key: value" line of the book file; 0 if unreadable. */
static int read_book(const char *url, void (*line)(char *, char *, void *), void *ctx)
{
    char buf[4096];
    FILE *f = fopen(url_path(url), "r");
    if (!f) return 0;
    while (fgets(buf, sizeof buf, f)) {
        char *sep = strstr(buf, ": ");
        if (!sep) continue;
        *sep = 0;
        buf[strcspn(buf, "\r\n")] = 0;
        sep[2 + strcspn(sep + 2, "\r\n")] = 0;
        line(buf, sep + 2, ctx);
    }
    fclose(f);
    return 1;
}

static void license_line(char *key, char *value, void *ctx)
{
    record *r = ctx;
    if (strcmp(key, "fulfillment") == 0)
        r->fulfillment = strcmp(value, "borrowed") == 0 ? FT_BORROWED : strcmp(value, "purchased") == 0 ? FT_PURCHASED : FT_NONE;
    else if (strcmp(key, "loan") == 0) r->fulfillmentID = strdup(value);
    else if (strcmp(key, "user") == 0) r->userID = strdup(value);
    else if (strcmp(key, "returnable") == 0) kv_set(&r->priv, ADEPT_NS, "returnable", value);
    else if (strcmp(key, "right") == 0) {
        for (int t = 0; t < PERMISSION_TYPES; t++) {
            size_t n = strlen(RIGHT_NAMES[t]);
            if (strncmp(value, RIGHT_NAMES[t], n) != 0) continue;
            right *p = &r->rights[t];
            const char *opt;
            p->present = 1;
            p->count = (opt = strstr(value, "count=")) ? atoi(opt + 6) : -1;
            p->resolution = (opt = strstr(value, "resolution=")) ? atof(opt + 11) : -1;
            p->expires = (opt = strstr(value, "expires=")) ? atoll(opt + 8) : 0;
            r->hasRights = 1;
            /* A loan's end is kept with the record, as the display right's expiry. */
            if (t == 0 && p->expires) kv_set(&r->priv, ADEPT_NS, "expirationTime", opt + 8);
        }
    }
}

static void metadata_line(char *key, char *value, void *ctx)
{
    record *r = ctx;
    if (strncmp(key, "DC.", 3) == 0) kv_set(&r->meta, "", key, value);
    else if (strcmp(key, "text") == 0) {
        char count[16];
        snprintf(count, sizeof count, "%d", atoi(kv_get(r->priv, DE_NS, "totalPageCount")) + 1);
        kv_set(&r->priv, DE_NS, "totalPageCount", count);
    }
}

static int index_of(void **list, int n, void *item)
{
    for (int i = 0; i < n; i++) if (list[i] == item) return i;
    return -1;
}

static void remove_at(void **list, int *n, int i)
{
    memmove(list + i, list + i + 1, (size_t)(*n - i - 1) * sizeof *list);
    (*n)--;
}

static tag *new_tag(const char *id)
{
    tag *t = calloc(1, sizeof *t);
    t->id = strdup(id);
    tags[ntags++] = t;
    return t;
}

/* ---- session ---- */

int rmsdk_init(const char *resourcePath)
{
    (void)resourcePath; /* the stand-in keeps nothing on disk */
    return SUCCESS;
}

void rmsdk_setCallBack(message_cb cb) { callback = cb; }

void de_getVersionInfo(char *buf, unsigned *size) { put("stand-in engine 1.0", buf, size); }

/* ---- vendors: the stand-in knows none ---- */

void *vendorID_create(void) { return calloc(1, sizeof(int)); }

void vendorID_loadVendorList(void *handle, void (*success)(void *), void (*error)(void *, const char *))
{
    (void)error;
    success(handle);
}

unsigned vendorID_getVendorCount(void *handle) { (void)handle; return 0; }

/* ---- library ---- */

int library_load(unsigned partition, void **handle)
{
    if (partition != 0) return FAILED;
    if (!purchasedTag) {
        purchasedTag = new_tag("purchased");
        borrowedTag = new_tag("borrowed");
    }
    *handle = &lib;
    notify(LIBRARY_LOADED, &lib, NULL);
    return SUCCESS;
}

/* The library's folder is the working folder, so its URL is "file:///" with an empty path (the
   app drops that prefix to get a path). */
int library_getDocumentFolderURL(library *l, char *buf, unsigned *size)
{
    (void)l;
    put("file:///", buf, size);
    return 1;
}

unsigned library_getRecordsLength(library *l) { (void)l; return (unsigned)nrecords; }

record *library_getRecord(library *l, unsigned i) { (void)l; return i < (unsigned)nrecords ? records[i] : NULL; }

int library_addRecord(library *l, const char *path, int type)
{
    char *url = strdup(path);
    for (int i = 0; i < nrecords; i++)
        if (strcmp(records[i]->url, url) == 0) { free(url); return RECORD_EXISTS; }
    record *r = calloc(1, sizeof *r);
    r->url = url;
    r->type = type;
    r->created = now_ms();
    if (!read_book(url, license_line, r) || nrecords == MAX_ITEMS) { free(url); free(r); return FAILED; }
    records[nrecords++] = r;
    notify(LIBRARY_RECORD_ADDED, l, r);
    return SUCCESS;
}

/* Removed records are not freed, so their handles are never reused for a new record. */
int library_removeRecord(library *l, record *r)
{
    int i = index_of((void **)records, nrecords, r);
    if (i < 0) return FAILED;
    remove_at((void **)records, &nrecords, i);
    notify(LIBRARY_RECORD_REMOVED, l, r);
    return SUCCESS;
}

int library_fileExists(library *l, const char *url)
{
    (void)l;
    return access(url_path(url), F_OK) == 0;
}

static int tagged_by(record *r, tag *t) { return index_of((void **)r->tags, r->ntags, t) >= 0; }

unsigned library_getRecordsLengthByTag(library *l, tag *t)
{
    unsigned n = 0;
    (void)l;
    for (int i = 0; i < nrecords; i++) n += !t || tagged_by(records[i], t);
    return n;
}

record *library_getRecordByTag(library *l, unsigned index, tag *t)
{
    (void)l;
    for (int i = 0; i < nrecords; i++)
        if ((!t || tagged_by(records[i], t)) && index-- == 0) return records[i];
    return NULL;
}

unsigned library_getTagsLength(library *l) { (void)l; return (unsigned)ntags; }

tag *library_getTag(library *l, unsigned i) { (void)l; return i < (unsigned)ntags ? tags[i] : NULL; }

tag *library_getPurchasedTag(library *l) { (void)l; return purchasedTag; }

tag *library_getBorrowedTag(library *l) { (void)l; return borrowedTag; }

int library_addTag(library *l, const char *id)
{
    for (int i = 0; i < ntags; i++) if (strcmp(tags[i]->id, id) == 0) return RECORD_EXISTS;
    if (ntags == MAX_ITEMS) return FAILED;
    notify(LIBRARY_TAG_ADDED, l, new_tag(id));
    return SUCCESS;
}

int library_removeTag(library *l, tag *t)
{
    int i = index_of((void **)tags, ntags, t);
    if (i < 0 || t == purchasedTag || t == borrowedTag) return FAILED;
    for (int j = 0; j < nrecords; j++) {
        int k = index_of((void **)records[j]->tags, records[j]->ntags, t);
        if (k >= 0) remove_at((void **)records[j]->tags, &records[j]->ntags, k);
    }
    remove_at((void **)tags, &ntags, i);
    notify(LIBRARY_TAG_REMOVED, l, t);
    return SUCCESS;
}

/* ---- records ---- */

void record_getContentURL(record *r, char *buf, unsigned *size) { put(r->url, buf, size); }

void record_setMetaData(record *r, int type)
{
    (void)type;
    kv_set(&r->priv, DE_NS, "totalPageCount", "0");
    read_book(r->url, metadata_line, r);
}

void record_getMetadata(record *r, const char *key, char *buf, unsigned *size) { put(kv_get(r->meta, "", key), buf, size); }

int record_getCreationTime(record *r, long long *time) { *time = r->created; return SUCCESS; }

int record_getLastReadTime(record *r, long long *time) { *time = r->lastRead; return SUCCESS; }

void record_setPrivateData(record *r, const char *ns, const char *name, const char *value) { kv_set(&r->priv, ns, name, value); }

void record_getPrivateData(record *r, const char *ns, const char *name, char *buf, unsigned *size) { put(kv_get(r->priv, ns, name), buf, size); }

void record_getLastReadBookmark(record *r, char *buf, unsigned *size) { put(r->bookmark, buf, size); }

/* Setting the last read place is what closing a book does, so it is also the last read time. */
void record_setLastReadBookmark(record *r, const char *bookmark)
{
    free(r->bookmark);
    r->bookmark = strdup(bookmark ? bookmark : "");
    r->lastRead = now_ms();
}

void record_getAnnotationURL(record *r, char *buf, unsigned *size)
{
    char url[64];
    snprintf(url, sizeof url, "file:///annotations-%p.xml", (void *)r);
    put(url, buf, size);
}

void record_annotationChangeNotify(record *r) { r->annotationChanges++; }

void record_addTag(record *r, tag *t)
{
    if (!tagged_by(r, t) && r->ntags < MAX_ITEMS) r->tags[r->ntags++] = t;
}

void record_removeTag(record *r, tag *t)
{
    int k = index_of((void **)r->tags, r->ntags, t);
    if (k >= 0) remove_at((void **)r->tags, &r->ntags, k);
}

unsigned record_getTagsLength(record *r) { return (unsigned)r->ntags; }

tag *record_getTag(record *r, unsigned i) { return i < (unsigned)r->ntags ? r->tags[i] : NULL; }

int record_getFulfillmentType(record *r, tag *purchased, tag *borrowed, int addTag)
{
    (void)purchased; (void)borrowed; (void)addTag;
    return r->fulfillment;
}

int record_getRights(record *r, int type, rights_handle **rights)
{
    (void)type;
    if (!r->hasRights) return FAILED;
    *rights = calloc(1, sizeof **rights);
    (*rights)->rec = r;
    return SUCCESS;
}

/* ---- tags ---- */

void tag_getTagID(tag *t, char *buf, unsigned *size) { put(t->id, buf, size); }

void tag_getMetadata(tag *t, const char *key, char *buf, unsigned *size) { put(kv_get(t->meta, "", key), buf, size); }

void tag_setMetaData(tag *t, const char *key, const char *value)
{
    kv_set(&t->meta, "", key, value);
    notify(LIBRARY_TAG_CHANGED, &lib, t);
}

/* ---- rights ---- */

int rights_getPermission(rights_handle *h, int type, raw_permission *p)
{
    if (type < 0 || type >= PERMISSION_TYPES || !h->rec->rights[type].present) return FAILED;
    right *r = &h->rec->rights[type];
    p->isValid = B_TRUE;
    p->isConsumable = r->count >= 0 ? B_TRUE : B_FALSE;
    p->initialCount = p->maxCount = r->count;
    p->maxResolution = r->resolution;
    p->expiration = r->expires;
    p->deviceIDLength = 0;
    return SUCCESS;
}

int rights_getFulfillmentID(rights_handle *h, char *buf, unsigned *size)
{
    put(h->rec->fulfillmentID, buf, size);
    return SUCCESS;
}

int rights_getUserID(rights_handle *h, char *buf, unsigned *size)
{
    put(h->rec->userID, buf, size);
    return SUCCESS;
}

int rights_getCurrentCount(rights_handle *h, int type)
{
    return type >= 0 && type < PERMISSION_TYPES ? h->rec->rights[type].count : 0;
}

int rights_consume(rights_handle *h, int type, int count)
{
    if (type < 0 || type >= PERMISSION_TYPES) return FAILED;
    right *r = &h->rec->rights[type];
    if (r->count < 0) return SUCCESS;
    if (count > r->count) return FAILED;
    r->count -= count;
    return SUCCESS;
}

void rights_release(rights_handle *h) { free(h); }

/* ---- returning a loan ---- */

workflow *returnItem_createWorkflow(state_cb cb)
{
    workflow *w = calloc(1, sizeof *w);
    w->cb = cb;
    return w;
}

/* Only a returnable loan can go back; a returned loan loses its rights. The callback may release
   the workflow, so nothing touches it afterwards. */
void returnItem_startWorkflow(workflow *w, record *r)
{
    const char *returnable = kv_get(r->priv, ADEPT_NS, "returnable");
    if (r->fulfillment != FT_BORROWED || !returnable || strcmp(returnable, "true") != 0) {
        w->cb(RIS_FAILED, w, (void *)"E_LOAN_NOT_RETURNABLE the item is not a returnable loan", NULL);
        return;
    }
    memset(r->rights, 0, sizeof r->rights);
    r->hasRights = 0;
    w->cb(RIS_DONE, w, NULL, NULL);
}

void returnItem_releaseWorkflow(workflow *w) { free(w); }

/* ---- computer activation ---- */

int activations_getComputerActivationRecord(char *buf, unsigned *size)
{
    put(activationRecord, buf, size);
    return SUCCESS;
}

int activations_eraseComputerActivations(void)
{
    free(activationRecord);
    activationRecord = NULL;
    return SUCCESS;
}

workflow *activations_createWorkflow(state_cb cb) { return returnItem_createWorkflow(cb); }

void activations_startWorkflow(workflow *w, int kind)
{
    (void)kind;
    w->cb(AS_USER_PASSWORD, w, NULL, NULL);
}

static void xml_escaped(char *out, size_t cap, const char *s)
{
    size_t n = 0;
    for (; s && *s && n + 7 < cap; s++) {
        const char *e = *s == '&' ? "&amp;" : *s == '<' ? "&lt;" : *s == '>' ? "&gt;" : *s == '"' ? "&quot;" : NULL;
        if (e) { strcpy(out + n, e); n += strlen(e); } else out[n++] = *s;
    }
    out[n] = 0;
}

/* Next with credentials activates the computer for that user (there is no server to ask, so any
   non-empty user name is taken); Next after success ends the workflow, Cancel fails it. */
void activations_updateState(workflow *w, int action, user_auth *auth, void *param2)
{
    (void)param2;
    if (action == AUA_CANCEL) { w->cb(AS_FAILED, w, NULL, NULL); return; }
    if (action != AUA_NEXT) return;
    if (w->succeeded) { w->cb(AS_DONE, w, NULL, NULL); return; }
    if (!auth || !auth->username || !*auth->username) {
        w->cb(AS_USER_PASSWORD, w, NULL, NULL);
        return;
    }
    char name[512], method[128], xml[1024];
    xml_escaped(name, sizeof name, auth->username);
    xml_escaped(method, sizeof method, auth->authprovider);
    snprintf(xml, sizeof xml, "<activationInfo><credentials><user>urn:uuid:00000000-0000-0000-0000-%012d</user>"
             "<username method=\"%s\">%s</username></credentials></activationInfo>", ++activations, method, name);
    free(activationRecord);
    activationRecord = strdup(xml);
    w->succeeded = 1;
    w->cb(AS_SHOW_SUCCESS, w, NULL, NULL);
}

void activations_releaseWorkflow(workflow *w) { free(w); }

/* ---- readers and locations: a book's "text:" lines are its pages ---- */

static void text_line(char *key, char *value, void *ctx)
{
    reader *d = ctx;
    if (strcmp(key, "text") != 0 || d->pages == MAX_ITEMS) return;
    size_t n = strlen(value);
    d->text = realloc(d->text, (size_t)d->length + n + 2);
    memcpy(d->text + d->length, value, n);
    d->text[d->length + n] = '\n';
    d->pageStart[d->pages++] = d->length;
    d->length += (long)n + 1;
    d->text[d->length] = 0;
    d->pageStart[d->pages] = d->length;
}

int reader_create(const char *url, int type, reader **handle, char *error, unsigned *size)
{
    (void)type;
    reader *d = calloc(1, sizeof *d);
    if (!read_book(url, text_line, d)) {
        free(d);
        put("E_IO_FILE_NOT_FOUND cannot open the book", error, size);
        return FAILED;
    }
    *handle = d;
    put("", error, size);
    return SUCCESS;
}

void reader_close(reader *d) { free(d->text); free(d); }

static location *new_location(reader *d, long offset)
{
    location *l = calloc(1, sizeof *l);
    l->doc = d;
    l->offset = offset < 0 ? 0 : offset > d->length ? d->length : offset;
    l->refs = 1;
    return l;
}

void location_addRef(location *l) { if (l) l->refs++; }

void location_release(location *l) { if (l && --l->refs == 0) free(l); }

/* Page index plus the fraction of that page before the location. */
double location_getPagePosition(location *l)
{
    reader *d = l->doc;
    int p = 0;
    while (p + 1 < d->pages && d->pageStart[p + 1] <= l->offset) p++;
    long len = d->pages ? d->pageStart[p + 1] - d->pageStart[p] : 1;
    return p + (double)(l->offset - (d->pages ? d->pageStart[p] : 0)) / len;
}

void location_getBookmark(location *l, char *buf, unsigned *size)
{
    char s[32];
    snprintf(s, sizeof s, "#offset(%ld)", l->offset);
    put(s, buf, size);
}

int location_compare(location *a, location *b, int *result)
{
    if (!a || !b) return FAILED;
    *result = (a->offset > b->offset) - (a->offset < b->offset);
    return SUCCESS;
}

location *reader_getLocationByBookmark(reader *d, const char *bookmark)
{
    long offset;
    char end;
    if (!bookmark || sscanf(bookmark, "#offset(%ld%c", &offset, &end) != 2 || end != ')' || offset < 0 || offset > d->length)
        return NULL;
    return new_location(d, offset);
}

location *reader_getLocationByPosition(reader *d, double position)
{
    if (d->pages == 0 || position < 0) return new_location(d, 0);
    int p = (int)position;
    if (p >= d->pages) return new_location(d, d->length);
    return new_location(d, d->pageStart[p] + (long)((position - p) * (d->pageStart[p + 1] - d->pageStart[p])));
}

static int match_at(reader *d, long at, const char *s, long n, int flags)
{
    return at >= 0 && at + n <= d->length &&
           ((flags & SF_MATCH_CASE) ? strncmp(d->text + at, s, (size_t)n) : strncasecmp(d->text + at, s, (size_t)n)) == 0;
}

/* Searches from start towards end (backwards with SF_BACK); with SF_WRAP a range whose end lies
   behind its start goes on round the other end of the book. Returns 1 and the hit's locations. */
int reader_findText(reader *d, location *start, location *end, int flags, const char *text,
                    location **hitStart, location **hitEnd)
{
    long n = (long)strlen(text), s = start->offset, e = end->offset, at = -1;
    if (n == 0) return 0;
    if (!(flags & SF_BACK)) {
        int wraps = s >= e && (flags & SF_WRAP);
        for (long p = s; at < 0 && p + n <= (wraps ? d->length : e); p++) if (match_at(d, p, text, n, flags)) at = p;
        for (long p = 0; at < 0 && wraps && p + n <= e; p++) if (match_at(d, p, text, n, flags)) at = p;
    } else {
        int wraps = s <= e && (flags & SF_WRAP);
        for (long p = s - n; at < 0 && p >= (wraps ? 0 : e); p--) if (match_at(d, p, text, n, flags)) at = p;
        for (long p = d->length - n; at < 0 && wraps && p >= e; p--) if (match_at(d, p, text, n, flags)) at = p;
    }
    if (at < 0) return 0;
    *hitStart = new_location(d, at);
    *hitEnd = new_location(d, at + n);
    return 1;
}

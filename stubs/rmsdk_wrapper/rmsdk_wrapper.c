/*
 * Stand-in for the native engine rmsdk_wrapper.dll, which can't be had: the app runs on it (on
 * Windows built as rmsdk_wrapper.dll beside the exe, see README.md) and the tests load it. It has
 * each entry point that the app calls (declarations: src/Model/Utils/RMSDK_API.cs), with the
 * plainest behaviour its callers need. All state is kept in memory for the process: the
 * computer's library (partition 0) with its records, tags and private data; when the environment
 * variable DE_DEVICE_FOLDER names a folder, one removable device whose library holds the books of
 * that folder (both libraries have the same purchased and borrowed tags, which a purchased or
 * borrowed book carries); the computer's and the device's activation records; rights read from
 * the book file; readers over a book's text. A record's content URL is the file URL of the
 * book's absolute path ("file:///C:/Books/a.epub"), by which books are compared. Copying puts a
 * book's file into the other library's folder. Nothing is rendered, and every fulfilment is
 * refused, as there is no fulfilment server. On Windows, LIBRARY_LOADED of library_load and the
 * answer to an activation's credentials or chosen account are posted to the calling thread's
 * message loop, as the app expects them after the call returns; without a loop (Linux, the
 * tests) they are sent at once.
 *
 * Books are plain text files of "key: value" lines, read when a record is added (licence) and
 * when its metadata is set:
 *   DC.title / DC.creator / DC.publisher: metadata      text: one page of the book's text
 *   fulfillment: purchased | borrowed                   loan: ID   user: ID   returnable: true
 *   right: display|excerpt|print|play [count=N] [resolution=DPI] [expires=UTC ms]  (no right:
 *          lines: every right, without limits)
 *   toc: PAGE TITLE  an entry of the table of contents (pages count from 1, as their names)
 *   link: PAGE TARGET  one link on page PAGE to page TARGET (a page's links share its text as ranges)
 *   passhash: OPERATOR-URL CODE NAME  the book opens once drm_addPasshash was given that name and code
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
#include <dirent.h>
#ifdef _WIN32
#define mouse_event win32_mouse_event /* windows.h declares a function of the stand-in's type name */
#include <windows.h>
#undef mouse_event
#endif

enum { SUCCESS, FAILED, RECORD_EXISTS };
enum { LIBRARY_LOADED, LIBRARY_RECORD_ADDED, LIBRARY_RECORD_REMOVED, LIBRARY_TAG_ADDED = 14,
       LIBRARY_TAG_REMOVED, LIBRARY_TAG_CHANGED };
enum { FT_NONE, FT_PURCHASED, FT_BORROWED };
enum { B_FALSE, B_TRUE };
enum { AS_USER_PASSWORD = 3, AS_SHOW_SUCCESS = 6, AS_DONE, AS_FAILED, AS_ANON_ACTIVATE_CONFIRMATION = 12 };
enum { AUA_NEXT, AUA_CANCEL }; /* every workflow's next and cancel actions have these values */
enum { AUA_USER_ANON_CONFIMATION = 4, AUA_GO_BACK };
enum { RIS_DONE, RIS_FAILED };
enum { SF_MATCH_CASE = 1, SF_BACK = 2, SF_WRAP = 8 };
enum { RT_EPUB, RT_PDF };
enum { CS_PREPARE, CS_SHOW_FILE_DUPLICATION_OPTIONS, CS_SHOW_PROGRESS, CS_REPORT_ERROR, CS_DONE, CS_SKIPPED };
enum { CDO_SKIP, CDO_REPLACE, CDO_DUPLICATE, CDO_NOT_DEFINED };
enum { CE_FAILED_TO_READ_SRC_FILE = 1, CE_FAILED_TO_WRITE_DEST_FILE, CE_FAILED_TO_ADD_TARGET_LIBRARY };
enum { DAS_AUTHORIZE_DEVICE_CHOOSE_ACCOUNT, DAS_SHOW_DEVICE_AUTHORIZING_PROGRESS, DAS_SHOW_DEVICE_AUTHORIZING_SUCCESS = 3,
       DAS_DONE, DAS_FAILED, DAS_INPUT_USER_PASSWORD, DAS_SHOW_COMPUTER_DEVICE_AUTHORIZING_SUCCESS = 10 };
enum { DAW_AUTHORIZE_DEVICE };
enum { FS_REQUEST_ACSM_DATA, FS_SHOW_ERRORS = 5, FS_FAILED = 7 };
#define PERMISSION_TYPES 4
#define MAX_ITEMS 256

static const char *DE_NS = "http://ns.adobe.com/digitaleditions";
static const char *ADEPT_NS = "http://ns.adobe.com/adept";
static const char *RIGHT_NAMES[PERMISSION_TYPES] = { "display", "excerpt", "print", "play" };

typedef void (*message_cb)(int msg, void *param1, void *param2);
typedef void (*state_cb)(int state, void *handle, void *param1, void *param2);

typedef struct kv { char *ns, *name, *value; struct kv *next; } kv;
typedef struct library library;
typedef struct { char *id; kv *meta; library *lib; } tag;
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
/* A library: the computer's (folder NULL: the working folder) or the device's. */
struct library {
    record *records[MAX_ITEMS];
    tag *tags[MAX_ITEMS];
    int nrecords, ntags;
    tag *purchasedTag, *borrowedTag;
    char *folder;
};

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

enum { RET_RECORD_CORE_PASSHASH_NOT_FOUND = 8, RET_RECORD_CORE_EXPIRED = 10 };
enum { READER_REPORT_INTERNAL_NAVIGATION = 6, READER_REPORT_MOUSE_LOCATION_INFO };
enum { HT_NONE, HIGHLIGHT_TYPES = 4 };
enum { CI_SCREEN_NOT_END = 2, CI_SCREEN_END, CI_SCREEN_CROSS, CI_DOC_END };
enum { NU_PIXEL };
enum { PPD_LTR = 1 };
enum { CT_DEFAULT = 3 };

/* Layouts of the app's Matrix, PageDecoration and BoxRect structs. */
typedef struct { double a, b, c, d, tx, ty; } matrix;
typedef struct {
    double pageGap, borderWidth, shadowWidth, shadowOffset;
    unsigned pageBackgroundColor, shadowColor, borderColorTL, borderColorBR;
} page_decoration;
typedef struct { double xMin, xMax, yMin, yMax; } box;

typedef struct { long start, end; unsigned color; } highlight;
typedef struct {
    char *text, *url, *passhash, *tocTitle[MAX_ITEMS];
    long length, pageStart[MAX_ITEMS + 1];
    int pages, page, ntoc, tocPage[MAX_ITEMS], nlinks, linkPage[MAX_ITEMS], linkTarget[MAX_ITEMS], nextLink;
    int nhighlights[HIGHLIGHT_TYPES], pagingMode, pageNumbers, externalLinks;
    unsigned fontSize, width, height;
    double unitsPerInch, viewport[2];
    highlight highlights[HIGHLIGHT_TYPES][MAX_ITEMS];
    matrix env, nav;
    page_decoration decoration;
    record license; /* the book's own licence, read when no library holds it */
} reader;
typedef struct { reader *doc; long offset; int refs; } location;
typedef struct { reader *doc; int index; } toc_item; /* index -1 is the root */
typedef struct { int type, button, modifiers, x, y; } mouse_event;
typedef struct { int pointer; const char *link, *tooltip; int highlightType, highlightIndex; } mouse_info;
/* kind: the device activation workflow; anonymous: a computer activation without an account was
   chosen; rec, dst, tag: the book a copy waits to finish; choice: the duplicate option chosen for
   all books; cancelled: no more books are copied. */
typedef struct {
    state_cb cb;
    int succeeded, kind, choice, cancelled, anonymous;
    record *rec;
    library *dst;
    tag *tag;
} workflow;

static message_cb callback;
static library lib, deviceLib;
static library *libraries[] = { &lib, &deviceLib };
static char *activationRecord, *deviceActivationRecord;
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

/* Sends state msg to w's callback, or with no w the message msg about the computer's library. */
static void deliver(workflow *w, int msg)
{
    if (w) w->cb(msg, w, NULL, NULL);
    else notify(msg, &lib, NULL);
}

#ifdef _WIN32
/* Messages posted to the calling thread's message loop, each with the thread timer that sends it. */
static struct posted { UINT_PTR timer; workflow *w; int msg; } posts[MAX_ITEMS];
static int nposts;

static void CALLBACK send_posted(HWND window, UINT message, UINT_PTR timer, DWORD time)
{
    (void)window; (void)message; (void)time;
    KillTimer(NULL, timer);
    for (int i = 0; i < nposts; i++)
        if (posts[i].timer == timer) {
            struct posted p = posts[i];
            posts[i] = posts[--nposts];
            deliver(p.w, p.msg);
            return;
        }
}
#endif

/* Delivers msg after the call returns, as the app expects: on Windows from the calling thread's
   message loop (a thread timer, which the WPF dispatcher runs), elsewhere (no loop) at once. */
static void post(workflow *w, int msg)
{
#ifdef _WIN32
    UINT_PTR timer = nposts < MAX_ITEMS ? SetTimer(NULL, 0, 0, send_posted) : 0;
    if (timer) {
        posts[nposts++] = (struct posted){ timer, w, msg };
        return;
    }
#endif
    deliver(w, msg);
}

/* Frees w; a message still posted for it is dropped. */
static void release_workflow(workflow *w)
{
#ifdef _WIN32
    for (int i = nposts; i-- > 0;)
        if (posts[i].w == w) {
            KillTimer(NULL, posts[i].timer);
            posts[i] = posts[--nposts];
        }
#endif
    free(w);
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

/* The path of a file URL ("file:///C:/a" is "C:/a", "file:///tmp/a" is "/tmp/a"), or url itself. */
static const char *url_path(const char *url)
{
    if (strncmp(url, "file://", 7) != 0) return url;
    url += 7;
    return url[0] == '/' && url[1] && url[2] == ':' ? url + 1 : url;
}

/* The file URL of the book at url or path (relative ones are in the working folder): "file:///"
   and the absolute path with forward slashes. */
static void file_url(const char *path, char *url, size_t cap)
{
    char abs[4096] = "";
    path = url_path(path);
#ifdef _WIN32
    if (!_fullpath(abs, path, sizeof abs)) snprintf(abs, sizeof abs, "%s", path);
    for (char *c = abs; *c; c++) if (*c == '\\') *c = '/';
#else
    char cwd[2048] = "";
    if (*path != '/' && !getcwd(cwd, sizeof cwd)) *cwd = 0;
    snprintf(abs, sizeof abs, "%s%s%s", cwd, *cwd ? "/" : "", path);
#endif
    snprintf(url, cap, "file:///%s", abs + (*abs == '/'));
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

/* Reads the book's licence into r; a book without right: lines has every right, without limits. */
static int read_license(const char *url, record *r)
{
    if (!read_book(url, license_line, r)) return 0;
    if (!r->hasRights)
        for (int t = 0; t < PERMISSION_TYPES; t++) r->rights[t] = (right){ 1, -1, -1, 0 };
    r->hasRights = 1;
    return 1;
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

static tag *new_tag(library *l, const char *id)
{
    tag *t = calloc(1, sizeof *t);
    t->id = strdup(id);
    t->lib = l;
    l->tags[l->ntags++] = t;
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

static void kv_free(kv *e)
{
    for (kv *next; e; e = next) {
        next = e->next;
        free(e->ns); free(e->name); free(e->value); free(e);
    }
}

/* Pass hashes given to drm_addPasshash, each as "operatorURL code name" like a passhash: line. */
static char *passhashes[MAX_ITEMS];
static int npasshashes;

/* Frees the libraries with their records and tags, the activation records and the pass hashes. */
void rmsdk_quit(void)
{
    for (int k = 0; k < 2; k++) {
        library *l = libraries[k];
        for (int i = 0; i < l->nrecords; i++) {
            record *r = l->records[i];
            free(r->url); free(r->bookmark); free(r->fulfillmentID); free(r->userID);
            kv_free(r->meta); kv_free(r->priv); free(r);
        }
        for (int i = 0; i < l->ntags; i++) { free(l->tags[i]->id); kv_free(l->tags[i]->meta); free(l->tags[i]); }
        free(l->folder);
        memset(l, 0, sizeof *l);
    }
    free(activationRecord);
    free(deviceActivationRecord);
    activationRecord = deviceActivationRecord = NULL;
    while (npasshashes) free(passhashes[--npasshashes]);
}

/* ---- vendors: once the list is loaded, one sign-in provider, the stand-in's own ---- */

static const char *VENDOR_NODE = "urn:uuid:00000000-0000-0000-0000-000000000000";
static int vendorItem;

int *vendorID_create(void) { return calloc(1, sizeof(int)); }

void vendorID_loadVendorList(int *loaded, void (*success)(void *), void (*error)(void *, const char *))
{
    (void)error;
    *loaded = 1;
    success(loaded);
}

int vendorID_isLoaded(int *loaded) { return *loaded; }

unsigned vendorID_getVendorCount(int *loaded) { return *loaded ? 1 : 0; }

void *vendorID_getVendorItem(int *loaded, unsigned index) { return *loaded && index == 0 ? &vendorItem : NULL; }

void *vendorID_getVendorItemByUUID(int *loaded, const char *uuid)
{
    return *loaded && uuid && strcmp(uuid, VENDOR_NODE) == 0 ? &vendorItem : NULL;
}

void vendorItem_getMethod(void *item, char *buf, unsigned *size) { (void)item; put("AccountID", buf, size); }

void vendorItem_getName(void *item, char *buf, unsigned *size) { (void)item; put("Account ID", buf, size); }

void vendorItem_getNodeId(void *item, char *buf, unsigned *size) { (void)item; put(VENDOR_NODE, buf, size); }

/* ---- library ---- */

/* Gives the library the purchased and borrowed tags, the same two for the computer's and the
   device's library (the app keeps one pair for all), kept on the computer's library's list. */
static void builtin_tags(library *l)
{
    if (!lib.purchasedTag) {
        lib.purchasedTag = new_tag(&lib, "purchased");
        lib.borrowedTag = new_tag(&lib, "borrowed");
    }
    l->purchasedTag = lib.purchasedTag;
    l->borrowedTag = lib.borrowedTag;
}

int library_load(unsigned partition, void **handle)
{
    if (partition != 0) return FAILED;
    builtin_tags(&lib);
    *handle = &lib;
    post(NULL, LIBRARY_LOADED);
    return SUCCESS;
}

/* A library's folder as a URL: the device's folder, or the computer's library's working folder,
   "file:///" with an empty path (the app drops that prefix to get a path). */
static void folder_url(library *l, char *buf, unsigned *size)
{
    char url[4096];
    snprintf(url, sizeof url, "file://%s%s", l->folder && *l->folder != '/' ? "/" : "", l->folder ? l->folder : "/");
    put(url, buf, size);
}

int library_getDocumentFolderURL(library *l, char *buf, unsigned *size)
{
    folder_url(l, buf, size);
    return 1;
}

unsigned library_getRecordsLength(library *l) { return (unsigned)l->nrecords; }

record *library_getRecord(library *l, unsigned i) { return i < (unsigned)l->nrecords ? l->records[i] : NULL; }

/* Adds the book at path (or URL) to l, under its file URL, without a message; a purchased or
   borrowed book carries the purchased or borrowed tag. */
static int add_record(library *l, const char *path, int type, record **added)
{
    char url[4200];
    file_url(path, url, sizeof url);
    for (int i = 0; i < l->nrecords; i++)
        if (strcmp(l->records[i]->url, url) == 0) return RECORD_EXISTS;
    record *r = calloc(1, sizeof *r);
    r->type = type;
    r->created = now_ms();
    if (!read_license(url, r) || l->nrecords == MAX_ITEMS) { free(r); return FAILED; }
    r->url = strdup(url);
    if (r->fulfillment != FT_NONE) r->tags[r->ntags++] = r->fulfillment == FT_PURCHASED ? l->purchasedTag : l->borrowedTag;
    l->records[l->nrecords++] = r;
    *added = r;
    return SUCCESS;
}

int library_addRecord(library *l, const char *path, int type)
{
    record *r;
    int ret = add_record(l, path, type, &r);
    if (ret == SUCCESS) notify(LIBRARY_RECORD_ADDED, l, r);
    return ret;
}

/* The record of the book at url or path, or NULL when no library holds it. */
static record *record_for_url(const char *url)
{
    char key[4200];
    file_url(url, key, sizeof key);
    for (int k = 0; k < 2; k++)
        for (int i = 0; i < libraries[k]->nrecords; i++)
            if (strcmp(libraries[k]->records[i]->url, key) == 0) return libraries[k]->records[i];
    return NULL;
}

/* Removed records are not freed, so their handles are never reused for a new record. */
int library_removeRecord(library *l, record *r)
{
    int i = index_of((void **)l->records, l->nrecords, r);
    if (i < 0) return FAILED;
    remove_at((void **)l->records, &l->nrecords, i);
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
    for (int i = 0; i < l->nrecords; i++) n += !t || tagged_by(l->records[i], t);
    return n;
}

record *library_getRecordByTag(library *l, unsigned index, tag *t)
{
    for (int i = 0; i < l->nrecords; i++)
        if ((!t || tagged_by(l->records[i], t)) && index-- == 0) return l->records[i];
    return NULL;
}

unsigned library_getTagsLength(library *l) { return (unsigned)l->ntags; }

tag *library_getTag(library *l, unsigned i) { return i < (unsigned)l->ntags ? l->tags[i] : NULL; }

tag *library_getPurchasedTag(library *l) { return l->purchasedTag; }

tag *library_getBorrowedTag(library *l) { return l->borrowedTag; }

int library_addTag(library *l, const char *id)
{
    for (int i = 0; i < l->ntags; i++) if (strcmp(l->tags[i]->id, id) == 0) return RECORD_EXISTS;
    if (l->ntags == MAX_ITEMS) return FAILED;
    notify(LIBRARY_TAG_ADDED, l, new_tag(l, id));
    return SUCCESS;
}

int library_removeTag(library *l, tag *t)
{
    int i = index_of((void **)l->tags, l->ntags, t);
    if (i < 0 || t == l->purchasedTag || t == l->borrowedTag) return FAILED;
    for (int j = 0; j < l->nrecords; j++) {
        record *r = l->records[j];
        int k = index_of((void **)r->tags, r->ntags, t);
        if (k >= 0) remove_at((void **)r->tags, &r->ntags, k);
    }
    remove_at((void **)l->tags, &l->ntags, i);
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

/* There are no thumbnails: the app shows its generic one. */
int record_createThumbnail(record *r, int type, int width, int height, double fontSize)
{
    (void)r; (void)type; (void)width; (void)height; (void)fontSize;
    return FAILED;
}

void record_getThumbnailURL(record *r, char *buf, unsigned *size) { (void)r; put("", buf, size); }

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

/* With addTag the record also gets the purchased or borrowed tag passed in. */
int record_getFulfillmentType(record *r, tag *purchased, tag *borrowed, int addTag)
{
    if (addTag && r->fulfillment != FT_NONE) record_addTag(r, r->fulfillment == FT_PURCHASED ? purchased : borrowed);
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
    notify(LIBRARY_TAG_CHANGED, t->lib, t);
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

/* A new activation record for the user of auth (there is no server to ask, so any non-empty user
   name is taken), or NULL without one; an anonymous one has a user ID and no user name. */
static char *activation_record(user_auth *auth, int anonymous)
{
    char name[512], method[128], user[700] = "", xml[1024];
    if (!anonymous) {
        if (!auth || !auth->username || !*auth->username) return NULL;
        xml_escaped(name, sizeof name, auth->username);
        xml_escaped(method, sizeof method, auth->authprovider);
        snprintf(user, sizeof user, "<username method=\"%s\">%s</username>", method, name);
    }
    snprintf(xml, sizeof xml, "<activationInfo><credentials><user>urn:uuid:00000000-0000-0000-0000-%012d</user>"
             "%s</credentials></activationInfo>", ++activations, user);
    return strdup(xml);
}

/* Next with credentials activates the computer for that user; choosing no account asks to confirm,
   and Next then activates it anonymously, Go Back asks for credentials again. Next after success
   ends the workflow, Cancel fails it. */
void activations_updateState(workflow *w, int action, user_auth *auth, void *param2)
{
    char *record;
    (void)param2;
    if (action == AUA_CANCEL) { w->cb(AS_FAILED, w, NULL, NULL); return; }
    if (action == AUA_USER_ANON_CONFIMATION || action == AUA_GO_BACK) {
        w->anonymous = action == AUA_USER_ANON_CONFIMATION;
        w->cb(w->anonymous ? AS_ANON_ACTIVATE_CONFIRMATION : AS_USER_PASSWORD, w, NULL, NULL);
        return;
    }
    if (action != AUA_NEXT) return;
    if (w->succeeded) { w->cb(AS_DONE, w, NULL, NULL); return; }
    if (!(record = activation_record(auth, w->anonymous))) {
        post(w, AS_USER_PASSWORD);
        return;
    }
    free(activationRecord);
    activationRecord = record;
    w->succeeded = 1;
    post(w, AS_SHOW_SUCCESS);
}

void activations_releaseWorkflow(workflow *w) { release_workflow(w); }

/* ---- device activation: as the computer's, into the device's own record ---- */

int activations_getDeviceActivationRecord(void *device, char *buf, unsigned *size)
{
    (void)device;
    put(deviceActivationRecord, buf, size);
    return SUCCESS;
}

int activations_eraseDeviceActivations(void *device)
{
    (void)device;
    free(deviceActivationRecord);
    deviceActivationRecord = NULL;
    return SUCCESS;
}

workflow *activations_createDeviceWorkflow(void *device, state_cb cb) { (void)device; return returnItem_createWorkflow(cb); }

/* Authorizing the device alone asks for one of the computer's accounts, authorizing it with the
   computer for a user. */
void activations_startWorkflowForDevice(workflow *w, int kind)
{
    w->kind = kind;
    w->cb(kind == DAW_AUTHORIZE_DEVICE ? DAS_AUTHORIZE_DEVICE_CHOOSE_ACCOUNT : DAS_INPUT_USER_PASSWORD, w, NULL, NULL);
}

/* Next with the chosen account gives the device the computer's record (the stand-in's computer
   holds one account); Next with credentials activates the computer and the device for that user.
   Next after success ends the workflow, Cancel fails it. */
void activations_updateStateForDevice(workflow *w, int action, void *param1, void *param2)
{
    int alone = w->kind == DAW_AUTHORIZE_DEVICE;
    (void)param2;
    if (action == AUA_CANCEL) { w->cb(DAS_FAILED, w, NULL, NULL); return; }
    if (action != AUA_NEXT) return;
    if (w->succeeded) { w->cb(DAS_DONE, w, NULL, NULL); return; }
    char *record = alone ? (param1 && activationRecord ? strdup(activationRecord) : NULL) : activation_record(param1, 0);
    if (!record) {
        post(w, alone ? DAS_AUTHORIZE_DEVICE_CHOOSE_ACCOUNT : DAS_INPUT_USER_PASSWORD);
        return;
    }
    if (!alone) {
        free(activationRecord);
        activationRecord = strdup(record);
    }
    free(deviceActivationRecord);
    deviceActivationRecord = record;
    w->succeeded = 1;
    if (alone) w->cb(DAS_SHOW_DEVICE_AUTHORIZING_PROGRESS, w, NULL, NULL);
    post(w, alone ? DAS_SHOW_DEVICE_AUTHORIZING_SUCCESS : DAS_SHOW_COMPUTER_DEVICE_AUTHORIZING_SUCCESS);
}

void activations_releaseDeviceWorkflow(workflow *w) { release_workflow(w); }

/* ---- devices: with DE_DEVICE_FOLDER naming a folder, one removable provider with one device
   and one partition, whose library holds the books in that folder ---- */

static int provider, device, partition;

void *deviceProvider_getProvider(unsigned index)
{
    const char *folder = getenv("DE_DEVICE_FOLDER");
    if (index != 0 || !folder || !*folder) return NULL;
    if (!deviceLib.folder) deviceLib.folder = strdup(folder);
    return &provider;
}

void deviceProvider_getIdentifier(void *p, char *buf, unsigned *size) { (void)p; put("removable", buf, size); }

void *deviceProvider_getDevice(void *p, unsigned index) { (void)p; return index == 0 ? &device : NULL; }

/* Unmounting is only asked for on exit; it answers whether rootURL is the device's. */
int deviceProvider_unmountRemovablePartition(const char *rootURL)
{
    char url[4096];
    unsigned size = sizeof url;
    folder_url(&deviceLib, url, &size);
    return deviceLib.folder && strcmp(rootURL, url) == 0;
}

void *device_getProvider(void *d) { (void)d; return &provider; }

void device_getDeviceName(void *d, char *buf, unsigned *size) { (void)d; put("Device folder", buf, size); }

void device_getDeviceType(void *d, char *buf, unsigned *size) { (void)d; put("mobile", buf, size); }

void *device_getPartition(void *d, unsigned index) { (void)d; return index == 0 ? &partition : NULL; }

void *partition_getDevice(void *p) { (void)p; return &device; }

void partition_getPartitionName(void *p, char *buf, unsigned *size) { (void)p; put("", buf, size); }

void partition_getPartitionType(void *p, char *buf, unsigned *size) { (void)p; put("removable", buf, size); }

void partition_getRootURL(void *p, char *buf, unsigned *size) { (void)p; folder_url(&deviceLib, buf, size); }

/* The path of name in the library's folder, as "stem(n).ext" for n > 0. */
static void library_path(library *l, const char *name, int n, char *out, size_t cap)
{
    const char *dot = strrchr(name, '.');
    char number[16] = "";
    if (n) snprintf(number, sizeof number, "(%d)", n);
    snprintf(out, cap, "%s%s%.*s%s%s", l->folder ? l->folder : "", l->folder ? "/" : "",
             dot ? (int)(dot - name) : (int)strlen(name), name, number, dot ? dot : "");
}

/* Loads the books of the device's folder the first time, without messages: a LIBRARY_LOADED
   would be taken for the computer's library (MainDataProxy.RMSDKCallBack). */
library *partition_loadLibrary(void *p)
{
    DIR *dir;
    struct dirent *e;
    (void)p;
    if (deviceLib.purchasedTag) return &deviceLib;
    builtin_tags(&deviceLib);
    if (!(dir = opendir(deviceLib.folder))) return &deviceLib;
    while ((e = readdir(dir))) {
        const char *dot = strrchr(e->d_name, '.');
        char path[4096];
        record *r;
        if (!dot || (strcasecmp(dot, ".epub") != 0 && strcasecmp(dot, ".pdf") != 0)) continue;
        int type = strcasecmp(dot, ".pdf") == 0 ? RT_PDF : RT_EPUB;
        library_path(&deviceLib, e->d_name, 0, path, sizeof path);
        if (add_record(&deviceLib, path, type, &r) == SUCCESS) record_setMetaData(r, type);
    }
    closedir(dir);
    return &deviceLib;
}

/* ---- copy: a book's file into the destination library's folder and onto its list ---- */

static const char *COPY_ERRORS[] = { "", "E_IO_CANNOT_READ cannot read the book's file",
    "E_IO_CANNOT_WRITE cannot write into the library's folder", "E_LIB_ADD_FAILED the library refused the book" };

workflow *copy_createWorkflow(state_cb cb)
{
    workflow *w = returnItem_createWorkflow(cb);
    w->choice = CDO_NOT_DEFINED;
    return w;
}

void copy_releaseWorkflow(workflow *w) { free(w); }

/* 0, or the COPY_ERROR of a failed copy; a file copied onto itself is left as it is. */
static int copy_file(const char *from, const char *to)
{
    char buf[4096];
    size_t n;
    int ok = 1;
    FILE *in, *out;
    if (strcmp(from, to) == 0) return 0;
    if (!(in = fopen(from, "rb"))) return CE_FAILED_TO_READ_SRC_FILE;
    if (!(out = fopen(to, "wb"))) { fclose(in); return CE_FAILED_TO_WRITE_DEST_FILE; }
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) ok &= fwrite(buf, 1, n, out) == n;
    fclose(in);
    ok &= fclose(out) == 0;
    return ok ? 0 : CE_FAILED_TO_WRITE_DEST_FILE;
}

/* Ends the waiting book with choice: skipped (also when cancelled), or copied over a file of its
   name or beside it and added to the library. Its last message may release w. */
static void copy_finish(workflow *w, int choice)
{
    record *src = w->rec, *r;
    const char *from = url_path(src->url), *name = from;
    char path[4096];
    double progress = 1;
    int error = 0, n = 0;
    w->rec = NULL;
    if (w->cancelled || (choice != CDO_REPLACE && choice != CDO_DUPLICATE)) { w->cb(CS_SKIPPED, w, NULL, NULL); return; }
    for (const char *c = from; *c; c++) if (*c == '/' || *c == '\\') name = c + 1;
    do library_path(w->dst, name, n++, path, sizeof path);
    while (choice == CDO_DUPLICATE && access(path, F_OK) == 0);
    if (!(error = copy_file(from, path))) {
        w->cb(CS_SHOW_PROGRESS, w, &progress, NULL);
        int ret = add_record(w->dst, path, src->type, &r);
        if (ret == FAILED) error = CE_FAILED_TO_ADD_TARGET_LIBRARY;
        else if (ret == SUCCESS) {
            if (w->tag) record_addTag(r, w->tag);
            notify(LIBRARY_RECORD_ADDED, w->dst, r);
        }
    }
    if (error) w->cb(CS_REPORT_ERROR, w, &error, (void *)COPY_ERRORS[error]);
    else w->cb(CS_DONE, w, NULL, NULL);
}

/* Copies at once, unless the destination holds a file of the book's name and no choice was made
   for all books: then it asks and waits for copy_updateState. */
void copy_start(workflow *w, record *src, library *dst, tag *t)
{
    char path[4096];
    const char *name = url_path(src->url);
    w->rec = src;
    w->dst = dst;
    w->tag = t;
    w->cb(CS_PREPARE, w, NULL, NULL);
    for (const char *c = name; *c; c++) if (*c == '/' || *c == '\\') name = c + 1;
    library_path(dst, name, 0, path, sizeof path);
    if (w->cancelled || access(path, F_OK) != 0) copy_finish(w, CDO_REPLACE);
    else if (w->choice != CDO_NOT_DEFINED) copy_finish(w, w->choice);
    else w->cb(CS_SHOW_FILE_DUPLICATION_OPTIONS, w, NULL, NULL);
}

/* Next answers the duplication question with the option in param1 (for all books when param2
   is non-zero); Cancel skips a waiting book and every later one. */
void copy_updateState(workflow *w, int action, int *option, int *forAll)
{
    if (action == AUA_CANCEL) w->cancelled = 1;
    if (!w->rec) return;
    if (action == AUA_NEXT && option && forAll && *forAll) w->choice = *option;
    copy_finish(w, action == AUA_NEXT && option ? *option : CDO_SKIP);
}

/* ---- fulfilment: there is no fulfilment server, so every fulfilment is refused ---- */

workflow *fulfillment_createWorkflow(state_cb cb) { return returnItem_createWorkflow(cb); }

void fulfillment_releaseWorkflow(workflow *w) { free(w); }

void fulfillment_startWorkflow(workflow *w, int kind)
{
    (void)kind;
    w->cb(FS_REQUEST_ACSM_DATA, w, NULL, NULL);
}

/* Next hands the .acsm file's name (UTF-16) and the account; the file is read and then refused.
   FS_SHOW_ERRORS is the last message: the app releases the workflow on it. */
void fulfillment_updateState(workflow *w, int action, unsigned short *acsm, void *account)
{
    char path[4096];
    size_t n = 0;
    FILE *f;
    (void)account;
    if (action == AUA_CANCEL) { w->cb(FS_FAILED, w, NULL, NULL); return; }
    if (action != AUA_NEXT || !acsm) return;
    for (; *acsm && n + 5 < sizeof path; acsm++) {  /* to UTF-8 */
        unsigned c = *acsm;
        if (c >= 0xD800 && c < 0xDC00 && acsm[1] >= 0xDC00 && acsm[1] < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (*++acsm - 0xDC00);
        int extra = c < 0x80 ? 0 : c < 0x800 ? 1 : c < 0x10000 ? 2 : 3;
        path[n++] = (char)(extra ? ((0xF0 << (3 - extra)) & 0xFF) | (c >> 6 * extra) : c);
        while (extra--) path[n++] = (char)(0x80 | ((c >> 6 * extra) & 0x3F));
    }
    path[n] = 0;
    if (!(f = fopen(path, "r"))) {
        w->cb(FS_SHOW_ERRORS, w, (void *)"E_IO_FILE_NOT_FOUND cannot read the .acsm file", NULL);
        return;
    }
    fclose(f);
    w->cb(FS_SHOW_ERRORS, w, (void *)"E_ADEPT_NETWORK no fulfilment server is reachable from the stand-in engine", NULL);
}

/* No item is ever fulfilled, so it has no metadata. */
void fulfillment_getFulfillmentItemMetadata(workflow *w, unsigned index, const char *key, char *buf, unsigned *size)
{
    (void)w; (void)index; (void)key;
    put("", buf, size);
}

/* ---- readers and locations: a book's "text:" lines are its pages ---- */


static int passhash_added(const char *line)
{
    for (int i = 0; i < npasshashes; i++) if (strcmp(passhashes[i], line) == 0) return 1;
    return 0;
}

static void text_line(char *key, char *value, void *ctx)
{
    reader *d = ctx;
    int title;
    if (strcmp(key, "toc") == 0 && d->ntoc < MAX_ITEMS && sscanf(value, "%d %n", &d->tocPage[d->ntoc], &title) == 1)
        d->tocTitle[d->ntoc++] = strdup(value + title);
    else if (strcmp(key, "link") == 0 && d->nlinks < MAX_ITEMS &&
             sscanf(value, "%d %d", &d->linkPage[d->nlinks], &d->linkTarget[d->nlinks]) == 2)
        d->nlinks++;
    else if (strcmp(key, "passhash") == 0) d->passhash = strdup(value);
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

void reader_close(reader *d)
{
    for (int i = 0; i < d->ntoc; i++) free(d->tocTitle[i]);
    kv_free(d->license.priv);
    free(d->license.fulfillmentID);
    free(d->license.userID);
    free(d->passhash);
    free(d->url);
    free(d->text);
    free(d);
}

/* The licence is checked as the engine does: a display right past its expiry, or a passhash: line
   whose name and code drm_addPasshash was not given, keeps the book closed. */
int reader_create(const char *url, int type, reader **handle, char *error, unsigned *size)
{
    char message[600] = "";
    int ret = SUCCESS;
    (void)type;
    reader *d = calloc(1, sizeof *d);
    d->text = strdup("");
    if (!read_book(url, text_line, d)) {
        reader_close(d);
        put("E_IO_FILE_NOT_FOUND cannot open the book", error, size);
        return FAILED;
    }
    record *r = record_for_url(url);
    if (!r) read_license(url, r = &d->license);
    if (r->rights[0].expires && r->rights[0].expires < now_ms()) {
        ret = RET_RECORD_CORE_EXPIRED;
        strcpy(message, "E_LICENSE_EXPIRED the display right has expired");
    } else if (d->passhash && !passhash_added(d->passhash)) {
        ret = RET_RECORD_CORE_PASSHASH_NOT_FOUND;
        snprintf(message, sizeof message, "E_PASSHASH_NOT_FOUND %.*s", (int)strcspn(d->passhash, " "), d->passhash);
    }
    put(message, error, size);
    if (ret != SUCCESS) {
        reader_close(d);
        return ret;
    }
    d->url = strdup(url);
    d->unitsPerInch = 96;
    d->env.a = d->env.d = d->nav.a = d->nav.d = 1;
    *handle = d;
    return SUCCESS;
}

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

/* Copies the book's text from..to (nothing when to is before from) into buf, as put does. */
static void put_text(reader *d, long from, long to, char *buf, unsigned *size)
{
    unsigned n = to > from ? (unsigned)(to - from) + 1 : 1;
    if (buf && *size >= n) {
        memcpy(buf, d->text + from, n - 1);
        buf[n - 1] = 0;
    }
    *size = n;
}

/* The screen shows one page; going to another is reported as a navigation inside the book. */
static void go_to_page(reader *d, int page)
{
    d->page = page >= d->pages ? d->pages - 1 : page;
    if (d->page < 0) d->page = 0;
    notify(READER_REPORT_INTERNAL_NAVIGATION, d, NULL);
}

static void go_to_offset(reader *d, long offset)
{
    location *l = new_location(d, offset);
    go_to_page(d, (int)location_getPagePosition(l));
    location_release(l);
}

int reader_isValid(reader *d) { return d != NULL; }

/* Books here have no password of their own (a pass hash is checked by reader_create). */
int reader_isPasswordProtected(reader *d) { (void)d; return 0; }

unsigned reader_getPageCount(reader *d) { return (unsigned)d->pages; }

double reader_getUnitsPerInch(reader *d) { return d->unitsPerInch; }

void reader_setUnitsPerInch(reader *d, double unitsPerInch) { d->unitsPerInch = unitsPerInch; }

int reader_getNaturalUnit(reader *d) { (void)d; return NU_PIXEL; }

/* A page is a US Letter sheet at 96 units per inch. */
void reader_getNaturalSize(reader *d, double *width, double *height)
{
    (void)d;
    *width = 8.5 * 96;
    *height = 11 * 96;
}

void reader_resize(reader *d, unsigned width, unsigned height)
{
    d->width = width;
    d->height = height;
}

/* Nothing is rendered: the buffer's pixels (three bytes each) are made white. */
void reader_paint(reader *d, int x, int y, unsigned width, unsigned height, unsigned char *buffer, unsigned color)
{
    (void)d; (void)x; (void)y; (void)color;
    memset(buffer, 0xFF, (size_t)width * height * 3);
}

void reader_paintRange(reader *d, int x, int y, unsigned width, unsigned height, unsigned char *buffer, unsigned color,
                       location *start, location *end)
{
    (void)start; (void)end;
    reader_paint(d, x, y, width, height, buffer, color);
}

int reader_prevPage(reader *d)
{
    if (d->page == 0) return 0;
    go_to_page(d, d->page - 1);
    return 1;
}

int reader_nextPage(reader *d)
{
    if (d->page + 1 >= d->pages) return 0;
    go_to_page(d, d->page + 1);
    return 1;
}

double reader_getCurrentPagePosition(reader *d) { return d->page; }

/* Pages are named "1".."n"; a position outside the book has no name, an unknown name position -1. */
void reader_getPageNameByPosition(reader *d, double position, char *buf, unsigned *size)
{
    char name[16] = "";
    if (position >= 0 && position < d->pages) snprintf(name, sizeof name, "%d", (int)position + 1);
    put(name, buf, size);
}

double reader_getPagePositionByPageName(reader *d, const char *name)
{
    int page = atoi(name);
    return page >= 1 && page <= d->pages ? page - 1 : -1;
}

void reader_navigateToPagePosition(reader *d, double position) { go_to_page(d, (int)position); }

int reader_isAtBeginning(reader *d) { return d->page == 0; }

int reader_isAtEnd(reader *d) { return d->page >= d->pages - 1; }

location *reader_getScreenBeginning(reader *d) { return new_location(d, d->pageStart[d->page]); }

location *reader_getScreenEnd(reader *d) { return new_location(d, d->pageStart[d->page + 1]); }

location *reader_getDocEnd(reader *d) { return new_location(d, d->length); }

void reader_getBookmarkByPosition(reader *d, double position, char *buf, unsigned *size)
{
    location *l = reader_getLocationByPosition(d, position);
    location_getBookmark(l, buf, size);
    location_release(l);
}

void reader_navigateToBookmark(reader *d, const char *bookmark)
{
    location *l = reader_getLocationByBookmark(d, bookmark);
    if (l) go_to_offset(d, l->offset);
    location_release(l);
}

/* Nothing is under the pointer. */
location *reader_hitTest(reader *d, double x, double y, int flags)
{
    (void)d; (void)x; (void)y; (void)flags;
    return NULL;
}

/* Highlights are kept per reader and type; an index is the place in its type's list. */
static highlight *highlight_at(reader *d, int type, int index)
{
    return type >= 0 && type < HIGHLIGHT_TYPES && index >= 0 && index < d->nhighlights[type] ? &d->highlights[type][index] : NULL;
}

int reader_addHighlight(reader *d, int type, location *start, location *end)
{
    if (type < 0 || type >= HIGHLIGHT_TYPES || !start || !end || d->nhighlights[type] == MAX_ITEMS) return -1;
    d->highlights[type][d->nhighlights[type]] = (highlight){ start->offset, end->offset, 0 };
    return d->nhighlights[type]++;
}

void reader_removeHighlight(reader *d, int type, int index)
{
    highlight *h = highlight_at(d, type, index);
    if (h) memmove(h, h + 1, (size_t)(--d->nhighlights[type] - index) * sizeof *h);
}

void reader_removeAllHighlights(reader *d, int type)
{
    if (type >= 0 && type < HIGHLIGHT_TYPES) d->nhighlights[type] = 0;
}

void reader_getHighlightRange(reader *d, int type, int index, location **start, location **end)
{
    highlight *h = highlight_at(d, type, index);
    *start = h ? new_location(d, h->start) : NULL;
    *end = h ? new_location(d, h->end) : NULL;
}

int reader_getHighlightCount(reader *d, int type) { return type >= 0 && type < HIGHLIGHT_TYPES ? d->nhighlights[type] : 0; }

void reader_setHighlightColor(reader *d, int type, int index, unsigned color)
{
    highlight *h = highlight_at(d, type, index);
    if (h) h->color = color;
}

void reader_navigateToHighlight(reader *d, int type, int index)
{
    highlight *h = highlight_at(d, type, index);
    if (h) go_to_offset(d, h->start);
}

/* The box spans the screen's width; its top and bottom are where the ends fall in the page's text. */
int reader_getRangeBox(reader *d, location *start, location *end, box *rect)
{
    long from = d->pageStart[d->page], length = d->pageStart[d->page + 1] - from;
    if (!start || !end) return FAILED;
    rect->xMin = 0;
    rect->xMax = d->width;
    rect->yMin = length ? (double)(start->offset - from) * d->height / length : 0;
    rect->yMax = length ? (double)(end->offset - from) * d->height / length : 0;
    return SUCCESS;
}

void reader_allowExternalLinks(reader *d, int allow) { d->externalLinks = allow; }

/* The range of link i: its share of its page's text (without the line end), the page's links
   sharing it evenly in their order. */
static void link_range(reader *d, int i, long *from, long *to)
{
    int n = 0, k = 0;
    long start = d->pageStart[d->linkPage[i] - 1], length = d->pageStart[d->linkPage[i]] - 1 - start;
    for (int j = 0; j < d->nlinks; j++)
        if (d->linkPage[j] == d->linkPage[i]) n++, k += j < i;
    *from = start + length * k / n;
    *to = start + length * (k + 1) / n;
}

/* The links of the current page, one for each of its link: lines. */
int reader_getNextLinkRange(reader *d, location **start, location **end)
{
    long from, to;
    while (d->nextLink < d->nlinks && d->linkPage[d->nextLink] != d->page + 1) d->nextLink++;
    if (d->nextLink == d->nlinks) return 0;
    link_range(d, d->nextLink++, &from, &to);
    *start = new_location(d, from);
    *end = new_location(d, to);
    return 1;
}

int reader_getFirstLinkRange(reader *d, location **start, location **end)
{
    d->nextLink = 0;
    return reader_getNextLinkRange(d, start, end);
}

/* The link whose range starts at the location goes to its target page. */
int reader_activateLinkByLocation(reader *d, location *l)
{
    long from, to;
    for (int i = 0; l && i < d->nlinks; i++) {
        if (d->linkPage[i] < 1 || d->linkPage[i] > d->pages) continue;
        link_range(d, i, &from, &to);
        if (from == l->offset) {
            go_to_page(d, d->linkTarget[i] - 1);
            return 1;
        }
    }
    return 0;
}

/* A content iterator is a location of its own that moves on by characters. */
location *reader_getContentIterator(reader *d, location *start) { return new_location(d, start ? start->offset : 0); }

location *ci_getCurrentPosition(location *it) { return new_location(it->doc, it->offset); }

void ci_moveNext(location *it)
{
    reader *d = it->doc;
    while (it->offset < d->length && (d->text[++it->offset] & 0xC0) == 0x80) continue;
}

void ci_release(location *it) { location_release(it); }

/* A speak unit is the text from the iterator to the end of its sentence (. ! ? or a page's end),
   cut to fit the buffer; the iterator moves past it. Without an end the range ends with the
   screen; an iterator already past it reads on and reports the crossing. */
int reader_iterateSpeakUnit(reader *d, location **it, char *buf, unsigned *size, location *start, location *end)
{
    long from = (*it)->offset, stop = end ? end->offset : d->pageStart[d->page + 1], to = from;
    long limit = stop > from ? stop : d->length;
    (void)start;
    while (to < limit && !strchr(".!?\n", d->text[to++])) continue;
    if (to - from >= (long)*size)
        for (to = from + *size - 1; to > from && (d->text[to] & 0xC0) == 0x80; to--) continue;
    put_text(d, from, to, buf, size);
    (*it)->offset = to;
    return to >= d->length ? CI_DOC_END : to < stop ? CI_SCREEN_NOT_END : stop > from ? CI_SCREEN_END : CI_SCREEN_CROSS;
}

void reader_getPageText(reader *d, char *buf, unsigned *size) { put_text(d, d->pageStart[d->page], d->pageStart[d->page + 1], buf, size); }

int reader_getRangeText(reader *d, location *begin, location *end, char *buf, unsigned *size)
{
    put_text(d, begin ? begin->offset : 0, end ? end->offset : 0, buf, size);
    return begin && end ? SUCCESS : FAILED;
}

int reader_getPageProgressionDirection(reader *d) { (void)d; return PPD_LTR; }

/* Layout settings are kept; with nothing rendered they change nothing else. */
void reader_setFontSize(reader *d, unsigned fontSize) { d->fontSize = fontSize; }

void reader_showPageNumbers(reader *d, int show) { d->pageNumbers = show; }

void reader_setPagingMode(reader *d, int mode) { d->pagingMode = mode; }

void reader_setEnvironmentMatrix(reader *d, matrix *m) { d->env = *m; }

void reader_setNavigationMatrix(reader *d, matrix *m)
{
    d->nav = *m;
    notify(READER_REPORT_INTERNAL_NAVIGATION, d, NULL);
}

int reader_getNavigationMatrix(reader *d, matrix *m)
{
    *m = d->nav;
    return 1;
}

void reader_setViewport(reader *d, double width, double height, int clip)
{
    (void)clip;
    d->viewport[0] = width;
    d->viewport[1] = height;
}

void reader_setPageDecoration(reader *d, page_decoration *decoration) { d->decoration = *decoration; }

/* The rights of the book's record, or of its own licence when no library holds it. */
int reader_getRights(reader *d, rights_handle **rights)
{
    record *r = record_for_url(d->url);
    return record_getRights(r ? r : &d->license, 0, rights);
}

/* The static constraint here is the expiry. */
int rights_IsStaticConstraintsAllowed(raw_permission *p)
{
    return p->isValid == B_TRUE && (!p->expiration || p->expiration > now_ms());
}

/* ---- mouse events: nothing is under the pointer ---- */

mouse_event *events_createMouseEvent(int type, int button, int modifiers, int x, int y)
{
    mouse_event *e = malloc(sizeof *e);
    *e = (mouse_event){ type, button, modifiers, x, y };
    return e;
}

/* Takes the event; reports the default pointer with no link, tooltip or highlight under it. */
void reader_handleEvent(reader *d, mouse_event *e)
{
    mouse_info nothing = { CT_DEFAULT, NULL, NULL, HT_NONE, -1 };
    free(e);
    notify(READER_REPORT_MOUSE_LOCATION_INFO, d, &nothing);
}

int mli_getPointerType(mouse_info *m) { return m->pointer; }

void mli_getLinkURL(mouse_info *m, char *buf, unsigned *size) { put(m->link, buf, size); }

void mli_getTooltip(mouse_info *m, char *buf, unsigned *size) { put(m->tooltip, buf, size); }

int mli_getHighlightType(mouse_info *m) { return m->highlightType; }

int mli_getHighlightIndex(mouse_info *m) { return m->highlightIndex; }

/* ---- table of contents: the root's sub-items are the book's toc: lines ---- */

static toc_item *new_toc_item(reader *d, int index)
{
    toc_item *t = malloc(sizeof *t);
    t->doc = d;
    t->index = index;
    return t;
}

toc_item *reader_getRootTOCItem(reader *d) { return new_toc_item(d, -1); }

int tocItem_getSubItemCount(toc_item *t) { return t->index < 0 ? t->doc->ntoc : 0; }

toc_item *tocItem_getSubItem(toc_item *t, int i) { return t->index < 0 && i >= 0 && i < t->doc->ntoc ? new_toc_item(t->doc, i) : NULL; }

void tocItem_getTitle(toc_item *t, char *buf, unsigned *size) { put(t->index < 0 ? NULL : t->doc->tocTitle[t->index], buf, size); }

location *tocItem_getLocation(toc_item *t) { return reader_getLocationByPosition(t->doc, t->index < 0 ? 0 : t->doc->tocPage[t->index] - 1); }

void tocItem_release(toc_item *t) { free(t); }

/* ---- printing: a printing reader is laid out at the print size ---- */

int print_initReaderBeforePrint(reader *d, int type, double zoom, int width, int height)
{
    (void)type;
    d->env.a = d->env.d = zoom;
    reader_setViewport(d, width, height, 1);
    return 1;
}

int print_setupPDFReaderBeforeRender(reader *d, int width, int height, int *viewportWidth, int *viewportHeight)
{
    *viewportWidth = width;
    *viewportHeight = height;
    reader_setViewport(d, width, height, 1);
    return 1;
}

/* ---- DRM processor: pass hashes ---- */

void *drm_createMain(message_cb cb)
{
    message_cb *drm = malloc(sizeof *drm);
    *drm = cb;
    return drm;
}

void drm_release(void *drm) { free(drm); }

/* From now on books whose passhash: line holds this operator, name and code open. */
int drm_addPasshash(void *drm, const char *operatorURL, const char *username, const char *password)
{
    char entry[1024];
    (void)drm;
    if (npasshashes == MAX_ITEMS) return FAILED;
    snprintf(entry, sizeof entry, "%s %s %s", operatorURL, password, username);
    passhashes[npasshashes++] = strdup(entry);
    return SUCCESS;
}

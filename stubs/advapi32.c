/*
 * Stand-in for the Windows advapi32.dll registry notification calls (RegCreateKeyEx,
 * RegNotifyChangeKeyValue, RegCloseKey) on Mono's registry store, which keeps each key as a
 * folder (name in lower case) with its values in values.xml:
 *   HKEY_LOCAL_MACHINE -> $MONO_REGISTRY_PATH/LocalMachine (default /etc/mono/registry/LocalMachine)
 *   HKEY_CURRENT_USER  -> $HOME/.mono/registry/CurrentUser
 * RegNotifyChangeKeyValue watches the key's folder (and its subfolders when asked) with inotify
 * and, on the first change that the filter names, signals the caller's event through the running
 * Mono, once, as Windows does. Mono keeps a handler for every key folder that the process has
 * opened, with its values: before signalling, the stand-in drops the handler of the key whose
 * values changed, or of the subkey added or removed, so that the caller reads what is on disk (a
 * removed key is gone, a new key has its values). Mono makes a new key's folder before its
 * values.xml, so a new subkey is reported once its values are written (waiting at most a second).
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <limits.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/inotify.h>
#include <sys/stat.h>
#include <unistd.h>

#define REG_NOTIFY_CHANGE_NAME 1
#define REG_NOTIFY_CHANGE_LAST_SET 4
#define MAX_WATCHES 256

typedef struct {
    char path[PATH_MAX];
    volatile int closed;
} reg_key;

typedef struct {
    reg_key *key;
    int fd;
    int filter;
    void *event;
    void *domain; /* the caller's application domain */
    int wd[MAX_WATCHES];
    char *dirs[MAX_WATCHES];
    int count;
} watch;

static void make_dirs(const char *path)
{
    char tmp[PATH_MAX];
    snprintf(tmp, sizeof tmp, "%s", path);
    for (char *p = tmp + 1; *p; p++) {
        if (*p == '/') {
            *p = 0;
            mkdir(tmp, 0755);
            *p = '/';
        }
    }
    mkdir(tmp, 0755);
}

static int root_folder(uintptr_t root, char *out, size_t size)
{
    const char *env;
    switch ((uint32_t)root) {
    case 0x80000002u:
        env = getenv("MONO_REGISTRY_PATH");
        snprintf(out, size, "%s/LocalMachine", env ? env : "/etc/mono/registry");
        return 0;
    case 0x80000001u:
        env = getenv("HOME");
        snprintf(out, size, "%s/.mono/registry/CurrentUser", env ? env : "");
        return 0;
    default:
        return 6; /* ERROR_INVALID_HANDLE */
    }
}

int RegCreateKeyEx(void *hKey, const char *subKey, unsigned reserved, const char *className, int options,
                   int samDesired, void *security, void **resultKey, void *disposition)
{
    reg_key *key = calloc(1, sizeof *key);
    if (root_folder((uintptr_t)hKey, key->path, sizeof key->path) != 0) {
        free(key);
        return 6;
    }
    size_t n = strlen(key->path);
    for (const char *s = subKey; s && *s && n + 2 < sizeof key->path; s++) {
        if (*s == '\\') {
            if (key->path[n - 1] != '/')
                key->path[n++] = '/';
        } else {
            if (s == subKey)
                key->path[n++] = '/';
            key->path[n++] = (char)tolower((unsigned char)*s);
        }
    }
    while (n > 1 && key->path[n - 1] == '/')
        n--;
    key->path[n] = 0;
    make_dirs(key->path);
    *resultKey = key;
    return 0;
}

static void add_watches(watch *w, const char *dir, int recursive)
{
    if (w->count >= MAX_WATCHES)
        return;
    int wd = inotify_add_watch(w->fd, dir, IN_CREATE | IN_DELETE | IN_MOVED_FROM | IN_MOVED_TO | IN_CLOSE_WRITE | IN_MODIFY);
    if (wd < 0)
        return;
    w->wd[w->count] = wd;
    w->dirs[w->count++] = strdup(dir);
    if (!recursive)
        return;
    DIR *d = opendir(dir);
    if (!d)
        return;
    struct dirent *e;
    while ((e = readdir(d))) {
        if (e->d_type == DT_DIR && strcmp(e->d_name, ".") && strcmp(e->d_name, "..")) {
            char sub[PATH_MAX];
            snprintf(sub, sizeof sub, "%s/%s", dir, e->d_name);
            add_watches(w, sub, 1);
        }
    }
    closedir(d);
}

/* The embedding API of the Mono that runs the caller. */
typedef void *(*fn_p)(void);
typedef void *(*fn_pp)(void *);
typedef void *(*fn_ppp)(void *, void *);
typedef void *(*fn_pppp)(void *, void *, void *);
typedef void *(*fn_invoke)(void *, void *, void **, void **);
typedef void *(*fn_method)(void *, const char *, int);

static void *corlib_method(const char *space, const char *name, const char *method)
{
    void *image = ((fn_p)dlsym(RTLD_DEFAULT, "mono_get_corlib"))();
    void *klass = ((fn_pppp)dlsym(RTLD_DEFAULT, "mono_class_from_name"))(image, (void *)space, (void *)name);
    return klass ? ((fn_method)dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name"))(klass, method, 1) : NULL;
}

static void signal_mono(void *domain, void *event, const char *changedDir)
{
    void *thread = ((fn_pp)dlsym(RTLD_DEFAULT, "mono_thread_attach"))(domain);
    fn_invoke invoke = (fn_invoke)dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    void *exc = NULL;
    /* KeyHandler.Drop(string dir), not its Drop(RegistryKey) overload */
    void *desc = ((fn_ppp)dlsym(RTLD_DEFAULT, "mono_method_desc_new"))("Microsoft.Win32.KeyHandler:Drop(string)", (void *)1);
    void *image = ((fn_p)dlsym(RTLD_DEFAULT, "mono_get_corlib"))();
    void *handler = ((fn_pppp)dlsym(RTLD_DEFAULT, "mono_class_from_name"))(image, "Microsoft.Win32", "KeyHandler");
    void *drop = handler ? ((fn_ppp)dlsym(RTLD_DEFAULT, "mono_method_desc_search_in_class"))(desc, handler) : NULL;
    if (drop && changedDir) {
        void *str = ((fn_ppp)dlsym(RTLD_DEFAULT, "mono_string_new"))(domain, (void *)changedDir);
        void *args[] = { str };
        invoke(drop, NULL, args, &exc);
    }
    void *set = corlib_method("System.Threading", "NativeEventCalls", "SetEvent_internal");
    if (set) {
        void *args[] = { &event };
        invoke(set, NULL, args, &exc);
    }
    ((fn_pp)dlsym(RTLD_DEFAULT, "mono_thread_detach"))(thread);
}

static void *wait_for_change(void *arg)
{
    watch *w = arg;
    char buf[4096] __attribute__((aligned(__alignof__(struct inotify_event))));
    const char *changed = NULL;
    char changedDir[PATH_MAX];
    int valueChanged = 0, keyAdded = 0;
    while (!w->key->closed && !changed) {
        struct pollfd p = { w->fd, POLLIN, 0 };
        if (poll(&p, 1, 250) <= 0)
            continue;
        ssize_t len = read(w->fd, buf, sizeof buf);
        for (char *ptr = buf; len > 0 && ptr < buf + len;) {
            struct inotify_event *e = (struct inotify_event *)ptr;
            ptr += sizeof *e + e->len;
            const char *dir = NULL;
            for (int i = 0; i < w->count; i++)
                if (w->wd[i] == e->wd)
                    dir = w->dirs[i];
            if (!dir)
                continue;
            int isKey = (e->mask & IN_ISDIR) && (e->mask & (IN_CREATE | IN_DELETE | IN_MOVED_FROM | IN_MOVED_TO));
            int isValue = !(e->mask & IN_ISDIR) && e->len && strcmp(e->name, "values.xml") == 0
                && (e->mask & (IN_CLOSE_WRITE | IN_MOVED_TO | IN_CREATE | IN_MODIFY));
            if ((isKey && (w->filter & REG_NOTIFY_CHANGE_NAME)) || (isValue && (w->filter & REG_NOTIFY_CHANGE_LAST_SET))) {
                snprintf(changedDir, sizeof changedDir, isKey ? "%s/%s" : "%s", dir, e->name);
                changed = changedDir;
                valueChanged = !isKey;
                keyAdded = isKey && (e->mask & (IN_CREATE | IN_MOVED_TO));
                break;
            }
        }
    }
    if (changed && !w->key->closed) {
        char values[PATH_MAX + 16];
        snprintf(values, sizeof values, "%s/values.xml", changed);
        for (int waited = 0; keyAdded && waited < 50 && access(values, F_OK) != 0; waited++)
            usleep(20000);
        if (valueChanged || keyAdded)
            usleep(100000); /* let the writer finish values.xml */
        signal_mono(w->domain, w->event, changed);
    }
    close(w->fd);
    for (int i = 0; i < w->count; i++)
        free(w->dirs[i]);
    free(w);
    return NULL;
}

int RegNotifyChangeKeyValue(void *hKey, int bWatchSubtree, int dwNotifyFilter, void *hEvent, int fAsynchronous)
{
    reg_key *key = hKey;
    if (!key || key->closed)
        return 6;
    watch *w = calloc(1, sizeof *w);
    w->key = key;
    w->filter = dwNotifyFilter;
    w->event = hEvent;
    w->domain = ((fn_p)dlsym(RTLD_DEFAULT, "mono_domain_get"))();
    w->fd = inotify_init1(IN_CLOEXEC);
    if (w->fd < 0) {
        free(w);
        return 8; /* ERROR_NOT_ENOUGH_MEMORY */
    }
    add_watches(w, key->path, bWatchSubtree);
    pthread_t thread;
    pthread_create(&thread, NULL, wait_for_change, w);
    pthread_detach(thread);
    return 0;
}

int RegCloseKey(void *hKey)
{
    /* The key stays allocated: a waiting thread may still read it and ends when it sees closed. */
    ((reg_key *)hKey)->closed = 1;
    return 0;
}

/*
 * Stand-in for the velbeLio device service's DirectControlInterfaces.dll, which these machines
 * lack with the devices themselves. It reports the devices listed in its device file, one line
 * per device (lines starting with # are skipped):
 *     id type location height scaling enabled description|vendor
 * with type 0 unknown, 1 light, 2 fan, 3 rumbler; location 0 S, 1 SE, 2 E, 3 NE, 4 N, 5 NW, 6 W,
 * 7 SW, 8 C; enabled 1 or 0. The file is $DIRECTCONTROL_DEVICES, else DirectControlDevices.txt
 * beside this library. After registerWindow it tells the window about each device with WM_USER
 * (1024) as the service does (WParam byte 0 id, byte 1 state, 0 = removed, byte 2 enabled,
 * 0 = enabled; LParam bytes 0-3 type, location, height, scaling), and keeps watching the file: a
 * line added reports a device, a line removed reports it removed. setLocation writes the new
 * location into the file. Every call is recorded, a line each, in DirectControlInterfaces.log
 * beside the device file.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define MAX_DEVICES 64

typedef struct {
    int id, type, location, height, scaling, enabled;
    char description[128], vendor[128];
} device;

static const char *locations[] = { "S", "SE", "E", "NE", "N", "NW", "W", "SW", "C" };
static device devices[MAX_DEVICES];
static int count;
static int reported[256];
static void *window;
static void *domain; /* the application domain of the window's program */
static int watching;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static void file_path(char *out, size_t size, const char *name)
{
    const char *env = getenv("DIRECTCONTROL_DEVICES");
    char dir[PATH_MAX] = ".";
    if (env) {
        snprintf(dir, sizeof dir, "%s", env);
        char *slash = strrchr(dir, '/');
        if (slash)
            *slash = 0;
        else
            strcpy(dir, ".");
    } else {
        Dl_info info;
        if (dladdr((void *)file_path, &info) && strrchr(info.dli_fname, '/')) {
            snprintf(dir, sizeof dir, "%s", info.dli_fname);
            *strrchr(dir, '/') = 0;
        }
    }
    if (env && strcmp(name, "DirectControlDevices.txt") == 0)
        snprintf(out, size, "%s", env);
    else
        snprintf(out, size, "%s/%s", dir, name);
}

static void record(const char *call, int id, const char *text)
{
    char path[PATH_MAX];
    file_path(path, sizeof path, "DirectControlInterfaces.log");
    FILE *log = fopen(path, "a");
    if (!log)
        return;
    fprintf(log, "%s %d%s%s\n", call, id, text ? " " : "", text ? text : "");
    fclose(log);
}

static void read_devices(void)
{
    char path[PATH_MAX], line[512];
    file_path(path, sizeof path, "DirectControlDevices.txt");
    FILE *f = fopen(path, "r");
    count = 0;
    if (!f)
        return;
    while (count < MAX_DEVICES && fgets(line, sizeof line, f)) {
        device *d = &devices[count];
        int used = 0;
        if (line[0] == '#' || sscanf(line, "%d %d %d %d %d %d %n", &d->id, &d->type, &d->location, &d->height,
                                     &d->scaling, &d->enabled, &used) < 6)
            continue;
        line[strcspn(line, "\r\n")] = 0;
        char *bar = strchr(line + used, '|');
        if (bar)
            *bar = 0;
        snprintf(d->description, sizeof d->description, "%s", line + used);
        snprintf(d->vendor, sizeof d->vendor, "%s", bar ? bar + 1 : "");
        count++;
    }
    fclose(f);
}

static void write_devices(void)
{
    char path[PATH_MAX];
    file_path(path, sizeof path, "DirectControlDevices.txt");
    FILE *f = fopen(path, "w");
    if (!f)
        return;
    fprintf(f, "# id type location height scaling enabled description|vendor\n");
    for (int i = 0; i < count; i++) {
        device *d = &devices[i];
        fprintf(f, "%d %d %d %d %d %d %s|%s\n", d->id, d->type, d->location, d->height, d->scaling, d->enabled,
                d->description, d->vendor);
    }
    fclose(f);
}

static device *find(int id)
{
    for (int i = 0; i < count; i++)
        if (devices[i].id == id)
            return &devices[i];
    return NULL;
}

/* Posts WM_USER to the window through Windows Forms of the running Mono. */
typedef void *(*fn_p)(void);
typedef void *(*fn_pp)(void *);
typedef void *(*fn_pppp)(void *, void *, void *);

static void post(void *method, intptr_t wParam, intptr_t lParam)
{
    typedef void *(*fn_invoke)(void *, void *, void **, void **);
    int32_t msg = 1024;
    void *exc = NULL;
    void *args[] = { &window, &msg, &wParam, &lParam };
    ((fn_invoke)dlsym(RTLD_DEFAULT, "mono_runtime_invoke"))(method, NULL, args, &exc);
}

static void *watch_devices(void *unused)
{
    ((fn_pp)dlsym(RTLD_DEFAULT, "mono_thread_attach"))(domain);
    void *name = ((fn_pp)dlsym(RTLD_DEFAULT, "mono_assembly_name_new"))("System.Windows.Forms");
    void *assembly = ((fn_pp)dlsym(RTLD_DEFAULT, "mono_assembly_loaded"))(name);
    void *image = ((fn_pp)dlsym(RTLD_DEFAULT, "mono_assembly_get_image"))(assembly);
    void *klass = ((fn_pppp)dlsym(RTLD_DEFAULT, "mono_class_from_name"))(image, "System.Windows.Forms", "XplatUI");
    void *method = ((void *(*)(void *, const char *, int))dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name"))(klass, "PostMessage", 4);
    for (;;) {
        pthread_mutex_lock(&lock);
        read_devices();
        int present[256] = { 0 };
        for (int i = 0; i < count; i++) {
            device *d = &devices[i];
            present[d->id & 0xFF] = 1;
            if (!reported[d->id & 0xFF]) {
                reported[d->id & 0xFF] = 1;
                post(method, (d->id & 0xFF) | 1 << 8 | (d->enabled ? 0 : 1) << 16,
                     (d->type & 0xFF) | (d->location & 0xFF) << 8 | (d->height & 0xFF) << 16 | (d->scaling & 0x7F) << 24);
            }
        }
        for (int id = 0; id < 256; id++) {
            if (reported[id] && !present[id]) {
                reported[id] = 0;
                post(method, id, 0);
            }
        }
        pthread_mutex_unlock(&lock);
        usleep(500000);
    }
    return NULL;
}

void registerWindow(void *hwnd)
{
    record("registerWindow", 0, NULL);
    pthread_mutex_lock(&lock);
    window = hwnd;
    domain = ((fn_p)dlsym(RTLD_DEFAULT, "mono_domain_get"))();
    memset(reported, 0, sizeof reported);
    pthread_mutex_unlock(&lock);
    if (!watching) {
        watching = 1;
        pthread_t thread;
        pthread_create(&thread, NULL, watch_devices, NULL);
        pthread_detach(thread);
    }
}

const char *getDescription(int id)
{
    device *d = find(id);
    return d ? d->description : "";
}

const char *getVendor(int id)
{
    device *d = find(id);
    return d ? d->vendor : "";
}

void setLocation(int id, const char *location)
{
    record("setLocation", id, location);
    pthread_mutex_lock(&lock);
    device *d = find(id);
    for (int i = 0; d && i < 9; i++)
        if (strcmp(locations[i], location) == 0)
            d->location = i;
    write_devices();
    pthread_mutex_unlock(&lock);
}

void testLightWhite(int id) { record("testLightWhite", id, NULL); }
void testFan(int id) { record("testFan", id, NULL); }
void testRumbler(int id) { record("testRumbler", id, NULL); }
void stopDevice(int id) { record("stopDevice", id, NULL); }

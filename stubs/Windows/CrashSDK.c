/* Stand-in for the native crash-dump SDK (CrashSDK.dll) under Mono: InitSDK keeps the app info and
   the callback; on SIGABRT a text dump with the app key, version, device id and the callback's
   text is written into the dump folder, then the process dies. */
#include <errno.h>
#include <signal.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <uchar.h>
#include <unistd.h>

/* As src/CrashApi.cs declares it: three 64-wide UTF-16 fields, passed by value. */
typedef struct {
    char16_t AppKey[64];
    char16_t Version[64];
    char16_t DeviceID[64];
} AppInfo;

typedef const char16_t *(*DumpCallback)(void);

static char dump_dir[4096];
static AppInfo app_info;
static DumpCallback dump_callback;

/* UTF-16 to UTF-8, at most max units of s; out always ends with a NUL. */
static void to_utf8(char *out, size_t size, const char16_t *s, size_t max)
{
    size_t n = 0;
    for (size_t i = 0; s && i < max && s[i] && n + 5 < size; i++) {
        unsigned long c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < max && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) {
            out[n++] = (char)c;
        } else if (c < 0x800) {
            out[n++] = (char)(0xC0 | c >> 6);
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[n++] = (char)(0xE0 | c >> 12);
            out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xF0 | c >> 18);
            out[n++] = (char)(0x80 | (c >> 12 & 0x3F));
            out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

static int make_dirs(char *path)
{
    for (char *p = path + 1; *p; p++) {
        if (*p != '/')
            continue;
        *p = 0;
        int failed = mkdir(path, 0755) != 0 && errno != EEXIST;
        *p = '/';
        if (failed)
            return 0;
    }
    return mkdir(path, 0755) == 0 || errno == EEXIST;
}

static void on_abort(int sig)
{
    static char text[65536];
    char path[4200];
    snprintf(path, sizeof path, "%s/%ld-%d.dmp", dump_dir, (long)time(NULL), (int)getpid());
    FILE *f = fopen(path, "w");
    if (f) {
        to_utf8(text, sizeof text, app_info.AppKey, 64);
        fprintf(f, "signal: %d\nappkey: %s\n", sig, text);
        to_utf8(text, sizeof text, app_info.Version, 64);
        fprintf(f, "version: %s\n", text);
        to_utf8(text, sizeof text, app_info.DeviceID, 64);
        fprintf(f, "deviceid: %s\n", text);
        to_utf8(text, sizeof text, dump_callback ? dump_callback() : NULL, (size_t)-1);
        fprintf(f, "%s\n", text);
        fclose(f);
    }
    signal(sig, SIG_DFL);
    raise(sig);
}

int InitSDK(const char16_t *dumpDir, AppInfo appInfo, DumpCallback callback)
{
    to_utf8(dump_dir, sizeof dump_dir, dumpDir, (size_t)-1);
    if (!make_dirs(dump_dir))
        return 0;
    app_info = appInfo;
    dump_callback = callback;
    struct sigaction action;
    memset(&action, 0, sizeof action);
    action.sa_handler = on_abort;
    return sigaction(SIGABRT, &action, NULL) == 0;
}

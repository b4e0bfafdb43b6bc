/* Stand-in for the native engine library: keeps the shell's callbacks, logs each call on stderr,
 * and answers a request at once, on the calling thread, with the notification of the command's
 * service, widget and entity. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#ifdef _WIN32
#define ENGINE_API __declspec(dllexport)
#define ENGINE_CALL __cdecl
#else
#define ENGINE_API __attribute__((visibility("default")))
#define ENGINE_CALL
#endif

typedef void (ENGINE_CALL *Callback)(const char *text);
typedef void (ENGINE_CALL *NativeCallback)(void *param);
typedef void (ENGINE_CALL *MainThreadDispatcher)(NativeCallback cb, void *param);

/* As the C# marshaller lays the structs out: one char* a field, in declared order. */
typedef struct {
    const char *appVersion, *settingsDirectoryPath, *v1SettingsDirectoryPath, *optionDirectoryPath,
        *internalLogDirectoryPath;
} LaunchParameter;
typedef struct {
    const char *platform, *language, *appVersion, *osVersion, *settingsDirectoryPath,
        *recordDirectoryPath, *i18nTweetTemplate, *i18nEllipsis;
} CoreParameter;
typedef struct {
    const char *paths[8];
} NDAppParameter;

static MainThreadDispatcher mainThreadDispatcher;
static Callback onService;
static Callback onWeb;

static void logCall(const char *call, const char *detail)
{
    fprintf(stderr, "engine stand-in: %s%s%s\n", call, detail ? " " : "", detail ? detail : "");
}

ENGINE_API void ENGINE_CALL RtpAsioInterop_setMainThreadDispatcher(MainThreadDispatcher dispatcher)
{
    mainThreadDispatcher = dispatcher;
}

ENGINE_API void ENGINE_CALL LaunchSystemInterop_launch(const LaunchParameter *parameter)
{
    logCall("launch", parameter->appVersion);
}

ENGINE_API void ENGINE_CALL CoreInterop_initialize(const CoreParameter *parameter)
{
    logCall("initialize, language", parameter->language);
}

ENGINE_API void ENGINE_CALL NDAppInterop_initialize(const NDAppParameter *parameter)
{
    logCall("NDApp initialize", parameter->paths[0]);
}

ENGINE_API void ENGINE_CALL CoreInterop_finalize(void) { logCall("finalize", NULL); }
ENGINE_API void ENGINE_CALL CoreInterop_login(void) { logCall("login", NULL); }

/* No sign-in service here. */
ENGINE_API const char *ENGINE_CALL CoreInterop_loginUri(void) { return NULL; }

ENGINE_API void ENGINE_CALL CoreInterop_runUriCommand(const char *command)
{
    logCall("runUriCommand", command);
}

ENGINE_API void ENGINE_CALL NDAppInterop_reflectVstMode(void) { logCall("reflectVstMode", NULL); }
ENGINE_API void ENGINE_CALL NDAppInterop_suspend(void) { logCall("suspend", NULL); }
ENGINE_API void ENGINE_CALL NDAppInterop_resume(void) { logCall("resume", NULL); }

ENGINE_API void ENGINE_CALL BroadcasterInterop_subscribe(Callback service, Callback web)
{
    onService = service;
    onWeb = web;
}

static const char *skipSpaces(const char *s)
{
    while (*s == ' ' || *s == '\t' || *s == '\r' || *s == '\n') s++;
    return s;
}

/* True when the object's "value" member is missing or null. */
static int hasNoValue(const char *json)
{
    const char *value = strstr(json, "\"value\"");
    if (!value) return 1;
    value = skipSpaces(value + strlen("\"value\""));
    if (*value != ':') return 1;
    return strncmp(skipSpaces(value + 1), "null", 4) == 0;
}

static char *base64(const char *text)
{
    static const char digits[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    const unsigned char *in = (const unsigned char *)text;
    size_t length = strlen(text), i, o = 0;
    char *out = malloc((length + 2) / 3 * 4 + 1);
    if (!out) return NULL;
    for (i = 0; i < length; i += 3) {
        unsigned long bits = (unsigned long)in[i] << 16;
        if (i + 1 < length) bits |= (unsigned long)in[i + 1] << 8;
        if (i + 2 < length) bits |= in[i + 2];
        out[o++] = digits[(bits >> 18) & 63];
        out[o++] = digits[(bits >> 12) & 63];
        out[o++] = i + 1 < length ? digits[(bits >> 6) & 63] : '=';
        out[o++] = i + 2 < length ? digits[bits & 63] : '=';
    }
    out[o] = '\0';
    return out;
}

/* The command comes back as the notification of its service, widget and entity; a command with no
 * value is answered as an action, with the error HasNoValue (9). A payload that is not a JSON
 * object is not answered. */
ENGINE_API void ENGINE_CALL CoreInterop_request(const char *payload, const char *toolId)
{
    const char *start = skipSpaces(payload);
    size_t end = strlen(start);
    char *notification, *encoded;
    logCall("request", payload);
    while (end > 0 && strchr(" \t\r\n", start[end - 1])) end--;
    if (*start != '{' || end < 2 || start[end - 1] != '}') return;

    notification = malloc(end + 32);
    if (!notification) return;
    memcpy(notification, start, end);
    notification[end] = '\0';
    if (hasNoValue(notification)) strcpy(notification + end - 1, ",\"error\":{\"code\":9}}");

    if (onService) onService(notification);
    encoded = base64(notification);
    if (encoded && onWeb) onWeb(encoded);
    free(encoded);
    free(notification);
}

/* A file URI's path, percent-decoded; on Windows without the slash before the drive letter. */
static char *pathOf(const char *uri)
{
    char *path, *out;
    if (strncmp(uri, "file://", 7) == 0) uri += 7;
#ifdef _WIN32
    if (uri[0] == '/' && uri[1] && uri[2] == ':') uri++;
#endif
    path = out = malloc(strlen(uri) + 1);
    if (!path) return NULL;
    for (; *uri; uri++) {
        unsigned int byte;
        if (*uri == '%' && isxdigit((unsigned char)uri[1]) && isxdigit((unsigned char)uri[2])
            && sscanf(uri + 1, "%2x", &byte) == 1) {
            *out++ = (char)byte;
            uri += 2;
        } else {
            *out++ = *uri;
        }
    }
    *out = '\0';
    return path;
}

/* Nonzero when uri names a file that exists and lies under baseUri. */
ENGINE_API int ENGINE_CALL CoreInterop_validateContent(const char *baseUri, const char *uri, const char *toolId)
{
    char *base = pathOf(baseUri), *file = pathOf(uri);
    struct stat status;
    size_t length = base ? strlen(base) : 0;
    int valid = base && file && length > 0 && strncmp(file, base, length) == 0
        && (base[length - 1] == '/' || file[length] == '/' || file[length] == '\\')
        && stat(file, &status) == 0 && (status.st_mode & S_IFMT) == S_IFREG;
    logCall("validateContent", uri);
    free(base);
    free(file);
    return valid;
}

/* Stand-in for the native UnityGCDWebServerPlugin (GCDWebServer wrapped for Unity): a small HTTP server on 127.0.0.1 that
 * serves the files of one folder on a port, so that the media player reads a local video as a URL (AVProMediaPlayerMacOS turns a path
 * under the app's data folder into http://localhost:<port>/...). GET and HEAD, whole files or one byte range.
 * Built by stubs/Stubs.csproj with the machine's C compiler, beside the build under the name .NET probes on Linux. */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <netinet/in.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <unistd.h>

static char root[4096];
static int listener = -1;
static volatile int running = 0;
static pthread_t acceptor;

/* %XX and '+' in a URL path, decoded in place */
static void url_decode(char *s)
{
    char *out = s;
    for (; *s; s++, out++) {
        if (*s == '%' && s[1] && s[2]) {
            char hex[3] = { s[1], s[2], 0 };
            *out = (char)strtol(hex, NULL, 16);
            s += 2;
        } else {
            *out = *s;
        }
    }
    *out = 0;
}

static void reply_status(int fd, int status, const char *text)
{
    char head[256];
    int n = snprintf(head, sizeof head, "HTTP/1.1 %d %s\r\nContent-Length: 0\r\nConnection: close\r\n\r\n", status, text);
    send(fd, head, n, MSG_NOSIGNAL);
}

static void serve(int fd)
{
    char request[8192];
    int got = 0, n;
    while (got < (int)sizeof request - 1 && (n = recv(fd, request + got, sizeof request - 1 - got, 0)) > 0) {
        got += n;
        request[got] = 0;
        if (strstr(request, "\r\n\r\n")) break;
    }
    request[got] = 0;
    char method[8] = "", path[4096] = "";
    if (sscanf(request, "%7s %4095s", method, path) != 2) { reply_status(fd, 400, "Bad Request"); return; }
    int head_only = strcmp(method, "HEAD") == 0;
    if (!head_only && strcmp(method, "GET") != 0) { reply_status(fd, 405, "Method Not Allowed"); return; }
    char *query = strchr(path, '?');
    if (query) *query = 0;
    url_decode(path);
    if (strstr(path, "..")) { reply_status(fd, 403, "Forbidden"); return; }

    char file[8192];
    snprintf(file, sizeof file, "%s%s", root, path);
    struct stat info;
    FILE *in = stat(file, &info) == 0 && S_ISREG(info.st_mode) ? fopen(file, "rb") : NULL;
    if (!in) { reply_status(fd, 404, "Not Found"); return; }

    long size = (long)info.st_size, first = 0, last = size - 1;
    int partial = 0;
    char *range = strcasestr(request, "\r\nRange: bytes=");
    if (range && sscanf(range + 15, "%ld-%ld", &first, &last) >= 1) {
        partial = 1;
        if (last >= size) last = size - 1;
        if (first < 0 || first > last) { fclose(in); reply_status(fd, 416, "Range Not Satisfiable"); return; }
    }
    char head[512];
    n = partial
        ? snprintf(head, sizeof head, "HTTP/1.1 206 Partial Content\r\nContent-Length: %ld\r\nContent-Range: bytes %ld-%ld/%ld\r\n"
                   "Accept-Ranges: bytes\r\nConnection: close\r\n\r\n", last - first + 1, first, last, size)
        : snprintf(head, sizeof head, "HTTP/1.1 200 OK\r\nContent-Length: %ld\r\nAccept-Ranges: bytes\r\nConnection: close\r\n\r\n", size);
    send(fd, head, n, MSG_NOSIGNAL);
    if (!head_only) {
        char buffer[65536];
        long left = last - first + 1;
        fseek(in, first, SEEK_SET);
        while (left > 0 && (n = (int)fread(buffer, 1, left < (long)sizeof buffer ? left : (long)sizeof buffer, in)) > 0) {
            if (send(fd, buffer, n, MSG_NOSIGNAL) < 0) break;
            left -= n;
        }
    }
    fclose(in);
}

static void *accept_loop(void *unused)
{
    (void)unused;
    while (running) {
        int fd = accept(listener, NULL, NULL);
        if (fd < 0) continue;
        serve(fd);
        close(fd);
    }
    return NULL;
}

void initGCDServerNativePlugin(void)
{
}

/* Serves the folder on the port of 127.0.0.1; a second start while it runs changes nothing. */
void startNativeGCDWebServer(const char *folder, int port)
{
    if (running || folder == NULL) return;
    snprintf(root, sizeof root, "%s", folder);
    size_t length = strlen(root);
    if (length > 0 && root[length - 1] == '/') root[length - 1] = 0;

    listener = socket(AF_INET, SOCK_STREAM, 0);
    int yes = 1;
    setsockopt(listener, SOL_SOCKET, SO_REUSEADDR, &yes, sizeof yes);
    struct sockaddr_in address;
    memset(&address, 0, sizeof address);
    address.sin_family = AF_INET;
    address.sin_port = htons((unsigned short)port);
    address.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    if (bind(listener, (struct sockaddr *)&address, sizeof address) != 0 || listen(listener, 16) != 0) {
        close(listener);
        listener = -1;
        return;
    }
    running = 1;
    pthread_create(&acceptor, NULL, accept_loop, NULL);
}

void stopNativeGCDWebServerNativePlugin(void)
{
    if (!running) return;
    running = 0;
    shutdown(listener, SHUT_RDWR);
    close(listener);
    pthread_join(acceptor, NULL);
    listener = -1;
}

void deInitGCDWebServerNativePlugin(void)
{
    stopNativeGCDWebServerNativePlugin();
}

/* C#'s bool return is a 4-byte BOOL */
int isNativeGCDWebServerPluginRunning(void)
{
    return running;
}

/* Stand-in for the Scaleform renderer plug-in that ScaleformAPI.cs imports; not Scaleform's code.
 * It renders nothing: it queues the messages the start posts (as the Flash movie would send them) for
 * scaleformPeekMessage, and prints each scaleformInvoke route with its values. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef void (*printer_fn)(const char *line);

typedef struct message {
    char *command;
    char *args;
    struct message *next;
} message;

static message *queue_head, *queue_tail;
static printer_fn printer;
static int scale_mode;

/* The start's hooks: where printed lines go, and a message from the movie to the game. */
void scaleformStandinSetPrinter(printer_fn fn) { printer = fn; }

void scaleformStandinPost(const char *command, const char *args)
{
    message *m = calloc(1, sizeof(message));
    m->command = strdup(command);
    m->args = strdup(args ? args : "");
    if (queue_tail) queue_tail->next = m; else queue_head = m;
    queue_tail = m;
}

static void print_line(const char *line)
{
    if (printer) printer(line);
    else { printf("[invoke] %s\n", line); fflush(stdout); }
}

int scaleformInitialise(int enableAMP) { return 1; }
void scaleformShutdown(void) {}
int scaleformCreateMovie(unsigned movieID) { return 1; }
void scaleformDestroyMovie(unsigned movieID) {}
int scaleformLoadMovie(unsigned movieID, const char *swfName) { return 1; }
int scaleformLoadMovieFromBuffer(unsigned movieID, const char *name, const unsigned char *buffer, int size) { return size > 0; }
void scaleformUnloadMovie(unsigned movieID) {}
void scaleformMovieAdvanceAndRender(unsigned movieID, float deltaTime) {}
int scaleformMouseMove(float x, float y) { return 0; }
int scaleformMouseDown(float x, float y, int button) { return 0; }
int scaleformMouseUp(float x, float y, int button) { return 0; }
void scaleformSetScaleMode(unsigned movieID, int mode) { scale_mode = mode; }
int scaleformGetScaleMode(unsigned movieID) { return scale_mode; }
void scaleformSetViewport(unsigned movieID, int bw, int bh, int x, int y, int w, int h, int orientation) {}

/* ScaleformAPI.ScaleformValue as the C# side lays it out: the type, the string pointer, then int and float
 * sharing one slot, each at its natural alignment. */
enum { TYPE_STRING = 0, TYPE_INT = 1, TYPE_FLOAT = 2 };

typedef struct value {
    int type;
    const char *s;
    union { int i; float f; };
} value;

int scaleformInvoke(unsigned movieID, const char *route, value *result, const value *args, int argc)
{
    size_t size = strlen(route) + 1, used;
    char *line = malloc(size);
    strcpy(line, route);
    for (int n = 0; n < argc; n++) {
        const char *s;
        char number[32];
        if (args[n].type == TYPE_STRING) {
            s = args[n].s;
        } else if (args[n].type == TYPE_FLOAT) {
            snprintf(number, sizeof number, "%g", args[n].f);
            s = number;
        } else {
            snprintf(number, sizeof number, "%d", args[n].i);
            s = number;
        }
        if (!s) s = "";
        used = strlen(line);
        size = used + strlen(s) + 4;
        line = realloc(line, size);
        snprintf(line + used, size - used, " | %s", s);
    }
    print_line(line);
    free(line);
    /* The movie answers nothing: an int 0, as for an ActionScript function without a return value. */
    result->type = TYPE_INT;
    result->i = 0;
    return 1;
}

int scaleformPeekMessage(unsigned movieID, int messageLen, char *buffer, int *commandLen, int *argsLen)
{
    message *m = queue_head;
    if (!m) return 0;
    queue_head = m->next;
    if (!queue_head) queue_tail = NULL;
    int c = (int)strlen(m->command), a = (int)strlen(m->args);
    if (c > messageLen) c = messageLen;
    if (a > messageLen - c) a = messageLen - c;
    memcpy(buffer, m->command, c);
    memcpy(buffer + c, m->args, a);
    *commandLen = c;
    *argsLen = a;
    free(m->command);
    free(m->args);
    free(m);
    return 1;
}

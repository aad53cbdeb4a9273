/* Stand-in for the native shared-memory trace library that SLBTraceDefinitions.BTraceDllName
 * names; the real one can't be had here. It exports the nine entry points of
 * SLBTraceNativeMethods and does their work plainly: BTLib_ConfigSharedMem creates the POSIX
 * shared-memory segment /dev/shm/<shm_name> and writes a first line
 *    config <trace_name> <ini_file> <shm_name> <buffer_size>
 * and every trace call appends one text line to it
 *    <process>/<thread> <label name> <level number> <file>:<line> <text>
 * A line that no longer fits is dropped ("add_nocycle", the only mode the library asks for).
 * The ini file is not read. stubs/btrace32.targets builds it as libbtrace32.dll.so. */
#include <fcntl.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

#define LINE_SIZE 2048

typedef struct { char *name; int limit; } Label;
typedef struct { int file, line, label, level; char *fmt; } Msg;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static char *shm;
static size_t shm_size, shm_used;
static char process_name[64], thread_name[64];
static Label *labels;
static char **files;
static Msg *msgs;
static int label_count, file_count, msg_count;

/* Appends one line to the segment, or drops it when it no longer fits. */
static void append(const char *line)
{
   size_t len = strlen(line);
   if (shm_used + len + 1 > shm_size)
      return;
   memcpy(shm + shm_used, line, len);
   shm[shm_used + len] = '\n';
   shm_used += len + 1;
}

/* Writes the start of a trace line for message m and returns its length. */
static size_t prefix(char *line, const Msg *m)
{
   int n = snprintf(line, LINE_SIZE, "%s/%s %s %d %s:%d ", process_name, thread_name,
                    labels[m->label - 1].name, m->level, files[m->file - 1], m->line);
   return n < LINE_SIZE ? (size_t)n : LINE_SIZE - 1;
}

static Msg *find_msg(int msg_id)
{
   return msg_id >= 1 && msg_id <= msg_count ? &msgs[msg_id - 1] : NULL;
}

void BTLib_ConfigSharedMem(const char *trace_name, const char *ini_file, const char *shm_name,
                           int buffer_size, int attach, int overwrite_mode, int max_labels,
                           int max_messages, int string_size, int event_size, int max_contexts,
                           const char *user_structs)
{
   char path[256], line[LINE_SIZE];
   void *mem = MAP_FAILED;
   int fd;

   snprintf(path, sizeof path, "/%s", shm_name);
   pthread_mutex_lock(&lock);
   fd = shm_open(path, O_CREAT | O_TRUNC | O_RDWR, 0666);
   if (fd >= 0 && ftruncate(fd, buffer_size) == 0)
      mem = mmap(NULL, buffer_size, PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0);
   if (fd >= 0)
      close(fd);
   shm = mem == MAP_FAILED ? NULL : mem;
   shm_size = shm ? (size_t)buffer_size : 0;
   shm_used = 0;
   snprintf(line, sizeof line, "config %s %s %s %d", trace_name, ini_file, shm_name, buffer_size);
   append(line);
   pthread_mutex_unlock(&lock);
}

void BTrace_RegisterContext(const char *name, int is_thread)
{
   pthread_mutex_lock(&lock);
   snprintf(is_thread ? thread_name : process_name, sizeof process_name, "%s", name);
   pthread_mutex_unlock(&lock);
}

int BTraceScript_RegLabel(const char *name, int limit)
{
   pthread_mutex_lock(&lock);
   labels = realloc(labels, (label_count + 1) * sizeof *labels);
   labels[label_count].name = strdup(name);
   labels[label_count].limit = limit;
   int id = ++label_count;
   pthread_mutex_unlock(&lock);
   return id;
}

int BTraceScript_LabelLimit(int label_id)
{
   pthread_mutex_lock(&lock);
   int limit = label_id >= 1 && label_id <= label_count ? labels[label_id - 1].limit : 0;
   pthread_mutex_unlock(&lock);
   return limit;
}

int BTraceScript_RegFile(const char *file)
{
   pthread_mutex_lock(&lock);
   files = realloc(files, (file_count + 1) * sizeof *files);
   files[file_count] = strdup(file);
   int id = ++file_count;
   pthread_mutex_unlock(&lock);
   return id;
}

int BTraceScript_RegMsg(int file_id, int line, int label_id, int level, const char *fmt)
{
   pthread_mutex_lock(&lock);
   msgs = realloc(msgs, (msg_count + 1) * sizeof *msgs);
   msgs[msg_count] = (Msg){ file_id, line, label_id, level, fmt ? strdup(fmt) : NULL };
   int id = ++msg_count;
   pthread_mutex_unlock(&lock);
   return id;
}

int BTraceScript_RegTextMsg(int file_id, int line, int label_id, int level)
{
   return BTraceScript_RegMsg(file_id, line, label_id, level, NULL);
}

/* Formats the message's printf-style format with the cnt 32-bit slots at args: %d %i %u %x %X
 * %c take one slot, %lld and %I64d (64-bit integer) and %f %e %g (double) take two. A
 * conversion it can't fill is copied as it stands. */
void BTraceScript_Trace(int msg_id, int cnt, const int *args)
{
   char line[LINE_SIZE], spec[32];
   int slot = 0;

   pthread_mutex_lock(&lock);
   Msg *m = find_msg(msg_id);
   if (m && m->fmt) {
      size_t n = prefix(line, m);
      const char *f = m->fmt;
      while (*f && n < LINE_SIZE - 1) {
         if (f[0] == '%' && f[1] == '%') {
            line[n++] = '%';
            f += 2;
            continue;
         }
         size_t k = *f == '%' ? 1 + strspn(f + 1, "-+ #0123456789.") : 0;
         size_t wide = !k ? 0 : strncmp(f + k, "ll", 2) == 0 ? 2 : strncmp(f + k, "I64", 3) == 0 ? 3 : 0;
         char conv = k ? f[k + wide] : 0;
         int is_double = conv && strchr("feg", conv) && !wide;
         int is_int = conv && strchr("diuxXc", conv) && !(wide && conv == 'c');
         int slots = is_double || wide ? 2 : 1;
         if (!(is_double || is_int) || k + 4 > sizeof spec || slot + slots > cnt) {
            line[n++] = *f++;
            continue;
         }
         memcpy(spec, f, k);
         snprintf(spec + k, sizeof spec - k, "%s%c", wide ? "ll" : "", conv);
         int written;
         if (is_double) {
            double value;
            memcpy(&value, args + slot, sizeof value);
            written = snprintf(line + n, LINE_SIZE - n, spec, value);
         } else if (wide) {
            long long value;
            memcpy(&value, args + slot, sizeof value);
            written = snprintf(line + n, LINE_SIZE - n, spec, value);
         } else {
            written = snprintf(line + n, LINE_SIZE - n, spec, args[slot]);
         }
         n = n + written < LINE_SIZE ? n + written : LINE_SIZE - 1;
         slot += slots;
         f += k + wide + 1;
      }
      line[n] = '\0';
      append(line);
   }
   pthread_mutex_unlock(&lock);
}

/* Appends the text as it stands; len counts the trailing zero. */
void BTraceScript_Text(int msg_id, const char *text, int len)
{
   char line[LINE_SIZE];

   pthread_mutex_lock(&lock);
   Msg *m = find_msg(msg_id);
   if (m) {
      size_t n = prefix(line, m);
      snprintf(line + n, LINE_SIZE - n, "%.*s", len - 1, text);
      append(line);
   }
   pthread_mutex_unlock(&lock);
}

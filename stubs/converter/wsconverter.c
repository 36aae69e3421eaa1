/*
 * Stand-in for the native media converter engine (WSMediaConverter) that 003's WSMediaConverterLib
 * calls. The engine is not in the project. This one keeps a queue of files and converts them one
 * after another with Debian's ffmpeg, reporting progress through the caller's callback: lparam 0
 * with the percent while ffmpeg runs, lparam 7 when a file is done. pauseConvert/resumeConvert
 * suspend and continue ffmpeg; stopConvert drops the queue and kills the running ffmpeg.
 * A four-character code names the ffmpeg muxer or codec ("mp3 ", "aac ", "h264"; mp4v/avc1/mp4a/m4a
 * are mapped). Built by build.sh into stubs/converter/bin/libWSMediaConverter.so.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <fcntl.h>
#include <pthread.h>
#include <signal.h>
#include <spawn.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>

extern char **environ;

typedef void (*ConvertNotificationCallback)(int taskIndex, int progressVal, int lparam);

/* Same field order as StructMediaEncodeParam; bitrates in kbit/s. */
typedef struct {
	unsigned FourCC, audioFourCC;
	int nSampleRate, nChannels, nBitsPerSample, autoBitrate, bFieldEnc, bIsVBR;
	unsigned dFrameRate;
	int nBitrate, nWidth, nHeight, nMaxBitrate;
	unsigned nResizeStyle, nInterpolation, dwCompression;
	int nBitsDepth;
	unsigned dwFormat, dwNorm, dwAspect, videoFourCC;
} StructMediaEncodeParam;

typedef struct Job {
	struct Job *next;
	int index, argc;
	double seconds;
	ConvertNotificationCallback cb;
	char *argv[40];
} Job;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;
static Job *queue;
static int started, paused, nextIndex;
static volatile int cancelled;
static pid_t child;

static void freeJob(Job *j)
{
	for (int i = 0; i < j->argc; i++) free(j->argv[i]);
	free(j);
}

static void arg(Job *j, const char *fmt, ...)
{
	va_list ap;
	va_start(ap, fmt);
	if (vasprintf(&j->argv[j->argc], fmt, ap) >= 0) j->argc++;
	va_end(ap);
}

static const char *ccName(unsigned cc, char *s)
{
	static const char *alias[][2] = { {"mp4v", "mpeg4"}, {"avc1", "h264"}, {"mp4a", "aac"}, {"m4a", "ipod"} };
	int n = 0;
	for (int i = 0; i < 4; i++) s[n++] = tolower((cc >> (8 * i)) & 0xff);
	while (n > 0 && (s[n - 1] == ' ' || s[n - 1] == 0)) n--;
	s[n] = 0;
	for (size_t i = 0; i < sizeof alias / sizeof alias[0]; i++)
		if (!strcmp(s, alias[i][0])) return alias[i][1];
	return s;
}

/* Starts argv with its stdout on a pipe; returns the pid and the pipe's read end in *out. */
static pid_t spawn(char **argv, int *out)
{
	int fd[2];
	pid_t pid;
	posix_spawn_file_actions_t fa;
	if (pipe2(fd, O_CLOEXEC)) return -1;
	posix_spawn_file_actions_init(&fa);
	posix_spawn_file_actions_adddup2(&fa, fd[1], 1);
	if (posix_spawnp(&pid, argv[0], &fa, NULL, argv, environ)) pid = -1;
	posix_spawn_file_actions_destroy(&fa);
	close(fd[1]);
	if (pid < 0) close(fd[0]); else *out = fd[0];
	return pid;
}

static double probeSeconds(const char *file)
{
	char *argv[] = { "ffprobe", "-v", "error", "-show_entries", "format=duration",
		"-of", "default=nw=1:nk=1", (char *)file, NULL };
	char line[64] = "";
	int fd;
	pid_t pid = spawn(argv, &fd);
	if (pid < 0) return 0;
	FILE *f = fdopen(fd, "r");
	if (!fgets(line, sizeof line, f)) line[0] = 0;
	fclose(f);
	waitpid(pid, NULL, 0);
	return atof(line);
}

static void run(Job *j, pid_t pid, int fd)
{
	char line[256];
	int last = -1, end = 0, st = 0;
	FILE *f = fdopen(fd, "r");
	while (fgets(line, sizeof line, f)) {
		if (!strncmp(line, "out_time_us=", 12) && j->seconds > 0) {
			int pct = (int)(atoll(line + 12) / 1e4 / j->seconds);
			pct = pct < 0 ? 0 : pct > 99 ? 99 : pct;
			if (pct != last && !cancelled) j->cb(j->index, last = pct, 0);
		} else if (!strncmp(line, "progress=end", 12)) end = 1;
	}
	fclose(f);
	pid_t r = waitpid(pid, &st, 0);
	pthread_mutex_lock(&mu);
	child = 0;
	int stopped = cancelled;
	pthread_mutex_unlock(&mu);
	/* Where the runtime reaped the child already, ffmpeg's own end line decides. */
	int ok = r == pid ? WIFEXITED(st) && WEXITSTATUS(st) == 0 : end;
	if (ok && !stopped) j->cb(j->index, 100, 7);
}

static void *worker(void *unused)
{
	for (;;) {
		int fd = -1;
		pthread_mutex_lock(&mu);
		while (queue && paused) pthread_cond_wait(&cv, &mu);
		if (!queue) {
			/* The thread ends with the queue, so that no thread the runtime knows stays behind. */
			started = 0;
			pthread_mutex_unlock(&mu);
			return unused;
		}
		Job *j = queue;
		queue = j->next;
		cancelled = 0;
		pid_t pid = child = spawn(j->argv, &fd);
		pthread_mutex_unlock(&mu);
		if (pid > 0) run(j, pid, fd);
		freeJob(j);
	}
}

int addConvertFile(ConvertNotificationCallback cb, const char *file, const StructMediaEncodeParam *p, const char *outFile)
{
	char s[5];
	Job *j = calloc(1, sizeof *j);
	j->cb = cb;
	j->seconds = probeSeconds(file);
	const char *head[] = { "ffmpeg", "-nostdin", "-y", "-v", "error", "-nostats", "-progress", "pipe:1",
		"-stats_period", "0.2", "-i", file };
	for (size_t i = 0; i < sizeof head / sizeof head[0]; i++) arg(j, "%s", head[i]);
	if (p->audioFourCC) {
		arg(j, "-c:a"); arg(j, "%s", ccName(p->audioFourCC, s));
		if (p->nSampleRate > 0) { arg(j, "-ar"); arg(j, "%d", p->nSampleRate); }
		if (p->nChannels > 0) { arg(j, "-ac"); arg(j, "%d", p->nChannels); }
		if (p->autoBitrate > 0) { arg(j, "-b:a"); arg(j, "%dk", p->autoBitrate); }
	} else arg(j, "-an");
	if (p->videoFourCC) {
		arg(j, "-c:v"); arg(j, "%s", ccName(p->videoFourCC, s));
		if (p->nBitrate > 0) { arg(j, "-b:v"); arg(j, "%dk", p->nBitrate); }
		if (p->nWidth > 0 && p->nHeight > 0) { arg(j, "-s"); arg(j, "%dx%d", p->nWidth, p->nHeight); }
		if (p->dFrameRate > 0) { arg(j, "-r"); arg(j, "%u", p->dFrameRate); }
	} else arg(j, "-vn");
	if (p->FourCC) { arg(j, "-f"); arg(j, "%s", ccName(p->FourCC, s)); }
	arg(j, "%s", outFile);

	pthread_mutex_lock(&mu);
	Job **tail = &queue;
	while (*tail) tail = &(*tail)->next;
	*tail = j;
	j->index = nextIndex++;
	if (!started) {
		pthread_t t;
		started = !pthread_create(&t, NULL, worker, NULL);
		if (started) pthread_detach(t);
	}
	pthread_cond_broadcast(&cv);
	pthread_mutex_unlock(&mu);
	return j->index;
}

int pauseConvert(void)
{
	pthread_mutex_lock(&mu);
	paused = 1;
	if (child > 0) kill(child, SIGSTOP);
	pthread_mutex_unlock(&mu);
	return 0;
}

int resumeConvert(void)
{
	pthread_mutex_lock(&mu);
	paused = 0;
	if (child > 0) kill(child, SIGCONT);
	pthread_cond_broadcast(&cv);
	pthread_mutex_unlock(&mu);
	return 0;
}

int stopConvert(void)
{
	pthread_mutex_lock(&mu);
	while (queue) {
		Job *j = queue;
		queue = j->next;
		freeJob(j);
	}
	cancelled = 1;
	paused = 0;
	if (child > 0) kill(child, SIGKILL);
	pthread_mutex_unlock(&mu);
	return 0;
}

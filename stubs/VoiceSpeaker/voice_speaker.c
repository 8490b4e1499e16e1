/* Stand-in for the native speech library Voice_speaker.dll (Windows speech): the 17 entry points the code imports,
   speaking through Debian's espeak-ng program. With no sound device, what is spoken goes to Voice_speaker.wav in the
   current folder (SpeakToFile: to the named file). */
#include <fcntl.h>
#include <math.h>
#include <signal.h>
#include <spawn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <time.h>

extern char **environ;
static pid_t child;   /* the espeak-ng run now speaking, 0 when silent */
static int available = -1, volume = 100, rate, voice = -1, nvoices;
static char names[256][64], langs[256][32];

static pid_t speak(const char *file, const char *text)
{
  char amp[16], wpm[16], *lang = voice >= 0 ? langs[voice] : "en";
  snprintf(amp, sizeof amp, "%d", volume);
  snprintf(wpm, sizeof wpm, "%d", (int)(175 * pow(3, rate / 10.0)));   /* rate -10..10: a third to three times 175 words a minute */
  char *argv[] = { "espeak-ng", "-a", amp, "-s", wpm, "-v", lang, "-w", (char *)file, "--", (char *)text, NULL };
  posix_spawn_file_actions_t fa;
  posix_spawn_file_actions_init(&fa);
  posix_spawn_file_actions_addopen(&fa, 0, "/dev/null", O_RDONLY, 0);
  pid_t pid;
  if (posix_spawnp(&pid, "espeak-ng", &fa, NULL, argv, environ) != 0) pid = 0;
  posix_spawn_file_actions_destroy(&fa);
  return pid;
}

static int silent(void)
{
  if (child > 0 && waitpid(child, NULL, WNOHANG) != 0) child = 0;
  return child == 0;
}

static void stop(void)
{
  if (child > 0) { kill(child, SIGKILL); waitpid(child, NULL, 0); child = 0; }
}

int VoiceAvailable(void)
{
  if (available < 0) available = system("espeak-ng --version >/dev/null 2>&1") == 0;
  return available;
}

void InitVoice(void)
{
  char line[512];
  FILE *f = popen("espeak-ng --voices 2>/dev/null", "r");
  nvoices = 0;
  if (!f) return;
  if (fgets(line, sizeof line, f))   /* the heading */
    while (nvoices < 256 && fgets(line, sizeof line, f))
      if (sscanf(line, "%*s %31s %*s %63s", langs[nvoices], names[nvoices]) == 2) nvoices++;
  pclose(f);
}

void FreeVoice(void) { stop(); nvoices = 0; voice = -1; }

int WaitUntilDone(int millisec)
{
  struct timespec ts = { 0, 10000000 };
  for (int t = 0; t < millisec && !silent(); t += 10) nanosleep(&ts, NULL);
  return silent();
}

int GetVoiceCount(void) { return nvoices; }
char *GetVoiceName(int index) { return strdup(index >= 0 && index < nvoices ? names[index] : ""); }   /* the caller frees it */
void SetVoice(int index) { if (index >= 0 && index < nvoices) voice = index; }
void Say(const char *text) { stop(); child = speak("Voice_speaker.wav", text); }
void SayAndWait(const char *text) { Say(text); if (child > 0) waitpid(child, NULL, 0); child = 0; }

int SpeakToFile(const char *filename, const char *text)
{
  int status;
  pid_t pid = speak(filename, text);
  return pid > 0 && waitpid(pid, &status, 0) == pid && WIFEXITED(status) && WEXITSTATUS(status) == 0;
}

int GetVoiceState(void) { return !silent(); }
int GetVoiceVolume(void) { return volume; }
void SetVoiceVolume(int v) { volume = v < 0 ? 0 : v > 100 ? 100 : v; }
int GetVoiceRate(void) { return rate; }
void SetVoiceRate(int r) { rate = r < -10 ? -10 : r > 10 ? 10 : r; }
void PauseVoice(void) { if (!silent()) kill(child, SIGSTOP); }
void ResumeVoice(void) { if (child > 0) kill(child, SIGCONT); }

/* Stand-in for the FSShell SDK; its drive is the file FSSHELL_DRIVE names: password, serial number. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static char password[256], serial[256], mounted[2];

static int ReadDrive(void)
{
  FILE *f = fopen(getenv("FSSHELL_DRIVE") ?: "", "r");
  int read = f && fscanf(f, "%255[^\n] %255[^\n]", password, serial) == 2;
  if (f) fclose(f);
  return read;
}

int SHOpen(int h, short drive, char *pwd) { return ReadDrive() && !strcmp(password, pwd) && (*mounted = drive); }

int SHClose(int h) { int open = !!*mounted; *mounted = 0; return open; }

int SHFlushBuffers(int h) { return !!*mounted; }

int SHChangePwd(int h, short *pwd)
{
  FILE *f = *mounted ? fopen(getenv("FSSHELL_DRIVE"), "w") : NULL;
  if (!f) return 0;
  while (*pwd) fputc(*pwd++, f);
  fprintf(f, "\n%s\n", serial);
  return !fclose(f);
}

int SHGetMountedIDList(int h, char *list) { return !!strcpy(list, mounted); }

int SHFormat(int h, short *id, int quick) { return *mounted && id[0] == *mounted && !id[1]; }

int SHGetDeviceSerialNumber(int h, char *number) { return ReadDrive() && strcpy(number, serial); }

/* The Shell table, laid out as FSFuncShellSDK */
static void *shell[22] = { [1] = SHOpen, [12] = SHClose, [13] = SHFlushBuffers, [14] = SHChangePwd,
  [15] = SHGetMountedIDList, [16] = SHFormat, [18] = SHGetDeviceSerialNumber };

int DllGetClassObject(int type, int iid, void **table)
{
  if (type != 2) return 1;
  *table = shell;
  return 0;
}

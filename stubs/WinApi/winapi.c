/* Stand-in for the Windows API functions the program imports from User32.dll / user32.dll
 * (SendMessage, ExitWindowsEx), kernel32.dll (GetCurrentProcess, CloseHandle, SetLocalTime) and
 * advapi32.dll (OpenProcessToken, LookupPrivilegeValue, AdjustTokenPrivileges). It never shuts the
 * machine down nor sets its clock: each call is reported as one line "winapi: <Function> <arguments>"
 * on standard error (and appended to the file named by STUBS_REPORT_FILE when that is set), and
 * answers as Windows does. The build links it once and names it libUser32.so, libuser32.so,
 * libadvapi32.so and libkernel32.so next to the exe. */
#include <stdio.h>
#include <stdlib.h>
#include <stdarg.h>
#include <string.h>
#include <stdint.h>

static int shutdownEnabled; /* the process token's SeShutdownPrivilege; the token handle points here */

static void report(const char *format, ...)
{
	char line[512];
	va_list args;
	va_start(args, format);
	vsnprintf(line, sizeof line, format, args);
	va_end(args);
	fprintf(stderr, "winapi: %s\n", line);
	const char *path = getenv("STUBS_REPORT_FILE");
	FILE *file = path ? fopen(path, "a") : NULL;
	if (file) {
		fprintf(file, "winapi: %s\n", line);
		fclose(file);
	}
}

int SendMessage(void *hWnd, int msg, int wParam, void *lParam)
{
	report("SendMessage hWnd=0x%lx msg=0x%x wParam=%d lParam=0x%lx", (long)hWnd, msg, wParam, (long)lParam);
	return 0;
}

/* SYSTEMTIME: eight 16-bit fields, year, month, day of week, day, hour, minute, second, ms. */
int SetLocalTime(const uint16_t *time)
{
	report("SetLocalTime %04u-%02u-%02u %02u:%02u:%02u", time[0], time[1], time[3], time[4], time[5], time[6]);
	return 1;
}

void *GetCurrentProcess(void)
{
	report("GetCurrentProcess");
	return (void *)-1; /* the pseudo handle of the current process */
}

int OpenProcessToken(void *process, int access, void **token)
{
	report("OpenProcessToken process=%ld access=0x%x", (long)process, access);
	*token = &shutdownEnabled;
	return 1;
}

int CloseHandle(void *handle)
{
	report("CloseHandle handle=0x%lx", (long)handle);
	return 1;
}

int LookupPrivilegeValue(const char *system, const char *name, int64_t *luid)
{
	report("LookupPrivilegeValue system=%s name=%s", system ? system : "(local)", name);
	if (strcmp(name, "SeShutdownPrivilege") != 0)
		return 0; /* only the privilege the program asks for is known */
	*luid = 19;
	return 1;
}

/* TOKEN_PRIVILEGES with one entry, packed: count (4 bytes), LUID (8), attributes (4). */
int AdjustTokenPrivileges(int *token, int disableAll, const unsigned char *state, int length, void *previous, void *returnLength)
{
	int32_t count, attributes;
	int64_t luid;
	memcpy(&count, state, 4);
	memcpy(&luid, state + 4, 8);
	memcpy(&attributes, state + 12, 4);
	report("AdjustTokenPrivileges disableAll=%d count=%d luid=%lld attributes=0x%x", disableAll, count, (long long)luid, attributes);
	if (disableAll)
		*token = 0;
	else if (count == 1 && luid == 19)
		*token = (attributes & 2) != 0;
	return 1;
}

/* Shutting down (any flag but log off) needs SeShutdownPrivilege enabled, as on Windows. */
int ExitWindowsEx(int flags, int reason)
{
	report("ExitWindowsEx flags=%d reason=%d", flags, reason);
	return (flags & 0xB) == 0 || shutdownEnabled;
}

/* Stand-in for Internet Explorer (iexplore.exe) and for the shell's handler of the "mailto:" address
 * that Technical support starts. Mono's Process.Start runs an address as a program of that very name
 * found on PATH (it looks up xdg-open but never runs it), so the build also names a copy
 * "mailto:support@mail.example". It reports the address it was given as one line on standard error
 * (and appends it to the file named by STUBS_REPORT_FILE when that is set): "iexplore: <address>",
 * or "shell: <address>" when its own name is the address. As iexplore it then stays open like a
 * browser window until it is ended; as the mail handler it returns, having handed the address over.
 * It is native so that Process.GetProcessesByName("iexplore") lists it. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

int main(int argc, char **argv)
{
	char name[256];
	const char *slash = strrchr(argv[0], '/');
	snprintf(name, sizeof name, "%s", slash ? slash + 1 : argv[0]);
	int shell = strchr(name, ':') != NULL;
	char *extension = strstr(name, ".exe");
	if (extension && !shell)
		*extension = '\0';
	const char *path = getenv("STUBS_REPORT_FILE");
	FILE *file = path ? fopen(path, "a") : NULL;
	for (int target = 0; target < 2; target++) {
		FILE *out = target ? file : stderr;
		if (!out)
			continue;
		fprintf(out, shell ? "shell: %s" : "%s:", name);
		for (int i = 1; i < argc; i++)
			fprintf(out, " %s", argv[i]);
		fprintf(out, "\n");
	}
	if (file)
		fclose(file);
	if (!shell)
		for (;;)
			pause();
	return 0;
}

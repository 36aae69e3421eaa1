/*
 * Stand-in for the program's native Mac library iMobileDevice.dylib, of which the C# side calls
 * two functions: GetSystemMetrics (004 BBS10Util, 008 IOSUtils) and GetBerryBackupPath (010 Util,
 * called by 004 GetPacketsTask). Built by build.sh into stubs/iMobileDevice/bin/libiMobileDevice.so
 * and mapped to the DllImport name by the dllmap in App.config.
 */
#include <iconv.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define SM_DBCSENABLED 42

/* SM_DBCSENABLED: 1 when the user's locale is Chinese, Japanese or Korean; every other index 0. */
int GetSystemMetrics(int index)
{
	const char *names[] = { "LC_ALL", "LC_CTYPE", "LANG" };
	if (index != SM_DBCSENABLED)
		return 0;
	for (int i = 0; i < 3; i++) {
		const char *value = getenv(names[i]);
		if (value && *value)
			return !strncmp(value, "zh", 2) || !strncmp(value, "ja", 2) || !strncmp(value, "ko", 2);
	}
	return 0;
}

/*
 * The folder BlackBerry's desktop software keeps its backups in: ~/BlackBerry here. Handed out as
 * a BSTR the way Mono frees it on Linux (byte length, UTF-16 text, malloc'ed from the length).
 * Returns 0, or -1 when HOME is unset.
 */
int GetBerryBackupPath(uint16_t **outPath)
{
	const char *home = getenv("HOME");
	*outPath = NULL;
	if (!home)
		return -1;
	size_t len = strlen(home) + sizeof("/BlackBerry");
	char *path = malloc(len), *in = path;
	strcpy(path, home);
	strcat(path, "/BlackBerry");
	size_t inLeft = strlen(path), outLeft = inLeft * 4 + 2;
	uint32_t *bstr = calloc(1, 4 + outLeft);
	char *out = (char *)(bstr + 1);
	iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
	iconv(cd, &in, &inLeft, &out, &outLeft);
	iconv_close(cd);
	*bstr = (uint32_t)(out - (char *)(bstr + 1));
	*outPath = (uint16_t *)(bstr + 1);
	free(path);
	return 0;
}

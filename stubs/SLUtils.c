/* Stand-in for the maker's SLUtils.dll, which can't be had: DebugPrint writes one line per call,
   "module[level] msg", on standard error. */
#include <stdio.h>

void DebugPrint(int level, const char *module, const char *msg)
{
    fprintf(stderr, "%s[%d] %s\n", module, level, msg);
}

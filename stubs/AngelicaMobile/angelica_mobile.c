/* Stand-in for the phone's native library AngelicaMobile (libAngelicaMobile.so): showQuitTips
   would open the platform's quit dialog; here it says on standard output that it was asked for. */
#include <stdio.h>

void showQuitTips(void)
{
    printf("AngelicaMobile: showQuitTips: the quit dialog was asked for\n");
    fflush(stdout);
}

/* Stand-in for the daemon program that the tray program starts at launch and kills on Exit: built
 * under the name Form1 gives it (xbox.StartInfo.FileName), it only waits until it is killed. */
#include <unistd.h>

int main(void)
{
    for (;;)
        pause();
}

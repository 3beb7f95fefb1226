/* Stand-in fix for Mono 6.8's SerialPort.Open on a pseudo-terminal (LD_PRELOAD library):
 * Mono sets the modem lines through TIOCMGET / TIOCMSET / TIOCMBIS / TIOCMBIC, which a pty refuses with
 * ENOTTY. When the real call fails so, this answers success (modem lines reported off); nothing else changes.
 * Build: gcc -shared -fPIC -o Pty_Shim.so Pty_Shim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (real_ioctl == 0)
    {
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    }
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
        {
            *(int *)arg = 0;
        }
        return 0;
    }
    return result;
}

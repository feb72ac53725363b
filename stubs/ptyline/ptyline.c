/*
 * Stand-in for a serial line's modem control on a pseudo-terminal (LD_PRELOAD library).
 *
 * Mono's SerialPort reads and sets the modem lines (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC) when it
 * opens a port. A pseudo-terminal has no modem lines and answers those requests with ENOTTY, so
 * SerialPort.Open throws. Preloaded, this library answers them as a serial line with no modem
 * signals; every other request goes to the real ioctl unchanged.
 *
 * Build: gcc -shared -fPIC -o libptyline.so ptyline.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result, saved = errno;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        errno = saved;
        return 0;
    }
    return result;
}

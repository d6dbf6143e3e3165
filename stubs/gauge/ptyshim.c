/* Stand-in for the modem-control lines of a real FTDI serial port.
 * mono's SerialPort sets DTR/RTS with ioctls that a pty refuses (ENOTTY), so it cannot
 * open the socat ptys of stubs/gauge. Loaded with LD_PRELOAD, this wraps ioctl and turns a
 * failed TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC into success (TIOCMGET reports no lines set).
 * Every other ioctl goes to the real one unchanged. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int r;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    r = real_ioctl(fd, request, arg);
    if (r == -1 && (request == TIOCMGET || request == TIOCMSET ||
                    request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        errno = 0;
        return 0;
    }
    return r;
}

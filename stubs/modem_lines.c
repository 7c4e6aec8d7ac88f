/*
 * Stand-in for the modem lines of a serial port, for pseudo-terminals only (LD_PRELOAD).
 * Mono's SerialPort sets DTR/RTS with TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC, which a
 * pseudo-terminal lacks, so Open fails. Where the real ioctl refuses one of those four on a
 * pseudo-terminal, this lets it succeed with no lines set; every other call goes through.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, arg);
    int modem_request = request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC;
    const char *name = result == -1 && modem_request ? ttyname(fd) : NULL;
    if (name && strncmp(name, "/dev/pts/", 9) == 0) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        errno = 0;
        return 0;
    }
    return result;
}

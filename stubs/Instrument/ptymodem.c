/*
 * Modem lines for a pseudo-terminal, for the instrument stand-in (sokkia.py). A pseudo-terminal
 * has no DTR, RTS, CTS, DSR or CD; Mono's SerialPort sets DTR and RTS when it opens a port and
 * gives up when the kernel refuses. Preloaded into the program's process, this answers those
 * requests on a terminal as a three-wire null-modem cable would: the lines the program sets are
 * taken, and the lines it reads are on. Every other request goes to the C library unchanged.
 * Build: gcc -shared -fPIC -o ptymodem.so ptymodem.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int rc;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!next_ioctl)
        next_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    rc = next_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY && isatty(fd))
    {
        if (request == TIOCMGET)
        {
            *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CAR;
            return 0;
        }
        if (request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
            return 0;
    }
    return rc;
}

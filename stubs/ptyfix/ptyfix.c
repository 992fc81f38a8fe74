/*
 * ptyfix: LD_PRELOAD library for tests only. It stands in for the modem-control lines of a real
 * serial port (a UART) when the "serial port" is a pseudo-terminal, e.g. the pty that socat
 * links as /dev/ttyUSB0 for the stand-in unit.
 *
 * A pty has no modem-control lines, so TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC fail there with
 * ENOTTY ("Inappropriate ioctl for device"), and Mono's SerialPort.Open (libMonoPosixHelper sets
 * RTS and DTR through these calls) fails. On a pty slave this library answers those four
 * requests as a UART would, from a per-fd line state: DTR and RTS as last set (both on after
 * open), and CTS, DSR and CD on (the far end is present). Every other request, and every fd
 * that is not a pty slave, goes to the real ioctl.
 *
 * On that first use since open it also drops the pty's pending input, as a UART's input starts
 * empty when the port is opened: socat holds the slave open, so the pty would otherwise keep
 * what the unit sent while the program's port was closed, and hand it to the next open.
 *
 * Build: gcc -shared -fPIC -O2 -o ptyfix.so ptyfix.c -ldl
 * Use:   LD_PRELOAD=/path/ptyfix.so mono Program.exe
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>
#include <unistd.h>

#define MAX_FD 4096
#define OUT_LINES (TIOCM_DTR | TIOCM_RTS)
#define IN_LINES (TIOCM_CTS | TIOCM_DSR | TIOCM_CAR)

static int lines[MAX_FD];          /* output line state per fd */
static dev_t line_dev[MAX_FD];     /* device the state belongs to; 0 = none yet */

static int (*real_ioctl)(int, unsigned long, ...);
static int (*real_close)(int);

/* Unix98 pty slaves (/dev/pts/N) have majors 136..143. */
static int pty_slave(int fd, dev_t *dev)
{
    struct stat st;
    if (fd < 0 || fd >= MAX_FD || fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode))
        return 0;
    *dev = st.st_rdev;
    return major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    va_list ap;
    void *arg;
    dev_t dev;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    if ((request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)
        && pty_slave(fd, &dev)) {
        int *bits = (int *)arg;
        if (!bits) {
            errno = EFAULT;
            return -1;
        }
        if (line_dev[fd] != dev) {  /* first use since open: DTR and RTS are raised on open */
            line_dev[fd] = dev;
            lines[fd] = OUT_LINES;
            tcflush(fd, TCIFLUSH);  /* what the unit sent while the port was closed is gone */
        }
        switch (request) {
        case TIOCMGET: *bits = lines[fd] | IN_LINES; break;
        case TIOCMSET: lines[fd] = *bits & OUT_LINES; break;
        case TIOCMBIS: lines[fd] |= *bits & OUT_LINES; break;
        case TIOCMBIC: lines[fd] &= ~(*bits & OUT_LINES); break;
        }
        return 0;
    }
    return real_ioctl(fd, request, arg);
}

/* A closed fd forgets its line state, so the next open starts as a fresh port. */
int close(int fd)
{
    if (!real_close)
        real_close = (int (*)(int))dlsym(RTLD_NEXT, "close");
    if (fd >= 0 && fd < MAX_FD)
        line_dev[fd] = 0;
    return real_close(fd);
}

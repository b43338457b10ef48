/*
 * Stand-in for a serial port's modem lines, for LD_PRELOAD: on a pseudo-terminal the modem-line
 * ioctls (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC) fail with ENOTTY, and Mono's SerialPort.Open
 * fails with them. Here those four succeed on a pseudo-terminal, TIOCMGET reporting no line set;
 * every other call passes through unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

/* Linux numbers pseudo-terminal slaves with majors 136 to 143. */
static int is_pseudo_terminal(int fd)
{
	struct stat st;
	return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list args;
	void *arg;

	va_start(args, request);
	arg = va_arg(args, void *);
	va_end(args);

	if(!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

	int result = real_ioctl(fd, request, arg);
	if(result == -1 && errno == ENOTTY && is_pseudo_terminal(fd)) {
		switch(request) {
			case TIOCMGET:
				*(int *)arg = 0;
				return 0;
			case TIOCMSET:
			case TIOCMBIS:
			case TIOCMBIC:
				return 0;
		}
	}
	return result;
}

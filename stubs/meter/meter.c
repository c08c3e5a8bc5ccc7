/*
 * Stand-in for a prepaid meter behind an optical probe, as Optical_1107 talks to it: the
 * IEC 62056-21 mode C sign-on, then the data readout or the meter's binary packets.
 *
 * It opens a pseudo-terminal, prints the path of its slave side (the COM port to open) on
 * stdout, and serves sessions on it until killed. A client opening that port with Mono's
 * SerialPort needs libptymodem.so preloaded (ptymodem.c). There is no baud rate on a
 * pseudo-terminal: the meter keeps reading across the switch after the option select.
 *
 * Its data are files in the PRIROVIO_DEVICE folder (see stubs/native/device.h), read afresh for
 * each session:
 *   meter         meter id, decimal, up to 9 digits; no file: no meter at the probe (no answer)
 *   meter.endian  the endian byte of the new data list, decimal: 0 big endian (17 load survey
 *                 records a packet), anything else little endian (34); default 1
 *   readout       the data readout (mode ReadOnly), one "code(value*unit)" line after another
 *   records.N     the records a data request of type N (3 to 15) is answered with: one record a
 *                 line, in hex; the new data list counts the lines of records.6 to records.10
 *   commands      appended by the meter: each command it accepted (the block after the operator
 *                 id of a type 1 packet), one line of hex
 *
 * Sign-on "/?!" CR LF: "/SEE5" (9600 baud), the 9-digit id, CR LF. Option select ACK '0' '5' Y
 * CR LF: Y '1' (ReadOnly) gets the readout, STX lines '!' CR LF ETX BCC, which ends the session;
 * Y '0' or '2' gets the 53-byte new data list (type 30: the endian byte, the machine's date and
 * time, the record counts, the meter id as serial number; the rest zero), then the
 * binary packets, STX len(2, LE) type payload '!' CR LF ETX BCC: type 0 ends the session;
 * type 2, authentication with the meter id (meter's order) and the date of the new data list, and then
 * type 1, commands, get ACK 'A' CR LF; a data request gets a reply of its own type with its
 * records: all for types 3-5; for 6-10 the next batch (31, 24, 20, 34 or 17, 34 records); for
 * 11-15 the index and count it carries. A packet with a bad frame, BCC, length or type, a
 * command before authentication, or a wrong id or date gets ACK 'R' CR LF.
 */
#define _GNU_SOURCE
#include "../native/device.h"
#include <fcntl.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

static int fd;
static unsigned char pkt[65536 + 8];

/* Next byte from the probe, or -1 after wait ms without one (wait < 0: no limit). */
static int get(int wait)
{
    struct pollfd p = { fd, POLLIN, 0 };
    unsigned char c;
    if (poll(&p, 1, wait) <= 0 || read(fd, &c, 1) != 1)
        return -1;
    return c;
}

static void put(const void *buf, int len)
{
    for (int n; len > 0; buf = (const char *)buf + n, len -= n)
        if ((n = (int)write(fd, buf, len)) <= 0)
            return;
}

/* Sends STX block '!' CR LF ETX BCC. */
static void frame(unsigned char *block, int len)
{
    unsigned char bcc = 0, out[sizeof pkt];
    out[0] = 2;
    memcpy(out + 1, block, len);
    memcpy(out + 1 + len, "!\r\n\3", 4);
    for (int i = 1; i < len + 5; i++)
        bcc ^= out[i];
    out[len + 5] = bcc & 0x7f;
    put(out, len + 6);
}

/* Records of records.N from line first on, at most count; their bytes go to out. */
static int records(int type, int first, int count, unsigned char *out, int max)
{
    char name[16], line[4096];
    int n = 0, len = 0, skip;
    snprintf(name, sizeof name, "records.%d", type);
    const char *path = dev_path(name);
    FILE *f = path ? fopen(path, "r") : NULL;
    while (f && fgets(line, sizeof line, f)) {
        if (strspn(line, " \t\r\n") == strlen(line) || n++ < first || count-- <= 0)
            continue;
        for (char *p = line; p[strspn(p, " \t")] && len < max; len++)
            if (sscanf(p, " %2hhx%n", out + len, &skip) != 1)
                break;
            else
                p += skip;
    }
    if (f)
        fclose(f);
    return out ? len : n;
}

static void reply(char status)
{
    unsigned char r[4] = { 6, (unsigned char)status, '\r', '\n' };
    put(r, 4);
}

static void store(unsigned char *p, int len, unsigned v, int little)
{
    for (int i = 0; i < len; i++)
        p[little ? i : len - 1 - i] = (unsigned char)(v >> 8 * i);
}

int main(void)
{
    int slave;
    if ((fd = posix_openpt(O_RDWR | O_NOCTTY)) < 0 || grantpt(fd) || unlockpt(fd))
        return perror("posix_openpt"), 1;
    /* Holding the slave open keeps the port usable between sessions; raw, so nothing echoes. */
    struct termios t;
    if ((slave = open(ptsname(fd), O_RDWR | O_NOCTTY)) < 0 || tcgetattr(slave, &t))
        return perror("ptsname"), 1;
    cfmakeraw(&t);
    tcsetattr(slave, TCSANOW, &t);
    printf("%s\n", ptsname(fd));
    fflush(stdout);

    enum { IDLE, SIGNED_ON, BINARY } state = IDLE;
    char text[64];
    long id = 0;
    int little = 1, authed = 0, cursor[16] = { 0 };
    unsigned char date[3] = { 0 };
    for (int c; (c = get(-1)) >= 0;) {
        int n = 0;
        if (c == '/') {                          /* sign-on */
            text[n++] = (char)c;
            while (n < 5 && (c = get(1000)) >= 0)
                text[n++] = (char)c;
            if (n < 5 || memcmp(text, "/?!\r\n", 5))
                continue;
            state = IDLE;
            tcflush(slave, TCIFLUSH);            /* what the probe left unread is gone */
            if (dev_text("meter", text, sizeof text) < 0)
                continue;
            id = atol(text);
            snprintf(text, sizeof text, "/SEE5%09ld\r\n", id);
            put(text, 16);
            state = SIGNED_ON;
        } else if (c == 6) {                     /* option select */
            text[n++] = (char)c;
            while (n < 6 && (c = get(1000)) >= 0)
                text[n++] = (char)c;
            if (state != SIGNED_ON || n < 6 || memcmp(text + 1, "05", 2) || memcmp(text + 4, "\r\n", 2))
                continue;
            state = IDLE;
            if (text[3] == '1') {
                static unsigned char block[65536];
                char line[4096];
                int len = 0;
                const char *path = dev_path("readout");
                FILE *f = path ? fopen(path, "r") : NULL;
                while (f && fgets(line, sizeof line, f) && len < (int)sizeof block - 4100) {
                    line[strcspn(line, "\r\n")] = 0;
                    if (*line)
                        len += sprintf((char *)block + len, "%s\r\n", line);
                }
                if (f)
                    fclose(f);
                frame(block, len);
            } else if (text[3] == '0' || text[3] == '2') {
                unsigned char b[47] = { 47, 0, 30 };
                time_t now = time(NULL);
                struct tm *tm = localtime(&now);
                little = dev_text("meter.endian", text, sizeof text) < 0 || atoi(text) != 0;
                b[3] = (unsigned char)little;
                b[4] = (unsigned char)tm->tm_min;
                b[5] = (unsigned char)tm->tm_hour;
                b[6] = date[0] = (unsigned char)tm->tm_mday;
                b[7] = date[1] = (unsigned char)(tm->tm_mon + 1);
                b[8] = date[2] = (unsigned char)(tm->tm_year - 100);
                b[24] = (unsigned char)little;   /* metering features, bit 0: 34 records a packet */
                b[36] = (unsigned char)records(6, 0, 0, NULL, 0);
                store(b + 37, 2, (unsigned)records(7, 0, 0, NULL, 0), little);
                b[39] = (unsigned char)records(8, 0, 0, NULL, 0);
                store(b + 40, 2, (unsigned)records(9, 0, 0, NULL, 0), little);
                b[42] = (unsigned char)records(10, 0, 0, NULL, 0);
                store(b + 43, 4, (unsigned)id, little);
                frame(b, 47);
                state = BINARY;
                authed = 0;
                memset(cursor, 0, sizeof cursor);
            }
        } else if (c == 2) {                     /* binary packet */
            int ok = (c = get(1000)) >= 0 && (pkt[0] = (unsigned char)c, (c = get(1000)) >= 0);
            pkt[1] = (unsigned char)c;
            int len = pkt[0] | pkt[1] << 8, type = -1;
            unsigned char bcc = 0;
            ok = ok && len >= 3 && len <= 65536;
            for (n = 2; ok && n < len + 5 && (c = get(1000)) >= 0; n++)
                pkt[n] = (unsigned char)c;
            ok = ok && n == len + 5 && !memcmp(pkt + len, "!\r\n\3", 4);
            for (int i = 0; ok && i < len + 4; i++)
                bcc ^= pkt[i];
            if (ok && (bcc & 0x7f) == pkt[len + 4])
                type = pkt[2];
            if (state != BINARY) {
                if (type == 0)
                    state = IDLE;
            } else if (type == 0) {
                state = IDLE;
            } else if (type == 2 && len == 14) {
                unsigned got = little ? pkt[3] | pkt[4] << 8 | pkt[5] << 16 | (unsigned)pkt[6] << 24
                                      : (unsigned)pkt[3] << 24 | pkt[4] << 16 | pkt[5] << 8 | pkt[6];
                authed = got == (unsigned)id && !memcmp(pkt + 11, date, 3);
                reply(authed ? 'A' : 'R');
            } else if (type == 1 && len > 5 && authed) {
                const char *path = dev_path("commands");
                FILE *f = path ? fopen(path, "a") : NULL;
                for (int i = 5; f && i < len; i++)
                    fprintf(f, "%02X", pkt[i]);
                int done = f && fputc('\n', f) != EOF;
                reply(f && fclose(f) == 0 && done ? 'A' : 'R');
            } else if (type >= 3 && type <= 15 && len == (type >= 11 ? 7 : 3)) {
                static const int batch[] = { 31, 24, 20, 34, 34 };
                int first = 0, count = 65536;
                if (type >= 11) {                /* index and count in the meter's byte order */
                    first = little ? pkt[3] | pkt[4] << 8 : pkt[3] << 8 | pkt[4];
                    count = little ? pkt[5] | pkt[6] << 8 : pkt[5] << 8 | pkt[6];
                } else if (type >= 6) {
                    first = cursor[type];
                    count = type == 9 && !little ? 17 : batch[type - 6];
                    cursor[type] += count;
                }
                pkt[2] = (unsigned char)type;
                len = 3 + records(type, first, count, pkt + 3, 65533);
                store(pkt, 2, (unsigned)len, 1);
                frame(pkt, len);
            } else {
                reply('R');
            }
        }
    }
    return 0;
}

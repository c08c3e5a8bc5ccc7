/*
 * Memory-card commands over the PC/SC stand-in, shared by the memory-card library stand-ins
 * (MCSCM.DLL.c, scardsyn.c). They reach the memory card of the PC/SC reader (winscard.c: 1K,
 * error counter at 0x3FD, PIN at 0x3FE-0x3FF) through a connection of libwinscard.so, the one
 * beside the library, with the reader's memory-card commands (FF B0 read, FF D0 write, FF 20
 * present the PIN, FF D2 change it); so the card, and the PIN presented on a connection, are
 * winscard's.
 */
#ifndef PRIROVIO_PCSC_MEMCARD_H
#define PRIROVIO_PCSC_MEMCARD_H

#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>

enum { MEM_OK = 0, MEM_FAILED = -1, MEM_RANGE = -2, MEM_PIN_NEEDED = -3, MEM_PIN_WRONG = -4, MEM_LOCKED = -5 };

/* A function of libwinscard.so, found beside this library; NULL when it is not there. */
static void *pcsc(const char *name)
{
    static void *lib;
    Dl_info self;
    char path[4096];
    if (!lib && dladdr((void *)pcsc, &self) && self.dli_fname) {
        snprintf(path, sizeof path, "%s", self.dli_fname);
        char *slash = strrchr(path, '/');
        snprintf(slash ? slash + 1 : path, sizeof path - (slash ? slash + 1 - path : 0), "libwinscard.so");
        lib = dlopen(path, RTLD_NOW);
    }
    return lib ? dlsym(lib, name) : NULL;
}

/* Sends one command on the connection; the status word, or -1 when it cannot be sent. The reply's
   data goes to data. */
static int pcsc_command(uint32_t card, const unsigned char *apdu, int len, unsigned char *data)
{
    int32_t (*transmit)(uint32_t, const void *, const unsigned char *, uint32_t, void *, unsigned char *, uint32_t *) = pcsc("SCardTransmit");
    uint32_t pci[2] = {1, 8}, n = 300;
    unsigned char reply[300];
    if (!transmit || transmit(card, pci, apdu, len, NULL, reply, &n) != 0 || n < 2)
        return -1;
    if (data)
        memcpy(data, reply, n - 2);
    return reply[n - 2] << 8 | reply[n - 1];
}

static int memory_status(int sw)
{
    return sw == 0x9000 ? MEM_OK : sw == 0x6A82 ? MEM_RANGE : sw == 0x6982 ? MEM_PIN_NEEDED : MEM_FAILED;
}

/* Reads (data NULL: into buf) or writes len bytes at address, at most 255 a command. */
static int memory_rw(uint32_t card, long address, unsigned char *buf, const unsigned char *data, long len)
{
    for (long done = 0; done < len;) {
        int n = len - done > 255 ? 255 : (int)(len - done);
        unsigned char apdu[260] = {0xFF, data ? 0xD0 : 0xB0, (unsigned char)((address + done) >> 8), (unsigned char)(address + done), (unsigned char)n};
        if (data)
            memcpy(apdu + 5, data + done, n);
        int status = memory_status(pcsc_command(card, apdu, data ? 5 + n : 5, data ? NULL : buf + done));
        if (status != MEM_OK)
            return status;
        done += n;
    }
    return MEM_OK;
}

/* Presents the two-byte PIN: MEM_OK, MEM_PIN_WRONG (tries left) or MEM_LOCKED (none left). */
static int memory_verify(uint32_t card, const unsigned char *pin, int len)
{
    unsigned char apdu[7] = {0xFF, 0x20, 0x00, 0x00, 0x02};
    if (len != 2)
        return MEM_FAILED;
    memcpy(apdu + 5, pin, 2);
    int sw = pcsc_command(card, apdu, 7, NULL);
    return sw == 0x90FF ? MEM_OK : sw == 0x9000 ? MEM_LOCKED : (sw >> 8) == 0x90 ? MEM_PIN_WRONG : MEM_FAILED;
}

/* Presents the old PIN, then writes the new one. */
static int memory_change_pin(uint32_t card, const unsigned char *old_pin, int old_len, const unsigned char *new_pin, int new_len)
{
    unsigned char apdu[7] = {0xFF, 0xD2, 0x03, 0xFE, 0x02};
    int status = memory_verify(card, old_pin, old_len);
    if (status != MEM_OK || new_len != 2)
        return status != MEM_OK ? status : MEM_FAILED;
    memcpy(apdu + 5, new_pin, 2);
    return memory_status(pcsc_command(card, apdu, 7, NULL));
}

#endif

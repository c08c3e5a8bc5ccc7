/*
 * Stand-in for winscard.dll (PC/SC): readers, one with the card of the PRIROVIO_DEVICE folder,
 * answering the commands the readers send on the card's memory (device.h: reader, atr, memory,
 * uid). Windows ABI: DWORDs, results and handles are 32-bit. Exports the calls the code makes:
 * SCardEstablishContext, SCardReleaseContext, SCardListReadersA, SCardGetStatusChangeA,
 * SCardConnectA, SCardDisconnect, SCardTransmit, SCardGetAttrib (the card's ATR).
 *
 * The readers: `reader`, one name a line (no file: no reader); the card is in the last one.
 * The card: `atr` (no file: no card; empty: a mute card). The size of `memory` is the card's
 * size. What the card is follows from its ATR:
 *   Mifare Classic  a PC/SC storage-card ATR (3B 8F 80 01 80 4F 0C A0 00 00 03 06 ..) for
 *                   ISO 14443 A part 3 (byte 12 = 03): `memory` holds the blocks, 16 bytes each
 *                   (1K: 64 blocks, sectors of 4; 4K: then sectors of 16 from block 128); each
 *                   sector's last block is its trailer: key A (6 bytes), access bits (4), key B (6).
 *                   Access bits are not applied; key A reads as zeros; block 0 is read-only.
 *   memory card     any other ATR: `memory` byte after byte (1K, SLE4428-like): error counter at
 *                   0x3FD (FF: 8 tries left, 00: locked), PIN at 0x3FE-0x3FF. Writes need the PIN
 *                   presented on the same connection.
 *   ISO 7816        commands of class 00 see a card whose one transparent EF is `memory`; further
 *                   file `files`: the names 00 A4 selects besides the MF 3F00 (hex, one a line).
 *
 * Commands and replies (status words as PC/SC part 3 and ISO 7816-4 give them):
 *   FF CA 00 00 Le            the uid
 *   FF 82 P1 P2 06 key        load key: one key held per connection, whatever its number
 *   FF 86 00 00 05 01 00 blk type nr   authenticate blk's sector with the loaded key as key A (60)
 *                             or B (61): 90 00, or 63 00 when it is not the sector's key
 *   FF B0 00 blk Le, FF D6 00 blk Lc data   Mifare: read / write blocks (16 bytes each) of the
 *                             authenticated sector, else 69 82
 *   FF B3 00 sec Le, FF D7 00 sec Lc data   Mifare: read the sector / write from its first block,
 *                             authenticating with the loaded key A first
 *   FF B0 hi lo Le, FF D0 hi lo Lc data     memory card: read / write bytes
 *   FF 20 00 00 02 pin        memory card: present the PIN: 90 and the error counter (FF: right)
 *   FF D2 hi lo 02 pin        memory card: change the PIN (written at hi lo, 03 FE)
 *   FF AB 01 01 Lc cmd ..     memory card frames: 0E hi lo n read, 33 hi lo data write, 20 pin;
 *                             a write answers 90 and the error counter, as a PIN check does
 *   00 A4 P1 P2 Lc name, 00 B0 P1 P2 Le, 00 D6 P1 P2 Lc data   ISO select, read / update binary
 */
#include "device.h"
#include <pthread.h>
#include <stdio.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>

typedef int32_t LONG;
typedef uint32_t DWORD;

#define SCARD_E_INVALID_HANDLE 0x80100003
#define SCARD_E_INVALID_PARAMETER 0x80100004
#define SCARD_E_NO_MEMORY 0x80100006
#define SCARD_E_INSUFFICIENT_BUFFER 0x80100008
#define SCARD_E_UNKNOWN_READER 0x80100009
#define SCARD_E_TIMEOUT 0x8010000A
#define SCARD_E_NO_SMARTCARD 0x8010000C
#define SCARD_E_PROTOCOL_MISMATCH 0x8010000F
#define SCARD_E_UNSUPPORTED_FEATURE 0x80100022
#define SCARD_E_NO_READERS_AVAILABLE 0x8010002E
#define SCARD_W_REMOVED_CARD 0x80100069
#define SCARD_ATTR_ATR_STRING 0x00090303

#define STATE_IGNORE 0x1
#define STATE_CHANGED 0x2
#define STATE_UNKNOWN 0x4
#define STATE_EMPTY 0x10
#define STATE_PRESENT 0x20
#define STATE_EXCLUSIVE 0x80
#define STATE_INUSE 0x100
#define STATE_MUTE 0x200

typedef struct {
    const char *szReader;
    void *pvUserData;
    DWORD dwCurrentState, dwEventState, cbAtr;
    unsigned char rgbAtr[36];
} SCARD_READERSTATEA;

typedef struct {
    DWORD dwProtocol, cbPciLength;
} SCARD_IO_REQUEST;

#define CONTEXTS 65536
#define CONNECTIONS 256
#define CONTEXT_BASE 0x10000
#define CARD_BASE 0x20000

/* One connection to the card: what the reader holds for it. */
typedef struct {
    int used, exclusive, key_loaded, sector, pin_ok, ef;
    unsigned char key[6];
} connection;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static unsigned char contexts[CONTEXTS];
static connection conns[CONNECTIONS];
static unsigned char mem[65536];
static int mem_size;

static int context_ok(DWORD ctx)
{
    return ctx >= CONTEXT_BASE && ctx < CONTEXT_BASE + CONTEXTS && contexts[ctx - CONTEXT_BASE];
}

static connection *conn_of(DWORD card)
{
    return card > CARD_BASE && card <= CARD_BASE + CONNECTIONS && conns[card - CARD_BASE - 1].used ? &conns[card - CARD_BASE - 1] : NULL;
}

/* The names in `reader`, one a line, as a multi-string (each name and a zero, then a zero) into
   list[1100]; its size, 1 when there is none. last[256] gets the last name, the reader that
   holds the card. */
static int reader_names(char *list, char *last)
{
    char text[1024], *rest = NULL;
    int n = dev_read("reader", (unsigned char *)text, sizeof text - 1), size = 0;
    text[n < 0 ? 0 : n] = *last = 0;
    for (char *line = strtok_r(text, "\r\n", &rest); line; line = strtok_r(NULL, "\r\n", &rest)) {
        snprintf(last, 256, "%s", line);
        size += sprintf(list + size, "%s", last) + 1;
    }
    list[size] = 0;
    return size + 1;
}

/* The name of the reader that holds the card into name[256]; its length, or less when none. */
static int card_reader(char *name)
{
    char list[1100];
    reader_names(list, name);
    return (int)strlen(name);
}

/* The reader's state for a reader name, with the card's ATR. */
static DWORD reader_state(const char *name, unsigned char *atr, DWORD *atr_len)
{
    char reader[256];
    *atr_len = 0;
    if (!name || card_reader(reader) <= 0 || strcmp(reader, name) != 0)
        return STATE_UNKNOWN;
    int n = dev_hex("atr", atr, 36);
    if (n < 0)
        return STATE_EMPTY;
    *atr_len = n;
    DWORD state = STATE_PRESENT | (n == 0 ? STATE_MUTE : 0);
    for (int i = 0; i < CONNECTIONS; i++)
        if (conns[i].used)
            state |= conns[i].exclusive ? STATE_EXCLUSIVE : STATE_INUSE;
    return state;
}

LONG SCardEstablishContext(DWORD scope, const void *reserved1, const void *reserved2, DWORD *context)
{
    LONG result = SCARD_E_NO_MEMORY;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < CONTEXTS; i++)
        if (!contexts[i]) {
            contexts[i] = 1;
            *context = CONTEXT_BASE + i;
            result = 0;
            break;
        }
    pthread_mutex_unlock(&lock);
    return result;
}

LONG SCardReleaseContext(DWORD context)
{
    pthread_mutex_lock(&lock);
    int ok = context_ok(context);
    if (ok)
        contexts[context - CONTEXT_BASE] = 0;
    pthread_mutex_unlock(&lock);
    return ok ? 0 : (LONG)SCARD_E_INVALID_HANDLE;
}

/* The readers as a multi-string: names, zeros, zero. A null buffer asks for the size. */
LONG SCardListReadersA(DWORD context, const char *groups, char *readers, DWORD *length)
{
    char name[1100], last[256];
    LONG result = 0;
    pthread_mutex_lock(&lock);
    int n = reader_names(name, last) - 2;
    if (context && !context_ok(context))
        result = SCARD_E_INVALID_HANDLE;
    else if (n <= 0)
        result = SCARD_E_NO_READERS_AVAILABLE;
    else if (readers && *length < (DWORD)n + 2)
        result = SCARD_E_INSUFFICIENT_BUFFER;
    else if (readers) {
        memcpy(readers, name, n + 1);
        readers[n + 1] = 0;
    }
    if (n > 0 && (result == 0 || result == (LONG)SCARD_E_INSUFFICIENT_BUFFER))
        *length = n + 2;
    pthread_mutex_unlock(&lock);
    return result;
}

/* Returns as soon as a reader's state differs from the one the caller knows, else at timeout. */
LONG SCardGetStatusChangeA(DWORD context, DWORD timeout, SCARD_READERSTATEA *states, DWORD count)
{
    for (DWORD waited = 0;; waited += 10) {
        int changed = 0, ok;
        pthread_mutex_lock(&lock);
        ok = context_ok(context);
        for (DWORD i = 0; ok && i < count; i++) {
            if (states[i].dwCurrentState & STATE_IGNORE)
                continue;
            DWORD state = reader_state(states[i].szReader, states[i].rgbAtr, &states[i].cbAtr);
            if (state != (states[i].dwCurrentState & ~(DWORD)STATE_CHANGED)) {
                state |= STATE_CHANGED;
                changed = 1;
            }
            states[i].dwEventState = state;
        }
        pthread_mutex_unlock(&lock);
        if (!ok)
            return SCARD_E_INVALID_HANDLE;
        if (changed)
            return 0;
        if (timeout != 0xFFFFFFFF && waited >= timeout)
            return SCARD_E_TIMEOUT;
        usleep(10000);
    }
}

LONG SCardConnectA(DWORD context, const char *reader, DWORD share, DWORD protocols, DWORD *card, DWORD *active)
{
    unsigned char atr[36];
    DWORD atr_len;
    LONG result = SCARD_E_NO_MEMORY;
    pthread_mutex_lock(&lock);
    DWORD state = reader_state(reader, atr, &atr_len);
    if (!context_ok(context))
        result = SCARD_E_INVALID_HANDLE;
    else if (state & STATE_UNKNOWN)
        result = SCARD_E_UNKNOWN_READER;
    else if (!(state & STATE_PRESENT))
        result = SCARD_E_NO_SMARTCARD;
    else if (!(protocols & 3))
        result = SCARD_E_PROTOCOL_MISMATCH;
    else
        for (int i = 0; i < CONNECTIONS; i++)
            if (!conns[i].used) {
                memset(&conns[i], 0, sizeof conns[i]);
                conns[i].used = 1;
                conns[i].exclusive = share == 1;
                conns[i].sector = -1;
                *card = CARD_BASE + i + 1;
                *active = protocols & 2 ? 2 : 1;
                result = 0;
                break;
            }
    pthread_mutex_unlock(&lock);
    return result;
}

LONG SCardDisconnect(DWORD card, DWORD disposition)
{
    pthread_mutex_lock(&lock);
    connection *c = conn_of(card);
    if (c)
        c->used = 0;
    pthread_mutex_unlock(&lock);
    return c ? 0 : (LONG)SCARD_E_INVALID_HANDLE;
}

/* ---- the card ---- */

static int sw(unsigned char *out, int n, int sw1, int sw2)
{
    out[n] = (unsigned char)sw1;
    out[n + 1] = (unsigned char)sw2;
    return n + 2;
}

static int is_mifare(void)
{
    static const unsigned char head[] = {0x3B, 0x8F, 0x80, 0x01, 0x80, 0x4F, 0x0C, 0xA0, 0x00, 0x00, 0x03, 0x06, 0x03};
    unsigned char atr[36];
    return dev_hex("atr", atr, 36) >= 15 && memcmp(atr, head, sizeof head) == 0;
}

static int sector_of(int block) { return block < 128 ? block / 4 : 32 + (block - 128) / 16; }
static int first_block(int sector) { return sector < 32 ? sector * 4 : 128 + (sector - 32) * 16; }
static int blocks_in(int sector) { return sector < 32 ? 4 : 16; }

/* Authenticates the sector with the loaded key, as key A (0x60) or key B (0x61). */
static int mifare_auth(connection *c, int sector, int type)
{
    int trailer = first_block(sector) + blocks_in(sector) - 1;
    c->sector = -1;
    if (c->key_loaded && (trailer + 1) * 16 <= mem_size && (type == 0x60 || type == 0x61)
        && memcmp(mem + trailer * 16 + (type == 0x60 ? 0 : 10), c->key, 6) == 0)
        c->sector = sector;
    return c->sector == sector;
}

/* Reads or writes len bytes from a block; every block must be in the authenticated sector. */
static int mifare_rw(connection *c, int block, int len, const unsigned char *data, unsigned char *out)
{
    if (len == 0 || len % 16 != 0)
        return data ? sw(out, 0, 0x67, 0x00) : sw(out, 0, 0x6C, 0x10);
    int blocks = len / 16;
    if ((block + blocks) * 16 > mem_size)
        return sw(out, 0, 0x6A, 0x82);
    if (c->sector < 0 || sector_of(block) != c->sector || sector_of(block + blocks - 1) != c->sector)
        return sw(out, 0, 0x69, 0x82);
    if (data) {
        if (block == 0)
            return sw(out, 0, 0x69, 0x86);
        dev_mem_write("memory", block * 16L, data, len);
        return sw(out, 0, 0x90, 0x00);
    }
    memcpy(out, mem + block * 16, len);
    for (int b = block; b < block + blocks; b++)
        if (b == first_block(sector_of(b)) + blocks_in(sector_of(b)) - 1)
            memset(out + (b - block) * 16, 0, 6);
    return sw(out, len, 0x90, 0x00);
}

static int memory_rw(connection *c, int address, int len, const unsigned char *data, unsigned char *out)
{
    if (address + len > mem_size)
        return sw(out, 0, 0x6A, 0x82);
    if (data && !c->pin_ok)
        return sw(out, 0, 0x69, 0x82);
    if (data) {
        dev_mem_write("memory", address, data, len);
        return sw(out, 0, 0x90, 0x00);
    }
    memcpy(out, mem + address, len);
    return sw(out, len, 0x90, 0x00);
}

/* Presents the PIN: a right one restores the error counter, a wrong one clears one of its bits. */
static int memory_verify(connection *c, const unsigned char *pin, int len, unsigned char *out)
{
    if (len != 2)
        return sw(out, 0, 0x67, 0x00);
    if (mem_size < 0x400)
        return sw(out, 0, 0x6A, 0x82);
    unsigned char counter = mem[0x3FD];
    c->pin_ok = counter != 0 && memcmp(mem + 0x3FE, pin, 2) == 0;
    counter = c->pin_ok ? 0xFF : counter & (counter - 1);
    dev_mem_write("memory", 0x3FD, &counter, 1);
    return sw(out, 0, 0x90, counter);
}

/* Whether name (hex bytes) is the MF or a line of `files`. */
static int iso_file(const unsigned char *name, int len)
{
    char text[4096];
    int n = dev_read("files", (unsigned char *)text, sizeof text - 1);
    if (len == 2 && name[0] == 0x3F && name[1] == 0x00)
        return 1;
    text[n < 0 ? 0 : n] = 0;
    for (char *line = text; *line;) {
        unsigned char bytes[64];
        int count = 0, high = -1;
        for (; *line && *line != '\n'; line++) {
            char h = *line;
            int digit = h >= '0' && h <= '9' ? h - '0' : (h | 0x20) >= 'a' && (h | 0x20) <= 'f' ? (h | 0x20) - 'a' + 10 : -1;
            if (digit < 0 || count == (int)sizeof bytes)
                continue;
            if (high < 0)
                high = digit;
            else {
                bytes[count++] = (unsigned char)(high << 4 | digit);
                high = -1;
            }
        }
        if (count == len && memcmp(bytes, name, len) == 0)
            return 1;
        if (*line)
            line++;
    }
    return 0;
}

static int iso_command(connection *c, const unsigned char *a, int lc, int le, unsigned char *out)
{
    int offset = (a[2] & 0x7F) << 8 | a[3];
    switch (a[1]) {
    case 0xA4:
        if (!iso_file(a + 5, lc))
            return sw(out, 0, 0x6A, 0x82);
        c->ef = a[2] != 0x04 && !(lc == 2 && a[5] == 0x3F && a[6] == 0x00);
        return sw(out, 0, 0x90, 0x00);
    case 0xB0:
    case 0xD6:
        if (!c->ef)
            return sw(out, 0, 0x69, 0x86);
        if (offset >= mem_size)
            return sw(out, 0, 0x6B, 0x00);
        if (a[1] == 0xD6) {
            if (offset + lc > mem_size)
                return sw(out, 0, 0x6A, 0x84);
            dev_mem_write("memory", offset, a + 5, lc);
            return sw(out, 0, 0x90, 0x00);
        }
        le = le ? le : 256;
        if (offset + le > mem_size) {
            memcpy(out, mem + offset, mem_size - offset);
            return sw(out, mem_size - offset, 0x62, 0x82);
        }
        memcpy(out, mem + offset, le);
        return sw(out, le, 0x90, 0x00);
    }
    return sw(out, 0, 0x6D, 0x00);
}

/* The reader's answer to one command APDU; the length of the reply. */
static int answer(connection *c, const unsigned char *a, int len, unsigned char *out)
{
    int lc = len > 5 ? a[4] : 0, le = len == 5 ? a[4] : (len > 5 + lc ? a[5 + lc] : 0);
    int mifare = is_mifare(), address = a[2] << 8 | a[3];
    const unsigned char *data = a + 5;
    if (len > 5 && len < 5 + lc)
        return sw(out, 0, 0x67, 0x00);
    mem_size = dev_read("memory", mem, sizeof mem);
    mem_size = mem_size < 0 ? 0 : mem_size;
    if (a[0] == 0x00)
        return iso_command(c, a, lc, le, out);
    if (a[0] != 0xFF)
        return sw(out, 0, 0x6E, 0x00);
    switch (a[1]) {
    case 0xCA: {
        int n = dev_hex("uid", out, 64);
        if (n < 0 || a[2] != 0)
            return sw(out, 0, 0x6A, 0x81);
        return le && le < n ? sw(out, 0, 0x6C, n) : sw(out, n, 0x90, 0x00);
    }
    case 0x82:
        if (lc != 6)
            return sw(out, 0, 0x67, 0x00);
        memcpy(c->key, data, 6);
        c->key_loaded = 1;
        return sw(out, 0, 0x90, 0x00);
    case 0x86:
        if (lc != 5)
            return sw(out, 0, 0x67, 0x00);
        if (data[0] != 0x01 || !mifare)
            return sw(out, 0, 0x63, 0x00);
        return mifare_auth(c, sector_of(data[1] << 8 | data[2]), data[3]) ? sw(out, 0, 0x90, 0x00) : sw(out, 0, 0x63, 0x00);
    case 0xB3:
    case 0xD7:
        if (!mifare)
            return sw(out, 0, 0x6A, 0x81);
        if (!mifare_auth(c, a[3], 0x60))
            return sw(out, 0, 0x63, 0x00);
        if (a[1] == 0xD7 && lc > blocks_in(a[3]) * 16)
            return sw(out, 0, 0x6A, 0x82);
        return mifare_rw(c, first_block(a[3]), a[1] == 0xB3 ? blocks_in(a[3]) * 16 : lc, a[1] == 0xD7 ? data : NULL, out);
    case 0xB0:
        if (mifare)
            return mifare_rw(c, address, le ? le : 16, NULL, out);
        return memory_rw(c, address, le ? le : 256, NULL, out);
    case 0xD6:
        return mifare ? mifare_rw(c, address, lc, data, out) : sw(out, 0, 0x6A, 0x81);
    case 0xD0:
    case 0xD2:
        return mifare ? sw(out, 0, 0x6A, 0x81) : memory_rw(c, address, lc, data, out);
    case 0x20:
        return mifare ? sw(out, 0, 0x6A, 0x81) : memory_verify(c, data, lc, out);
    case 0xAB:
        if (mifare || lc < 1)
            return sw(out, 0, 0x6A, 0x81);
        if (data[0] == 0x0E && lc == 4)
            return memory_rw(c, data[1] << 8 | data[2], data[3] ? data[3] : 256, NULL, out);
        if (data[0] == 0x33 && lc >= 3) {
            int n = memory_rw(c, data[1] << 8 | data[2], lc - 3, data + 3, out);
            if (out[0] == 0x90 && mem_size >= 0x400)
                out[1] = mem[0x3FD];
            return n;
        }
        if (data[0] == 0x20)
            return memory_verify(c, data + 1, lc - 1, out);
        return sw(out, 0, 0x6A, 0x81);
    }
    return sw(out, 0, 0x6D, 0x00);
}

LONG SCardTransmit(DWORD card, const SCARD_IO_REQUEST *send_pci, const unsigned char *command, DWORD command_len,
                   SCARD_IO_REQUEST *recv_pci, unsigned char *reply, DWORD *reply_len)
{
    unsigned char out[512], atr[36];
    DWORD atr_len;
    char reader[256];
    LONG result = 0;
    pthread_mutex_lock(&lock);
    connection *c = conn_of(card);
    if (!c)
        result = SCARD_E_INVALID_HANDLE;
    else if (command_len < 4 || !reply || !reply_len)
        result = SCARD_E_INVALID_PARAMETER;
    else if (card_reader(reader) <= 0 || !(reader_state(reader, atr, &atr_len) & STATE_PRESENT))
        result = SCARD_W_REMOVED_CARD;
    else {
        int n = answer(c, command, (int)command_len, out);
        if ((DWORD)n > *reply_len)
            result = SCARD_E_INSUFFICIENT_BUFFER;
        else
            memcpy(reply, out, n);
        *reply_len = n;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* The card's ATR (the one attribute asked for) on a connection. A null buffer asks for the size. */
LONG SCardGetAttrib(DWORD card, DWORD attribute, unsigned char *value, DWORD *length)
{
    unsigned char atr[36];
    DWORD atr_len;
    char reader[256];
    LONG result = 0;
    pthread_mutex_lock(&lock);
    if (!conn_of(card))
        result = SCARD_E_INVALID_HANDLE;
    else if (attribute != SCARD_ATTR_ATR_STRING)
        result = SCARD_E_UNSUPPORTED_FEATURE;
    else if (card_reader(reader) <= 0 || !(reader_state(reader, atr, &atr_len) & STATE_PRESENT))
        result = SCARD_W_REMOVED_CARD;
    else if (value && *length < atr_len)
        result = SCARD_E_INSUFFICIENT_BUFFER;
    else if (value)
        memcpy(value, atr, atr_len);
    if (result == 0 || result == (LONG)SCARD_E_INSUFFICIENT_BUFFER)
        *length = atr_len;
    pthread_mutex_unlock(&lock);
    return result;
}

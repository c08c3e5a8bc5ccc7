/*
 * Stand-in for GanaUnified.dll, the unified card library: reads and writes the memory card in a
 * Veldevex reader without a reader of its own. It finds the card through the Detect callback it
 * is given (slot type and ATR: a synchronous memory card, 3B 04 ..) and drives it through the
 * ExecuteCommand callback on that slot, with the Circle reader's memory-card frames
 * FF AB 01 01 Lc cmd: 0E hi lo n (read), 33 hi lo data (write), 20 pin (present the PIN), as the
 * PC/SC stand-in (winscard.c) answers them. Exports ReadCardData and WriteCardData (cdecl);
 * results are 0 or an MCARD_ code.
 *
 * ReadCardData   the card's memory from address 0 up to its end (the first frame the card
 *                refuses), in frames of 64 bytes, into the caller's buffer: its size in
 *                *length, the count read on return.
 * WriteCardData  the *bufferLen buffers, each hex text (other characters skipped), one after
 *                another from address 0, in frames of up to 64 bytes. Before that it presents
 *                the PIN, the first two bytes of the old password, or without one the transport
 *                PIN FF FF; a new password's first two bytes then become the PIN (at 03 FE).
 * The provider id (meterProvider) is not used: the stand-in knows the one card layout.
 */
#include <stdint.h>
#include <string.h>

#define MCARD_E_UNKNOWN_CARD ((int32_t)0xA0100805)
#define MCARD_E_BUFFER_TOO_SMALL ((int32_t)0xA0100811)
#define MCARD_E_INVALID_PARAMETER ((int32_t)0xA0100812)
#define MCARD_E_PROTOCOL_ERROR ((int32_t)0xA0100822)
#define MCARD_W_PIN_VERIFY_FAILED ((int32_t)0xA0100877)
#define CHUNK 64

typedef int (*detect_fn)(int *slot, unsigned char *atr, int *atr_len);
typedef int (*execute_fn)(unsigned char *command, int *command_len, unsigned char *reply, int *reply_len, int slot);

/* One FF AB frame with its inner command; the reply's length, or -1 when it cannot be sent. */
static int frame(execute_fn execute, int slot, const unsigned char *inner, int len, unsigned char *reply)
{
    unsigned char command[5 + 255] = { 0xFF, 0xAB, 0x01, 0x01, (unsigned char)len };
    int command_len = 5 + len, reply_len = 0x10E;
    memcpy(command + 5, inner, len);
    return execute(command, &command_len, reply, &reply_len, slot) ? reply_len : -1;
}

/* The slot of the memory card that Detect reports, or -1. */
static int memory_card(detect_fn detect, execute_fn execute)
{
    unsigned char atr[64];
    int slot = 0, atr_len = 0;
    if (!detect || !execute || !detect(&slot, atr, &atr_len) || atr_len < 2 || atr[0] != 0x3B || atr[1] != 0x04)
        return -1;
    return slot;
}

int32_t ReadCardData(unsigned char *buffer, int32_t *length, int32_t meterProvider, detect_fn detect, execute_fn execute)
{
    unsigned char inner[4] = { 0x0E }, reply[0x10E];
    int slot = memory_card(detect, execute), done = 0;
    if (!buffer || !length || *length < 0)
        return MCARD_E_INVALID_PARAMETER;
    if (slot < 0)
        return MCARD_E_UNKNOWN_CARD;
    for (; done + CHUNK <= *length; done += CHUNK) {
        inner[1] = (unsigned char)(done >> 8), inner[2] = (unsigned char)done, inner[3] = CHUNK;
        int n = frame(execute, slot, inner, 4, reply);
        if (n < 0)
            return MCARD_E_PROTOCOL_ERROR;
        if (n != CHUNK + 2 || reply[CHUNK] != 0x90 || reply[CHUNK + 1] != 0x00)
            break;
        memcpy(buffer + done, reply, CHUNK);
    }
    if (done == 0)
        return *length < CHUNK ? MCARD_E_BUFFER_TOO_SMALL : MCARD_E_PROTOCOL_ERROR;
    *length = done;
    return 0;
}

/* Writes n bytes at address with one 33 frame; 0, or -1 when the card refuses. */
static int write_at(execute_fn execute, int slot, int address, const unsigned char *bytes, int n)
{
    unsigned char inner[3 + CHUNK] = { 0x33, (unsigned char)(address >> 8), (unsigned char)address }, reply[0x10E];
    memcpy(inner + 3, bytes, n);
    return frame(execute, slot, inner, 3 + n, reply) >= 2 && reply[0] == 0x90 ? 0 : -1;
}

int32_t WriteCardData(char **buffers, int32_t *bufferLen, unsigned char **oldPassword, unsigned char **newPassword,
                      int32_t meterProvider, detect_fn detect, execute_fn execute)
{
    static unsigned char data[65536];
    unsigned char reply[0x10E], pin[3] = { 0x20, 0xFF, 0xFF };
    int slot = memory_card(detect, execute), len = 0;
    if (!buffers || !bufferLen || *bufferLen < 0)
        return MCARD_E_INVALID_PARAMETER;
    if (slot < 0)
        return MCARD_E_UNKNOWN_CARD;
    for (int b = 0, high = -1; b < *bufferLen; b++, high = -1)
        for (const char *p = buffers[b]; p && *p && len < (int)sizeof data; p++) {
            char c = *p;
            int digit = c >= '0' && c <= '9' ? c - '0' : (c | 0x20) >= 'a' && (c | 0x20) <= 'f' ? (c | 0x20) - 'a' + 10 : -1;
            if (digit >= 0 && high < 0)
                high = digit;
            else if (digit >= 0)
                data[len++] = (unsigned char)(high << 4 | digit), high = -1;
        }

    if (oldPassword && *oldPassword)
        memcpy(pin + 1, *oldPassword, 2);
    if (frame(execute, slot, pin, 3, reply) != 2 || reply[0] != 0x90)
        return MCARD_E_PROTOCOL_ERROR;
    if (reply[1] != 0xFF)
        return MCARD_W_PIN_VERIFY_FAILED;
    for (int at = 0; at < len; at += CHUNK)
        if (write_at(execute, slot, at, data + at, len - at < CHUNK ? len - at : CHUNK))
            return MCARD_E_PROTOCOL_ERROR;
    if (newPassword && *newPassword && write_at(execute, slot, 0x3FE, *newPassword, 2))
        return MCARD_E_PROTOCOL_ERROR;
    return 0;
}

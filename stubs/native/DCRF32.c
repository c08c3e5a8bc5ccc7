/*
 * Stand-in for DCRF32, the Decard contactless reader's library: opens the reader, finds the card
 * in its field and sends ISO 7816 APDUs to it, on the card in the device folder (decard.h).
 * APDUs: SELECT (00 A4) by AID (P1 04) or by file id (P1 00), READ BINARY (00 B0) and
 * UPDATE BINARY (00 D6) on the selected elementary file at offset (P1 & 7F) << 8 | P2, and
 * 80 08 00 00 00, which answers the card's ten-byte serial number; replies end in the status
 * word a card gives (90 00, 6A 82 no such file, 69 86 no file selected, 67 00 wrong length ...).
 * Functions return 0 on success, nonzero on failure.
 */
#include "decard.h"
#include <stdio.h>
#include <string.h>

#define SLOTS 16

/* Per open handle: its number and the selected elementary file ("" for none). */
static struct { int handle; char ef[5]; } slot[SLOTS];
static int last_handle;

/* The selected file of an open handle; NULL when icdev is not open. */
static char *opened(int icdev)
{
    return icdev > 0 && slot[icdev % SLOTS].handle == icdev ? slot[icdev % SLOTS].ef : NULL;
}

int dc_init(int port, unsigned int baud)
{
    if (!dev_exists("dcrf"))
        return -1;
    int handle = ++last_handle;
    slot[handle % SLOTS].handle = handle;
    slot[handle % SLOTS].ef[0] = 0;
    return handle;
}

short dc_exit(int icdev)
{
    if (!opened(icdev))
        return -1;
    slot[icdev % SLOTS].handle = 0;
    return 0;
}

short dc_config_card(int icdev, unsigned char cardType)
{
    return opened(icdev) && (cardType == 'A' || cardType == 'B') ? 0 : -1;
}

short dc_reset(int icdev, unsigned int msec)
{
    char *ef = opened(icdev);
    if (!ef)
        return -1;
    ef[0] = 0;
    return 0;
}

short dc_card_double_hex(int icdev, unsigned char mode, char *snr)
{
    unsigned char uid[10];
    int n = decard_card(uid);
    if (!opened(icdev) || n <= 0)
        return 1;
    for (int i = 0; i < n; i++)
        sprintf(snr + 2 * i, "%02X", uid[i]);
    return 0;
}

unsigned int dc_card(int icdev, int mode, uint32_t *snr)
{
    unsigned char uid[10];
    int n = decard_card(uid);
    if (!opened(icdev) || n <= 0)
        return 1;
    *snr = decard_serial(uid, n);
    return 0;
}

short dc_pro_reset(int icdev, unsigned char *rlen, unsigned char *recv)
{
    unsigned char uid[10];
    char *ef = opened(icdev);
    if (!ef || decard_card(uid) <= 0)
        return -1;
    int n = dev_hex("atr", recv, 33);
    if (n <= 0)
        return -1;
    ef[0] = 0;
    *rlen = (unsigned char)n;
    return 0;
}

/* SELECT: the status word; a selected elementary file is noted in ef. */
static unsigned short select_file(char *ef, const unsigned char *apdu, int slen)
{
    char name[2 * 16 + 1];
    int lc = slen > 4 ? apdu[4] : 0;
    if (lc == 0 || lc > 16 || slen < 5 + lc)
        return 0x6700;
    for (int i = 0; i < lc; i++)
        sprintf(name + 2 * i, "%02X", apdu[5 + i]);
    if (apdu[2] == 0x04 && !dev_exists(name))
        return 0x6A82;
    if (apdu[2] != 0x04 && (apdu[2] != 0x00 || lc != 2))
        return 0x6A86;
    if (apdu[2] == 0x04 || strcmp(name, "3F00") == 0) {
        ef[0] = 0;
        return 0x9000;
    }
    if (!dev_exists(name))
        return 0x6A82;
    strcpy(ef, name);
    return 0x9000;
}

short dc_pro_command(int icdev, unsigned char slen, const unsigned char *apdu, unsigned char *rlen, unsigned char *recv, unsigned char timeout)
{
    unsigned char uid[10];
    char *ef = opened(icdev);
    int n = 0, uid_length = decard_card(uid);
    if (!ef || uid_length <= 0 || !dev_exists("atr"))
        return -1;
    unsigned short sw = 0x9000;
    long offset = slen > 3 ? (apdu[2] & 0x7F) << 8 | apdu[3] : 0;
    int length = slen > 4 ? apdu[4] : 0;
    if (slen < 4)
        sw = 0x6700;
    else if (apdu[0] == 0x80 && apdu[1] == 0x08) {
        memset(recv, 0, 10);
        memcpy(recv, uid, uid_length);
        n = 10;
    } else if (apdu[0] != 0x00)
        sw = 0x6E00;
    else if (apdu[1] == 0xA4)
        sw = select_file(ef, apdu, slen);
    else if (apdu[1] != 0xB0 && apdu[1] != 0xD6)
        sw = 0x6D00;
    else if (!ef[0])
        sw = 0x6986;
    else if (apdu[1] == 0xB0) {
        if (length == 0 || length > 253)
            sw = 0x6700;
        else if (dev_mem_read(ef, offset, recv, length) < 0)
            sw = 0x6A82;
        else
            n = length;
    } else if (length == 0 || slen < 5 + length)
        sw = 0x6700;
    else if (dev_mem_write(ef, offset, apdu + 5, length) != 0)
        sw = 0x6581;
    recv[n] = sw >> 8;
    recv[n + 1] = sw & 0xFF;
    *rlen = (unsigned char)(n + 2);
    return 0;
}

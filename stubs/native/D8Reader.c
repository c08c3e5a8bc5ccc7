/*
 * Stand-in for D8Reader: reads the serial number and the water data of the card in the Decard
 * reader (decard.h). Functions return 1 on success, 0 on failure.
 */
#include "decard.h"
#include <string.h>

/* The buffer ReadBuffer fills and returns; the library keeps it. */
static unsigned char buffer[1200];

int ReadCardSN(unsigned char aReaderType, uint32_t *aCardSN)
{
    unsigned char uid[10];
    int n = decard_card(uid);
    if (n <= 0)
        return 0;
    *aCardSN = decard_serial(uid, n);
    return 1;
}

/* aCount bytes of the water data from aIndex (at most the buffer's size, zeros after them). */
unsigned char *ReadBuffer(unsigned char aReaderType, int aIndex, int aCount, int *result)
{
    unsigned char uid[10];
    memset(buffer, 0, sizeof buffer);
    if (aCount > (int)sizeof buffer)
        aCount = sizeof buffer;
    *result = decard_card(uid) > 0 && aIndex >= 0 && aCount >= 0 && dev_mem_read(WATER_FILE, aIndex, buffer, aCount) >= 0;
    return *result ? buffer : NULL;
}

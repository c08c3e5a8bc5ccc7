/*
 * Stand-in for SWMultiMifareEGYWMDLL: the card type, the mass-check card and clearing, on the
 * water data of the card in the Decard reader (decard.h), standard generation. Functions return
 * 1 on success, 0 on failure. ReadMassCheckCardData's index 0 gives the number of records only;
 * 1 to that number give the records.
 */
#include "decard.h"
#include <string.h>

#ifndef GENERATION
#define GENERATION WATER_STANDARD
#endif

/* The water data's first bytes (generation, type, record count) into h[3]; -1 when no card
   with water data is in the reader. */
static int header(unsigned char *h)
{
    unsigned char uid[10];
    return decard_card(uid) > 0 ? dev_mem_read(WATER_FILE, 0, h, 3) : -1;
}

int ReadMassCheckCardData(unsigned char aReaderType, unsigned char aIndex, int *aCount, uint16_t *aAreaNo,
    uint32_t *aConsumerID, uint8_t *aConsumerType, uint8_t *aBuyTimes,
    double *q0, double *q1, double *q2, double *q3, double *q4, double *q5, double *q6, double *q7,
    double *q8, double *q9, double *q10, double *q11, double *q12, double *q13, double *q14,
    double *q15, double *q16, double *q17, double *q18, double *q19, double *q20, double *q21,
    uint16_t *aMeterState, int *aBitWeekEndFri, int *aBitWeekEndSat, uint8_t *b0, uint8_t *b1,
    uint8_t *b2, uint8_t *b3, uint8_t *b4, uint8_t *b5, uint8_t *b6, uint8_t *b7,
    double *aOpenCoverDate, double *aSysTime)
{
    double *q[] = { q0, q1, q2, q3, q4, q5, q6, q7, q8, q9, q10, q11, q12, q13, q14, q15, q16, q17, q18, q19, q20, q21 };
    uint8_t *b[] = { b0, b1, b2, b3, b4, b5, b6, b7 };
    unsigned char h[3], r[RECORD];
    if (header(h) < 0 || h[0] != GENERATION || h[1] != MASS_CHECK)
        return 0;
    *aCount = h[2];
    if (aIndex == 0)
        return 1;
    if (aIndex > h[2] || dev_mem_read(WATER_FILE, RECORDS + (aIndex - 1) * RECORD, r, RECORD) < 0)
        return 0;
    memcpy(aAreaNo, r, 2);
    memcpy(aConsumerID, r + 2, 4);
    *aConsumerType = r[6];
    *aBuyTimes = r[7];
    for (int i = 0; i < 22; i++)
        memcpy(q[i], r + 8 + 8 * i, 8);
    memcpy(aMeterState, r + 184, 2);
    *aBitWeekEndFri = r[186] != 0;
    *aBitWeekEndSat = r[187] != 0;
    for (int i = 0; i < 8; i++)
        *b[i] = r[188 + i];
    memcpy(aOpenCoverDate, r + 196, 8);
    memcpy(aSysTime, r + 204, 8);
    return 1;
}

/* Makes the card an empty mass-check card of this generation. */
int MakeMassCheckCard(unsigned char aReaderType)
{
    unsigned char old[3], h[RECORDS] = { GENERATION, MASS_CHECK, 0 };
    return header(old) >= 0 && dev_mem_write(WATER_FILE, 0, h, RECORDS) == 0;
}

#if GENERATION == WATER_STANDARD
int GetCardType(unsigned char aReaderType, int *CardType, uint32_t *aCardSN)
{
    unsigned char uid[10], h[3];
    int n = decard_card(uid), ours = n > 0 && dev_mem_read(WATER_FILE, 0, h, 3) >= 0 && h[0] == GENERATION;
    if (n > 0)
        *aCardSN = decard_serial(uid, n);
    *CardType = ours ? h[1] : -1;
    return ours;
}

/* Clears the water data: zeros over the first bytes and the records. */
int ClearCardData(unsigned char aReaderType)
{
    static const unsigned char zeros[RECORDS + 255 * RECORD];
    unsigned char h[3];
    return header(h) >= 0 && dev_mem_write(WATER_FILE, 0, zeros, RECORDS + h[2] * RECORD) == 0;
}
#endif

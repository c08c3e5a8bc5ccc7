/*
 * Stand-in for SWMultiMifareEGYWMCardTran: the card type of standard-generation water data as
 * D8Reader read it (decard.h). Returns 1 when the buffer holds data of its generation; else
 * 0 and card type -1.
 */
#include "decard.h"

#ifndef GENERATION
#define GENERATION WATER_STANDARD
#endif

int GetCardType(uint32_t aCardSN, const unsigned char *aBuffer, int *aCardType)
{
    int ours = aBuffer && aBuffer[0] == GENERATION;
    *aCardType = ours ? aBuffer[1] : -1;
    return ours;
}

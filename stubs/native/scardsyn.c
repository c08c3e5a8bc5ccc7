/*
 * Stand-in for scardsyn, the OMNIKEY synchronous-card library: 3-wire-bus memory cards on a card
 * handle of SCardConnect, here the memory card of the PC/SC stand-in (pcsc_memcard.h). Exports
 * the calls the code makes: SCard3WBPReadData, SCard3WBPWriteData (the PIN presented first; its
 * write protection is not applied), SCard3WBPPresentPIN, SCard3WBPChangePIN. Each returns 0 on
 * success, else a negative code.
 */
#include "pcsc_memcard.h"

int32_t SCard3WBPReadData(uint32_t card, uint32_t length, unsigned char *data, uint32_t address)
{
    return memory_rw(card, address, data, NULL, length);
}

int32_t SCard3WBPWriteData(uint32_t card, uint32_t length, const unsigned char *data, uint32_t address, uint32_t protect)
{
    return memory_rw(card, address, NULL, data, length);
}

int32_t SCard3WBPPresentPIN(uint32_t card, uint32_t length, const unsigned char *pin)
{
    return memory_verify(card, pin, (int)length);
}

int32_t SCard3WBPChangePIN(uint32_t card, uint32_t old_length, const unsigned char *old_pin, uint32_t new_length, const unsigned char *new_pin)
{
    return memory_change_pin(card, old_pin, (int)old_length, new_pin, (int)new_length);
}

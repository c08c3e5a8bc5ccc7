/*
 * Stand-in for MCSCM.DLL, the memory-card library on PC/SC: the memory card in a reader of the
 * PC/SC stand-in (pcsc_memcard.h). Exports the calls the code makes: MCardInitialize (a PC/SC
 * context and a reader name), MCardShutdown, MCardConnect (the card handle is the PC/SC one),
 * MCardDisconnect, MCardReadMemory, MCardWriteMemory (the PIN presented first), MCardVerifyPIN,
 * MCardChangePIN. Memory zones, PIN numbers, connect modes and card types are not told apart:
 * the card has one of each. Results are 0 or the MCARD_ codes, as 32-bit signed values widened
 * to the pointer size; handles and lengths are 32-bit.
 */
#include "pcsc_memcard.h"

#define MCARD_E_INTERNAL_ERROR ((intptr_t)(int32_t)0xA0100801)
#define MCARD_E_INVALID_PARAMETER ((intptr_t)(int32_t)0xA0100812)
#define MCARD_E_INVALID_MEMORY_RANGE ((intptr_t)(int32_t)0xA0100824)
#define MCARD_W_PIN_VERIFY_NEEDED ((intptr_t)(int32_t)0xA0100876)
#define MCARD_W_PIN_VERIFY_FAILED ((intptr_t)(int32_t)0xA0100877)
#define MCARD_W_NO_PIN_ATTEMPTS_LEFT ((intptr_t)(int32_t)0xA0100878)

#define CONTEXTS 64

/* An MCard context (its handle: index + 1): the PC/SC context and reader it was opened on. */
static struct { int used; uint32_t pcsc; char reader[256]; } contexts[CONTEXTS];

static intptr_t result_of(int status)
{
    switch (status) {
    case MEM_OK: return 0;
    case MEM_RANGE: return MCARD_E_INVALID_MEMORY_RANGE;
    case MEM_PIN_NEEDED: return MCARD_W_PIN_VERIFY_NEEDED;
    case MEM_PIN_WRONG: return MCARD_W_PIN_VERIFY_FAILED;
    case MEM_LOCKED: return MCARD_W_NO_PIN_ATTEMPTS_LEFT;
    }
    return MCARD_E_INTERNAL_ERROR;
}

intptr_t MCardInitialize(uint32_t pcsc_context, const char *reader, uint32_t *context, uint32_t *version)
{
    for (int i = 0; reader && *reader && i < CONTEXTS; i++)
        if (!contexts[i].used) {
            contexts[i].used = 1;
            contexts[i].pcsc = pcsc_context;
            snprintf(contexts[i].reader, sizeof contexts[i].reader, "%s", reader);
            *context = i + 1;
            *version = 0x00010000;
            return 0;
        }
    return MCARD_E_INVALID_PARAMETER;
}

intptr_t MCardShutdown(uint32_t context)
{
    if (context < 1 || context > CONTEXTS || !contexts[context - 1].used)
        return MCARD_E_INVALID_PARAMETER;
    contexts[context - 1].used = 0;
    return 0;
}

intptr_t MCardConnect(uint32_t context, unsigned short mode, unsigned char card_type, uint32_t *card)
{
    int32_t (*connect)(uint32_t, const char *, uint32_t, uint32_t, uint32_t *, uint32_t *) = pcsc("SCardConnectA");
    uint32_t protocol;
    if (context < 1 || context > CONTEXTS || !contexts[context - 1].used || !connect)
        return MCARD_E_INVALID_PARAMETER;
    return connect(contexts[context - 1].pcsc, contexts[context - 1].reader, 2, 3, card, &protocol);
}

intptr_t MCardDisconnect(uint32_t card, unsigned short disposition)
{
    int32_t (*disconnect)(uint32_t, uint32_t) = pcsc("SCardDisconnect");
    return disconnect ? disconnect(card, 0) : MCARD_E_INTERNAL_ERROR;
}

intptr_t MCardReadMemory(uint32_t card, unsigned char zone, unsigned short offset, unsigned char *buffer, uint32_t *length)
{
    return result_of(memory_rw(card, offset, buffer, NULL, *length));
}

intptr_t MCardWriteMemory(uint32_t card, unsigned char zone, unsigned short offset, const unsigned char *buffer, uint32_t *length)
{
    return result_of(memory_rw(card, offset, NULL, buffer, *length));
}

intptr_t MCardVerifyPIN(uint32_t card, unsigned char pin_number, const unsigned char *pin, unsigned char length)
{
    return result_of(memory_verify(card, pin, length));
}

intptr_t MCardChangePIN(uint32_t card, unsigned char pin_number, const unsigned char *old_pin, unsigned char old_length, const unsigned char *new_pin, unsigned char new_length)
{
    return result_of(memory_change_pin(card, old_pin, old_length, new_pin, new_length));
}

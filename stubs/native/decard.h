/*
 * Stand-ins for the Decard contactless reader (DCRF32) and the water-card libraries that work
 * through it (D8Reader, SWMultiMifareEGYWM*): the card they share, in the PRIROVIO_DEVICE folder
 * (see device.h). Files:
 *   dcrf   present: a Decard reader is attached (contents ignored); absent: no Decard reader
 *   uid    the card in the reader's field: its serial number (hex text); absent: no card.
 *          dc_card and ReadCardSN give its first four bytes as a little-endian number, the
 *          80 08 command its first ten bytes (zeros after a shorter uid)
 *   atr    the card's ATR (hex text); absent: no ISO 14443-4 (CPU) card, no APDUs
 *   <id>   a file of that card, named by its id in upper-case hex: an application (DF) by its
 *          AID, e.g. 45475948435757 ("EGYHCWW"), 315041592E5359532E4444463031
 *          ("1PAY.SYS.DDF01"), contents ignored; an elementary file by its file id, its
 *          contents being the file's bytes (zeros past the end; a write grows it), e.g. 5741
 *          (the vendor identifier: version id and company code, two bytes each, little-endian),
 *          EF01 (the meter file; "AS" cards keep the vendor identifier at offset 26000), 3040.
 *          File ids are unique on the card; 3F00 (the MF) is always there.
 * The water data of a water card is its meter file EF01 (what UPDATE BINARY writes there):
 *   byte 0   generation: 10 standard (SWMultiMifareEGYWMDLL, ...CardTran), 11 V8 (...DLLV8,
 *            ...CardTranV8); any other value: no water data
 *   byte 1   card type (CardFunV5V8Enum: 0 user card ... 9 mass-check card, there
 *            RetrivalCardFor250Meters)
 *   byte 2   mass-check card: number of meter records
 *   byte 16  meter record 1, then 2 ..., 212 bytes each, little-endian, in the order of
 *            ReadMassCheckCardData's arguments: AreaNo u16 (offset 0), ConsumerID u32 (2),
 *            ConsumerType (6), BuyTimes (7), 22 doubles (8: OverdraftThreshold, RemainWaring,
 *            ConsumedCredit, ConsumedCreditMothly, OverdraftCredit, RemainCredit, QuantityTotal,
 *            QuantityTotalNeg, ThisMonthAmount, ThisMonthQuantity, MonthQuantity0..11),
 *            MeterState u16 (184), bytes WeekEndFri, WeekEndSat (0/1), WorkTimeStartHour,
 *            WorkTimeStartMin, WorkTimeEndHour, WorkTimeEndMin, BatErrorTimes, MegnaticTimes,
 *            ValveErrorTimes, OpenCoverTimes (186..195), OpenCoverDate and SysTime as OLE dates
 *            (doubles, 196 and 204). Up to 122 records end below offset 26000, where "AS"
 *            cards keep their vendor identifier.
 * The libraries' aReaderType selects among reader models; the one reader here serves any value.
 */
#ifndef PRIROVIO_DECARD_H
#define PRIROVIO_DECARD_H

#include "device.h"
#include <stdint.h>

#define WATER_FILE "EF01"
#define WATER_STANDARD 10
#define WATER_V8 11
#define MASS_CHECK 9
#define RECORDS 16
#define RECORD 212

/* The serial number of the card in the Decard reader's field into uid[10]: its byte count, or
   0 or less when no Decard reader is attached or no card is in its field. */
static inline int decard_card(unsigned char *uid)
{
    return dev_exists("dcrf") ? dev_hex("uid", uid, 10) : -1;
}

/* The serial number as a number: the first four bytes, little-endian. */
static inline uint32_t decard_serial(const unsigned char *uid, int n)
{
    uint32_t serial = 0;
    for (int i = n < 4 ? n : 4; i-- > 0;)
        serial = serial << 8 | uid[i];
    return serial;
}

#endif

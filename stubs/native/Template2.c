/*
 * Stand-in for a vendor's Template2 library (the native half of a vendor template pair, see
 * stubs/Template1): ReadCardInfo, the export DCRFReader calls, parses the vendor data that the
 * Template1 module read from the card. The build places it as Templates/12/12/Template2.dll
 * (vendor and meter 12) beside the assemblies. Vendor data, little-endian, from offset 0 of
 * the meter file EF01 of a vendor card (decard.h; its identifier file 5741 holds the vendor id):
 *   0   u16 length of the data, these two bytes included (what Template1's WriteBinary writes)
 *   2   CardID: CompID, CardFun, mode, CardNo u32 (5), Min u32 (9), IssueDate (13) and
 *       LastTransDate (17) as month, year - 2000, u16 minutes into the month
 *   21  MultiMeterExt: timesEffective u16, startConusmerID u32 (23), endConusmerID u32 (27)
 * Returns a MsgCode: 0 SUCCESS, 3 DATA_CORRUPTION when the data is shorter than that.
 */
#include <stdint.h>
#include <string.h>

#define HEADER 31

typedef struct { uint8_t mon, year; uint16_t min; } Date;
typedef struct { uint8_t CompID, CardFun, mode; uint32_t CardNo, Min; Date IssueDate, LastTransDate; } CardID;
typedef struct { uint16_t timesEffective; uint32_t startConusmerID, endConusmerID; } MultiMeterExt;

int ReadCardInfo(const unsigned char *buf, CardID *card, MultiMeterExt *ext)
{
    memset(card, 0, sizeof *card);
    memset(ext, 0, sizeof *ext);
    if ((buf[0] | buf[1] << 8) < HEADER)
        return 3;
    card->CompID = buf[2];
    card->CardFun = buf[3];
    card->mode = buf[4];
    memcpy(&card->CardNo, buf + 5, 4);
    memcpy(&card->Min, buf + 9, 4);
    memcpy(&card->IssueDate, buf + 13, 4);
    memcpy(&card->LastTransDate, buf + 17, 4);
    memcpy(&ext->timesEffective, buf + 21, 2);
    memcpy(&ext->startConusmerID, buf + 23, 4);
    memcpy(&ext->endConusmerID, buf + 27, 4);
    return 0;
}

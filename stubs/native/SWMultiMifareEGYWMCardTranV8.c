/* Stand-in for SWMultiMifareEGYWMCardTranV8: SWMultiMifareEGYWMCardTran.c for V8 water data. */
#define GENERATION WATER_V8
#include "SWMultiMifareEGYWMCardTran.c"

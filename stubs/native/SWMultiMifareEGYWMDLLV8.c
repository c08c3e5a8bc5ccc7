/* Stand-in for SWMultiMifareEGYWMDLLV8: the mass-check calls of SWMultiMifareEGYWMDLL.c on V8
   water cards. */
#define GENERATION WATER_V8
#include "SWMultiMifareEGYWMDLL.c"

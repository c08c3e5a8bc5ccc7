/*
 * Groups prepaid gas firmware around 265; None is the zero default.
 */
namespace DALVAREL.Enums
{
    public enum PrepaidGasFirmwareVersionType
    {
        None=0,
        vBefore265=1,
        v265=2,
        vAfter265=3,

    }
}

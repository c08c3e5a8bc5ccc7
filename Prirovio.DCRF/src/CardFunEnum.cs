
/*
 * Names five card functions, numbered consecutively from zero to four.
 */
namespace Prirovio.DCRF
{
    public enum CardFunEnum
    {
        CustomerCard = 0,
        ConfigurationCard = 1,
        RetrievalCard = 2,
        MaintenanceCard = 3,
        PrepareMeterCard = 4,
    }
}

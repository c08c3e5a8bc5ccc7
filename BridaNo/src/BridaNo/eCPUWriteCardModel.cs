/*
 * Selects whether a card write updates existing data or adds to it.
 */
namespace BridaNo
{
    public enum eCPUWriteCardModel:int
    {
        UPDATE=0,
        ADD=1,
    }
}

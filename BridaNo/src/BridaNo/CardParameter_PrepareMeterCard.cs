/*
 * Declares an empty card parameter class with no fields or behavior.
 */
namespace BridaNo
{
    #region Class: CardParameterSet_PrepareMeterCard
    public class CardParameter_PrepareMeterCard
    {

    }
    #endregion Class:CardParameterSet_PrepareMeterCard
}

/*
 * Reasons a card is rejected as illegal, numbered from 0x01, with no zero member.
 */
namespace BridaNo
{
    /// <summary>
    /// 非法卡类型
    /// </summary>
    public enum eMeterIllagelCardOperateType : int
    {
        NoM1Card = 0x01,
        ErroMeterNumber = 0x02,
        ErrorDecimalParameter = 0x03,
        NoMelvoroCard = 0x04,
        ErrorCardType = 0x05,
    }
}

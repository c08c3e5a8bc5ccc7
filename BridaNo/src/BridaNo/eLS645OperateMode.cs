/*
 * LS645 operation kinds: read, write, setting a token, and three kinds of active report.
 */
namespace BridaNo
{
    public enum eLS645OperateMode:int
    {
        Read=0x00,
        Write=0x01,
        ActiveReportData=0x02,
        /// <summary>
        /// 新增命令 远程设置Token
        /// </summary>
        SetToken=0x03,
        ActiveReportEvent=0x04,
        ActiveReportDataByFrames=0x05,
    }
}

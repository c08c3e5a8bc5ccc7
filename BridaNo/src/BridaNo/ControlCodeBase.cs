/*
 * Base types for protocol frames: ControlCodeBase.Build returns 0x00 and Parse returns false
 * unless a subclass overrides them, while ProtocolFrameBase holds a frame's address, control byte,
 * raw bytes and data area.
 */
namespace BridaNo
{
    #region Class: ProtocolFrameBase
    public class ControlCodeBase
    {
        public virtual byte Build()
        {
            return 0X00;
        }

        public virtual bool Parse(byte ctrlcode)
        {
            return false;
        }
    }
     public class ProtocolFrameBase
    {
         public int ProtocolType;
        public string MeterAddress = string.Empty;
        public byte ControlByte;
        public ControlCodeBase ControlCode;
        public byte[] FrameBytes;
        public byte[] DataArea;
    }
    #endregion Class:ProtocolFrameBase
}

/*
 * Records a count with a month and day; the three-argument constructor sets all three fields,
 * while the empty one leaves them zero.
 */
namespace BridaNo
{
    public class MalFun
    {
        public byte malFunCount;
        public byte month;
        public byte day;
        public MalFun() { }
        public MalFun(byte malFunCount, byte month, byte day)
        {
            this.malFunCount = malFunCount;
            this.month = month;
            this.day = day;
        }
    }
}

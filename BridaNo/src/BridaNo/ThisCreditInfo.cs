/*
 * Holds one charge's amount, cut-off warning limit and charge number.
 */
namespace BridaNo
{
    public class ThisCreditInfo
    {
        public double chargeAmount;
        public byte cutOffWarnLmt;
        public uint chargeNo;
        public ThisCreditInfo() { }
    }
}

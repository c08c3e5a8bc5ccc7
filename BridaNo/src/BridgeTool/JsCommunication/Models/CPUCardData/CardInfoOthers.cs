/*
 * Carries card fields, among them client and meter numbers, action, version, key mode, meter count
 * and rights values, together with a MultiMeterExt reference of the type brought in by the
 * DALVAREL.Models import. The full constructor copies each argument into the field of the same
 * name and stores the MultiMeterExt reference as given, while the empty constructor leaves every
 * field at its default except the two initialised bytes.
 */
using DALVAREL.Models;

namespace BridgeTool.JsCommunication.Models.CPUCardData
{
    public class CardInfoOthers

    {
        /// <summary>
        /// The initial values 2 and 1 stay only with the parameterless constructor; the full
        /// constructor overwrites both with its secKeyCtrl and customerCode arguments.
        /// </summary>
        public byte secKeyCtrl = 2;
        public byte customerCode = 1;
        public MultiMeterExt multiMeterExt;
        public uint clientID; //  card number 
        public uint meterID;
        public uint meterActions;
        public uint cardStructVersion;
        public byte keyMode;
        public uint meterVersion;
        public uint resultAction;
        public ushort meterCount;
        public byte sewedgeService;
        public byte clientCateory;
        public ushort rightCtrl;
        public uint min;
        public CardInfoOthers() { }

        public CardInfoOthers(

            MultiMeterExt multiMeterExt,
            uint clientID, //  card number 
            uint meterActions,
            uint cardStructVersion,
            byte keyMode,
            uint meterVersion,
            uint resultAction,
            ushort meterCount, byte sewedgeService, byte clientCateory, ushort rightCtrl,
            byte secKeyCtrl,
            byte customerCode,
            uint min)

        {
            this.multiMeterExt = multiMeterExt;
            this.clientID = clientID;
            this.meterActions = meterActions;
            this.cardStructVersion = cardStructVersion;
            this.keyMode = keyMode;
            this.meterVersion = meterVersion;
            this.resultAction = resultAction;
            this.meterCount = meterCount;
            this.sewedgeService = sewedgeService;
            this.clientCateory = clientCateory;
            this.rightCtrl = rightCtrl;
            this.secKeyCtrl = secKeyCtrl;
            this.customerCode = customerCode;
            this.min = min;
        }
    }
}

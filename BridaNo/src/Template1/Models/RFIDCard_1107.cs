using Template1.Enums;
using Template1.Water;
using System;
using static Template1.Common.CommonOperations;

namespace Template1.Models
{
    public class RFIDCard_1107
    {
        protected DateTime expirationDate;
        protected MeterModelCode MeterType;
        public int FirmwareVersion { get; set; }
        protected bool isLittleEndian = false;
        public VirtualCard virtualCard = new VirtualCard();
        protected CardSize CardSize;

        /// <summary>
        /// cardSize is stored and used for the virtual card of a given payment integrator; without
        /// one, the virtual card is created as 32K. Either is created with the default key
        /// and full tokens.
        /// </summary>
        public RFIDCard_1107(MeterModelCode meterType, int firmwareVersion = 265, CardSize cardSize = CardSize.Card32K, PaymentIntegrator paymentIntegrator = null)
        {
            try
            {
                isLittleEndian = Bravovio1107Utility.IsLittleEndian(meterType);
                FirmwareVersion = firmwareVersion;
                CardSize = cardSize;

                if (paymentIntegrator != null)
                {
                    SetPaymentIntegrator(paymentIntegrator, "FFFFFFFFFFFF", cardSize);
                }
                else
                {
                    SetPaymentIntegrator(PaymentIntegrator.LOCAL_WRITE, "FFFFFFFFFFFF", CardSize.Card32K);
                }
            }
            catch (Exception ex)
            {
                // The rethrow keeps only the message, so the original exception type and stack are
                // lost.
                throw new System.InvalidOperationException(ex.Message);
            }
        }

        /// <summary>
        /// Sets the payment integrator.
        /// </summary>
        /// <param name="paymentIntegrator">Payment integrator.</param>
        /// <param name="activeKey">Active key.</param>
        /// <param name="cardSize">Card size.</param>
        public void SetPaymentIntegrator(PaymentIntegrator paymentIntegrator, string activeKey = "FFFFFFFFFFFF", CardSize cardSize = CardSize.Card32K)
        {
            // Replaces the virtual card, so any data already loaded or written on the previous
            // instance is discarded.
            virtualCard = new VirtualCard(paymentIntegrator, true, activeKey, cardSize);
        }

        /// <summary>
        /// Clean card for clean PIN or clean DEVICE or clean others card.
        /// </summary>
        /// <returns></returns>
        public bool doCleanCard()
        {
            try
            {
                // Only sector 0, block 1, is zeroed; block 0 is skipped because it holds the
                // unique ID.
                string ccccodeStr = "00000000000000000000000000000000";
                for (int intSectorNumber = 0; intSectorNumber <= 0; intSectorNumber++)
                {
                    for (int intBlockNumber = 1; intBlockNumber < 2; intBlockNumber++)
                    {
                        if (intSectorNumber == 0 && intBlockNumber == 0)
                        {
                        }
                        else
                        {
                            // The write's return code is ignored, so this reports true even if the
                            // write fails.
                            virtualCard.WriteData(intBlockNumber, intSectorNumber, ccccodeStr, false, null);
                            return true;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}

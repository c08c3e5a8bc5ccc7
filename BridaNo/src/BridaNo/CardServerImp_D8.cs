/*
 * Drives a contactless card reader through the shared M1CardReader_D8 instance and tracks whether
 * the reader is open. Open runs device open, RF reset, card configuration and a card search in
 * that order, and marks the server open only if every step succeeds. Each sector read, data write
 * or control write first authenticates the sector with the given key and then acts, returning the
 * first non-success code unchanged. ReadCardId and CheckCardEmpty authenticate with
 * M1CardDefinition_D8.EmptyCardKeyA rather than a caller key.
 */
using System;

namespace BridaNo
{
    public class CardServerImp_D8 : CardServer_D8
    {
        /// <summary>
        /// Sizes both the buffer passed to SearchCard and the number of leading bytes of block 0
        /// that ReadCardId returns.
        /// </summary>
        private const int CARD_ID_LENGTH = 7;

        private M1CardReader_D8 mCardReader;

        /// <summary>
        /// Set only after the whole Open sequence succeeds and cleared only after a successful
        /// CloseDevice, so repeated Open or Close calls skip the device.
        /// </summary>
        private bool mOpened;

        public CardServerImp_D8()
        {
            mCardReader = M1CardReader_D8.getInstatnce();
        }

        /// <summary>
        /// Returns true without touching the device if never opened; a failed CloseDevice leaves
        /// the flag set so Close can be retried.
        /// </summary>
        public bool Close()
        {
            if (!mOpened)
            {
                return true;
            }

            if (eCardReaderErrorCode.SUCCESS == mCardReader.CloseDevice())
            {
                mOpened = false;
                return true;
            }
            return false;
        }

        public bool Open()
        {
            if (mOpened)
            {
                return true;
            }

            if (eCardReaderErrorCode.SUCCESS != mCardReader.OpenDevice())
            {
                return false;
            }

            if (eCardReaderErrorCode.SUCCESS != mCardReader.Reset_RF())
            {
                return false;
            }

            if (eCardReaderErrorCode.SUCCESS != mCardReader.ConfigCard())
            {
                return false;
            }

            // The search fills this buffer, but Open only uses the call's result code, so the
            // bytes are dropped.
            byte[] cardId = new byte[CARD_ID_LENGTH];
            if (eCardReaderErrorCode.SUCCESS != mCardReader.SearchCard(cardId))
            {
                return false;
            }
            mOpened = true;
            return true;
        }

        /// <summary>
        /// Reselect searches again for a card without reopening the device, and refuses (false)
        /// while the server is not open.
        /// </summary>
        public bool Reselect()
        {
            if (!mOpened)
            {
                return false;
            }

            byte[] cardId = new byte[CARD_ID_LENGTH];

            if (eCardReaderErrorCode.SUCCESS != mCardReader.SearchCard(cardId))
            {
                return false;
            }

            return true;
        }

        public eCardReaderErrorCode ReadCardData(int sectorId, eKeyType keyType, byte[] cardKey, byte[] readData)
        {
            eCardReaderErrorCode ret = mCardReader.AuthorCardPWD(keyType, sectorId, cardKey);
            if (eCardReaderErrorCode.SUCCESS != ret)
            {
                return ret;
            }

            ret = mCardReader.ReadSectorData(sectorId, readData);
            if (eCardReaderErrorCode.SUCCESS != ret)
            {
                return ret;
            }

            return eCardReaderErrorCode.SUCCESS;
        }

        public eCardReaderErrorCode WriteCardDara(int sectorId, eKeyType keyType, byte[] cardKey, byte[] writeData)
        {
            eCardReaderErrorCode ret = mCardReader.AuthorCardPWD(keyType, sectorId, cardKey);
            if (eCardReaderErrorCode.SUCCESS != ret)
            {
                return ret;
            }

            ret = mCardReader.WriteSectorData(sectorId, writeData);
            if (eCardReaderErrorCode.SUCCESS != ret)
            {
                return ret;
            }

            return eCardReaderErrorCode.SUCCESS;
        }

        public eCardReaderErrorCode WriteCardControl(int sectorId, eKeyType keyType, byte[] cardKey, byte[] controlData)
        {
            eCardReaderErrorCode ret = mCardReader.AuthorCardPWD(keyType, sectorId, cardKey);
            if (eCardReaderErrorCode.SUCCESS != ret)
            {
                return ret;
            }

            ret = mCardReader.WriteSectorControlData(sectorId, controlData);
            if (eCardReaderErrorCode.SUCCESS != ret)
            {
                return ret;
            }

            return eCardReaderErrorCode.SUCCESS;
        }

        public eCardReaderErrorCode ReadCardId(byte[] cardId)
        {
            // The identifier is read with the KeyA given in M1CardDefinition_D8.EmptyCardKeyA, so
            // this succeeds only if sector 0 accepts that key.
            eCardReaderErrorCode ret = mCardReader.AuthorCardPWD(eKeyType.KeyA, 0, M1CardDefinition_D8.EmptyCardKeyA);
            if (eCardReaderErrorCode.SUCCESS != ret)
            {
                return ret;
            }

            // Holds one 16-byte block, of which only the first CARD_ID_LENGTH bytes are kept.
            Byte[] sectorData = new Byte[16];

            ret = mCardReader.ReadBlockData(0, sectorData);
            if (eCardReaderErrorCode.SUCCESS != ret)
            {
                return ret;
            }

            Byte[] buff = new Byte[CARD_ID_LENGTH];

            Array.Copy(sectorData, 0, buff, 0, CARD_ID_LENGTH);
            // With a null cardId the call still authenticates and reads, then returns SUCCESS with
            // nothing copied; a 4-byte buffer gets bytes 0–3, and a 10-byte buffer gets 7 bytes
            // with the last 3 untouched.
            if (cardId != null)
            {
                Array.Copy(buff, 0, cardId, 0, Math.Min(CARD_ID_LENGTH, cardId.Length));
            }
            return eCardReaderErrorCode.SUCCESS;
        }

        public eCardReaderErrorCode CheckCardEmpty()
          {
            eCardReaderErrorCode ret = eCardReaderErrorCode.KeyAError;

            // Tries KeyA from M1CardDefinition_D8.EmptyCardKeyA on sectors 0 to 39 and stops at
            // the first refusal; for example, if sector 5 fails, sectors 6–39 are not tried.
            for (int i = 0; i < 40; ++i)
            {
                ret = mCardReader.AuthorCardPWD(eKeyType.KeyA, i, M1CardDefinition_D8.EmptyCardKeyA);
                if (eCardReaderErrorCode.SUCCESS != ret)
                {
                    break;
                }
            }

            // Whatever code the failing authentication returned, the caller sees only KeyAError.
            if (eCardReaderErrorCode.SUCCESS != ret)
            {
                return eCardReaderErrorCode.KeyAError;
            }

            return eCardReaderErrorCode.SUCCESS;
        }

        public void Beep_OK()
        {
            mCardReader.Beep_OK();
        }

        public void Beep_Error()
        {
            mCardReader.Beep_Error();
        }
    }

}

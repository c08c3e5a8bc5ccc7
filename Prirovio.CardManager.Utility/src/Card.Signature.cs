/*
 * Turns a JSON request into a signed request record: GetSignatureHash reads vendor and terminal
 * ids and an encrypted session key, builds an AES key with ConcatKey, decrypts the session key
 * with Decrypt, then hashes the decrypted parts together with a fresh id and a timestamp. Success
 * and failure both come back as JSON strings. Each helper reports its error through
 * FireErrorOccured and rethrows it as InvalidOperationException. Encrypt is the counterpart of
 * Decrypt and takes its key and IV the same way.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using Prirovio.CardManager.CardReaders;
using Prirovio.CardManager.Core;
using System.Linq;
using System.Security.Principal;
using Newtonsoft.Json;
namespace Prirovio.CardManager.Utility
{
    public partial class Card
    {
        /// <summary>
        /// Any failure along the way, from malformed JSON to a bad key length or a decrypted text
        /// without "||", is caught here and returned as an isSucceed=false JSON instead of an
        /// exception.
        /// </summary>
        public string GetSignatureHash(string message)
        {
            string json = "";
            try
            {
                List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
                // The payload must carry VendorId, TerminalId and sessionKey. If VendorId or
                // TerminalId is missing, the ToString call on the null dynamic value throws.
                var data = JsonConvert.DeserializeObject<dynamic>(message);
                string termianlId, clientId, hashSequnce, sessionKey, passKey, initalVector, terminalSerial;
                terminalSerial = "xdfasdfsdf";
                clientId = data.VendorId.ToString();
                termianlId = data.TerminalId.ToString();
                sessionKey = data.sessionKey;
                initalVector = "BASE64_KEY_PART_PLACEHOLDER";
                passKey = "BASE64_IV_PLACEHOLDER";
                // The AES key is built from the UTF-8 client id, then the UTF-8 terminal id, then
                // the decoded initalVector bytes. The IV is decoded from passKey, not from
                // initalVector.
                var rpidkey = ConcatKey(clientId, termianlId, initalVector);
                var cipherText = Convert.FromBase64String(sessionKey);
                var decreptedText = Decrypt(cipherText, rpidkey, Convert.FromBase64String(passKey));
                // The decrypted text must hold at least two "||"-separated parts. Part 0 is the
                // hash sequence and part 1 the terminal serial, so "abc||T9" gives "abc" and "T9".
                // Extra parts are ignored, and a single part throws on index 1.
                var tempArray = decreptedText.Split(new String[] { "||" }, StringSplitOptions.None);
                hashSequnce = tempArray[0];
                terminalSerial = tempArray[1];
                var gg = Guid.NewGuid().ToString();
                DateTime currentDate = DateTime.Now;
                string dateVal = currentDate.ToString();
                // The digest input is the plain concatenation of guid, hash sequence, serial and
                // date text, with no separators. The date comes from DateTime.ToString in the
                // current culture, and the returned requestDate is that same hashed text.
                string monirotinkgData = gg + hashSequnce + (terminalSerial + (dateVal));
                //Request Hash
                var hash = Encoding.UTF8.GetBytes(monirotinkgData);
                byte[] mc;
                string gm;
                using (var sha256 = SHA256.Create())
                {
                    mc = sha256.ComputeHash(hash);
                }
                gm = Convert.ToBase64String(mc);
                result.Add(new KeyValuePair<string, string>("requestId", gg));
                result.Add(new KeyValuePair<string, string>("requestDate", dateVal));
                result.Add(new KeyValuePair<string, string>("hashMachineSignature", gm));
                // RequestSequnce serializes as a list of Key/Value objects holding requestId,
                // requestDate and the Base64 SHA-256 digest.
                return json = JsonConvert.SerializeObject(new { isSucceed = true, RequestSequnce = result, majorVersion = Version.Minor, message = "" });
            }
            catch (Exception ex)
            {
                FireErrorOccured("GetSignatureHash:" + ex.Message);
                // The failure shape carries an empty sessionKey in place of RequestSequnce. The
                // exception text reaches only FireErrorOccured.
                return JsonConvert.SerializeObject(new { isSucceed = false, sessionKey = "", majorVersion = Version.Minor, message = "Get Signature Hash Faild" });
            }
        }
        /// <summary>
        /// Bytes are copied in order into a fixed 32-byte buffer. For example, client "12" (2
        /// bytes) plus terminal "345" (3 bytes) plus a 27-byte decoded key fills it exactly, giving
        /// an AES-256 key. Shorter input leaves trailing zero bytes. More than 32 bytes throws on
        /// the index, and bad Base64 also throws; both are rethrown as InvalidOperationException.
        /// </summary>
        byte[] ConcatKey(string clientId, string terminaLId, string key)
        {

            try
            {
                byte[] val = new byte[32];
                int count = 0;
                var clientBytes = Encoding.UTF8.GetBytes(clientId);
                foreach (byte bt in clientBytes)
                {
                    val[count++] = bt;
                }
                var terminaLBytes = Encoding.UTF8.GetBytes(terminaLId);
                foreach (byte bt in terminaLBytes)
                {
                    val[count++] = bt;
                }
                var keyBytes = Convert.FromBase64String(key);
                foreach (byte bt in keyBytes)
                {
                    val[count++] = bt;
                }
                return val;
            }
            catch (Exception ex)
            {
                FireErrorOccured("ConcatKey:" + ex.Message);
                throw new InvalidOperationException("ConcatKey:" + ex.Message);
            }
        }
        /// <summary>
        /// The text is written through a StreamWriter into a CryptoStream over memory, so the
        /// output is the UTF-8 bytes of plainText encrypted with the Aes defaults, which in .NET
        /// are CBC with PKCS7 padding. IV is not checked here, so a wrong-length IV fails when it
        /// is assigned.
        /// </summary>
        byte[] Encrypt(string plainText, byte[] Key, byte[] IV)
        {
            try
            {
                byte[] encrypted;
                if (plainText == null || plainText.Length <= 0)
                    throw new ArgumentNullException("plainText");
                if (Key == null || Key.Length <= 0)
                    throw new ArgumentNullException("Key");


                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;

                    ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);


                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            {
                                swEncrypt.Write(plainText);
                            }
                            // The array is read only after the writer is disposed, because
                            // disposing it closes the CryptoStream and writes the final padded
                            // block. Reading earlier would miss that block.
                            encrypted = msEncrypt.ToArray();
                        }
                    }
                }
                return encrypted;
            }
            catch (Exception ex)
            {
                FireErrorOccured("Encrypt:" + ex.Message);
                throw new InvalidOperationException("Encrypt:" + ex.Message);
            }
        }
        /// <summary>
        /// Reverses Encrypt with the same key and IV: the ciphertext is streamed through a
        /// decryptor and read back as text. A wrong key or IV can show up as a padding error, which
        /// is reported and rethrown as InvalidOperationException.
        /// </summary>
        string Decrypt(byte[] cipherText, byte[] Key, byte[] IV)
        {
            try
            {
                if (cipherText == null || cipherText.Length <= 0)
                    throw new ArgumentNullException("cipherText");
                if (Key == null || Key.Length <= 0)
                    throw new ArgumentNullException("Key");

                string plaintext = null;
                using (Aes aesAlg = Aes.Create())
                {
                    aesAlg.Key = Key;
                    aesAlg.IV = IV;

                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                    using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }
                return plaintext;
            }
            catch (Exception ex)
            {
                FireErrorOccured("Decrypt:" + ex.Message);
                throw new InvalidOperationException("Decrypt:" + ex.Message);
            }
        }
    }
}

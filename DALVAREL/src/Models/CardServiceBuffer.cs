/*
 * Model holding one settable byte array buffer.
 */
namespace DALVAREL.Models
{
    public class CardServiceBuffer
    {
        /// <summary>
        /// Starts null; getter and setter share the same array reference.
        /// </summary>
        public byte[] Emg1107Buffer { get; set; }
    }
}

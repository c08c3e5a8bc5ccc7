using System.IO;
using System.IO.Ports;
using System.Security.Cryptography;
namespace Templates
{
    /// <summary>
    /// Commands a chip-card reader driver must offer. Card commands return the card status word as
    /// eCPUErrorCode, so callers check for SUCCESS rather than for an exception.
    /// </summary>
    public interface CardServerCPU_D8
    {
        #region Base function

        #region Card initial

        /// <summary>
        /// Opens the reader; returns false on failure and no card command should run before this
        /// succeeds.
        /// </summary>
        bool Open();

        /// <summary>
        /// Selects the card again, for example after the card was removed and put back.
        /// </summary>
        bool Reselect();

        bool Close();
        void Beep_OK();
        void Beep_Error();
        #endregion

        #region Authentication

        /// <summary>
        /// Selects a file by its identifier; the file commands that follow act on the file selected
        /// last.
        /// </summary>
        BridaNo.eCPUErrorCode SelectFile(byte[] fileId);

        /// <summary>
        /// Selects a file by its name rather than by its identifier.
        /// </summary>
        BridaNo.eCPUErrorCode SelectFile(string fileName);
        /// <summary>
        /// 认证
        /// </summary>
        /// 认证密钥时（密钥文件DF1004）：密钥号为0，*一卡通键值用密钥号1，*一卡通金库键值用密钥号2
        /// <param name="keyId">密钥号(Key number)</param>
        /// <param name="key">密钥(Key value)</param>
        /// <returns></returns>
        BridaNo.eCPUErrorCode AuthorKey(byte keyId, byte[] key);

        #endregion

        #region Create file

        /// <summary>
        /// Removes everything on the card, so all files and keys must be created again afterwards.
        /// </summary>
        BridaNo.eCPUErrorCode ClearAllCard();

        /// <summary>
        /// 创建DF文件
        /// </summary>
        /// <param name="fileId">2Byte文件标识符(Document 2-byte identifier)</param>
        /// <param name="fileSize">4Byte文件长度(Document 4-byte length)</param>
        /// <param name="readWriteAuthority">10Byte文件读写权限，看工程模式的数据定义2->文件读写权限(10Byte file read and write permissions)</param>
        /// <param name="fileName">跟空格键填充到32字节(Space key fill to 32 bytes)</param>
        /// <returns></returns>
        BridaNo.eCPUErrorCode CreateDFFile(byte[] fileId, byte[] fileSize, byte[] readWriteAuthority, string fileName, string reserved="FFFF");

        /// <summary>
        /// 创建密钥文件
        /// </summary>
        /// <param name="keyFileId">密钥文件标识符(Key file identifier)</param>
        /// <param name="fileSize">密钥文件大小(Key file size)</param>
        /// <param name="AddAuthority">添加密钥权限(5Byte)(Add key privileges(5Byte))</param>
        /// <param name="keyId">密钥文件密钥(Key file key)</param>
        /// <param name="authorAndStateCoun">计数器权限和状态(5Byte)(Counter rights and state(5Byte))</param>
        /// <param name="key">密钥(Key)</param>
        /// <returns></returns>
        BridaNo.eCPUErrorCode CreateKeyFile(byte[] keyFileId, byte[] fileSize, byte AddAuthority, byte keyId, byte[] authorAndStateCoun, byte[] key);

        /// <summary>
        /// 密钥文件添加密钥
        /// In the key file add key
        /// </summary>
        /// <param name="keyId">密钥文件密钥(Key file key)</param>
        /// <param name="authorAndStateCount">计数器权限和状态(5Byte)(Counter rights and state(5Byte))</param>
        /// <param name="key">密钥(Key)</param>
        /// <returns></returns>
        BridaNo.eCPUErrorCode AddKeyInFile(byte keyId, byte[] authorAndStateCount, byte[] key);


        /// <summary>
        /// 创建有记录文件
        /// </summary>
        /// <param name="fileId">文件标识符(10Byte)(File identifier（10Byte）)</param>
        /// <param name="fileSize">文件长度(10Byte)(File length（10Byte）)</param>
        /// <param name="readWriteAuthority">文件读写权限(File read and write permissions)</param>
        /// <returns></returns>
        BridaNo.eCPUErrorCode CreateRecordFile(byte[] fileId, byte[] fileSize, byte[] readWriteAuthority);


        /// <summary>
        /// 有记录文件更新记录(Update recordIn file records)
        /// </summary>
        /// <param name="recordID">记录编号(1Byte)(Record Id(1Byte))</param>
        /// <param name="recordData">记录数据(XByte)(Record Data)</param>
        /// <returns></returns>
        BridaNo.eCPUErrorCode UpdateRecordInFile(byte recordId, byte[] recordData);

        /// <summary>
        /// 有记录文件追加记录(Record File Append)
        /// </summary>
        /// <param name="recordID">记录编号(Record Id)</param>
        /// <param name="recordData">记录数据(Record Data)</param>
        /// <returns></returns>
        BridaNo.eCPUErrorCode AddRecordInFile(byte recordId, byte[] recordData);

        /// <summary>
        /// Reads one record of the currently selected record file into readData.
        /// </summary>
        BridaNo.eCPUErrorCode ReadRecordFile(byte recordId, ref byte[] readData);


        /// <summary>
        /// 创建无记录文件
        /// </summary>
        /// <param name="fileId">文件标识符(2Byte)(File Identifier)</param>
        /// <param name="fileSize">文件大小(4Byte)(File Size)</param>
        /// <param name="readWriteAuthority">文件读写权限(10Byte)(File read and write permissions)</param>
        /// <returns></returns>
        BridaNo.eCPUErrorCode CreateBinaryFile(byte[] fileId, byte[] fileSize, byte[] readWriteAuthority);



        /// <summary>
        /// 读取无记录文件
        /// </summary>
        /// <param name="readIndex">读取起点(Read origin)</param>
        /// <param name="readLen">读取长度(Read length)</param>
        /// <param name="readData">读取的数据(Read data)</param>
        /// <returns></returns>
        BridaNo.eCPUErrorCode ReadBinaryFile(int readIndex, int readLen, ref byte[] readData);

        /// <summary>
        /// 写入无记录文件
        /// </summary>
        /// <param name="offset">写入起点(Write EP)</param>
        /// <param name="writeData">写入数据(Write data)</param>
        /// <returns></returns>
        BridaNo.eCPUErrorCode WriteBinarysFile(int offset, byte[] writeData);

        #endregion

        #region Delete file
        /// <summary>
        /// 删除整个DF(Delete the entire DF)
        /// </summary>
        /// <returns></returns>
        BridaNo.eCPUErrorCode DeleteSingleDF();
        #endregion

        #endregion

        #region another function
        /// <summary>
        /// Returns the card's unique identifier as a 32-bit value.
        /// </summary>
        uint GetCardUid();
        #endregion
    }
}

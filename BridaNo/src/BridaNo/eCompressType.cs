//压缩类型
namespace BridaNo
{
    /// <summary>
    /// Compression algorithm used for packed data.
    /// </summary>
    public enum eCompressType : int
    {
        /// <summary>
        /// GZip算法
        /// </summary>
        GZip = 0x00,
        /// <summary>
        /// 压缩算法
        /// </summary>
        Deflate = 0x01
    }
}

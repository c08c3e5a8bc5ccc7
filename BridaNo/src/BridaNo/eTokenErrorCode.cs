namespace BridaNo
{
    /// <summary>
    /// Token validation result; Invalid (-1) means no result, Correct (0) means the token was
    /// accepted.
    /// </summary>
    public enum eTokenErrorCode
    {
        Invalid = -1,
        /// <summary>
        /// 合法
        /// </summary>
        Correct=0x00,
        /// <summary>
        /// 表号不对应
        /// </summary>
        PurchaseNoInMeter = 0x01,//表号不对应
        /// <summary>
        /// 校验码错误
        /// </summary>
        CRCError = 0x02,   //校验码错误
        /// <summary>
        /// 不支持的类型错误
        /// </summary>
        UnSupportTypeError = 0x03,  //不支持的类型错误
        /// <summary>
        /// 生产商ID错误
        /// </summary>
        ManufacturerCodeError = 0x04,   //生产商ID错误
        /// <summary>
        /// 不支持的索引错误
        /// </summary>
        UnSupportIndexType = 0x05,  //不支持的索引错误
        /// <summary>
        /// 不支持的密码类型
        /// </summary>
        PasswordTypeError = 0x06,   //不支持的密码类型
        /// <summary>
        /// 不支持的购气类型
        /// </summary>
        PurchaseTypeError = 0x07,  //不支持的购气类型
        /// <summary>
        /// 购气号重复
        /// </summary>
        RePuchaseToken = 0x08,  //购气号重复
        /// <summary>
        /// TID过期
        /// </summary>
        TIDOverdue = 0x09,  //TID过期
        /// <summary>
        /// 超过购气限制
        /// </summary>
        OverPurchaseLimit = 0x0A, //超过购气限制
        /// <summary>
        /// 总购气气量小于零
        /// </summary>
        TotalPuchaseLessthan0 = 0x0B, //总购气气量小于零
        /// <summary>
        /// 总剩余气量小于零
        /// </summary>
        TotalRemainLessthan0 = 0x0C, //总剩余气量小于零
        /// <summary>
        /// 数据范围错误
        /// </summary>
        DataRangeError=0x0D,//数据范围错误
    }
}

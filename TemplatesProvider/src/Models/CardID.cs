namespace TemplatesProvider.Models
{
    /// <summary>
    /// Card identity as a vendor's Template2 library fills it: the fields of DALVAREL.Models.CardID
    /// with the card's 4-byte dates (DateTime here), 20 bytes as ObjectsLenth.CardID gives.
    /// </summary>
    public struct CardID
    {
        public byte CompID;
        public byte CardFun;
        public byte mode;
        public uint CardNo;
        public uint Min;
        public DateTime IssueDate;
        public DateTime LastTransDate;
    }
}

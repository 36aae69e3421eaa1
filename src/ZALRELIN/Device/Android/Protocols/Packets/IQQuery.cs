/*
 * Base query payload, serialized as a query element with ns and param attributes; param carries
 * paging values written in hex.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml;
    using System.Xml.Serialization;

    [XmlRoot("query"), System.Serializable]
    public class IQQuery
    {
        public IQQuery() { }

        public IQQuery(string ns)
        {
            this.ns = ns;
        }

        /// <summary>
        /// 使用分页参数构造查询器
        /// </summary>
        /// <param name="ns"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageCount"></param>
        /// <param name="pageIndex"></param>
        /// <param name="total"></param>
        public IQQuery(string ns, int pageSize, int pageCount, int pageIndex, int total)
        {
            this.ns = ns;
            int BigTotal = 7905 ;
            // Values too large for the packed form switch to pipe-separated hex. With total and
            // pageIndex both 0 this gives one field (pageSize) or two (pageCount|pageSize); for
            // example, pageCount 40 with pageSize 20 gives 28|14. Otherwise all four fields are
            // written, so total 8000, index 2, count 5 and size 100 give 1f40|2|5|64.
            if (total > BigTotal || pageCount > 31 || pageSize > 0xff)
            {
                if (total == 0 && pageIndex == 0)
                {
                    if (pageCount == 0)
                        this.param = pageSize.ToString("x");
                    else
                        this.param = string.Format("{0:x}|{1:x}", pageCount, pageSize);
                }
                else
                {
                    this.param = string.Format("{0:x}|{1:x}|{2:x}|{3:x}", total, pageIndex, pageCount, pageSize);
                }
            }
            else
            {
                // Packed form: total sits in 14 bits from bit 18, pageIndex and pageCount in 5
                // bits each from bits 13 and 8, and pageSize in the low 8 bits. Total 120, index
                // 1, count 3 and size 50 give 0x1e02332, written as 1e02332.
                int temp = ((total & 0x3fff) << 18) + ((pageIndex & 0x1f) << 13) + ((pageCount & 0x1f) << 8) + (pageSize & 0xff);
                this.param = System.Convert.ToString(temp, 16);
            }
        }

        public IQQuery(string ns, int pageSize ) : this( ns, pageSize, 0,0, 0) { }

        [XmlAttribute("ns")]
        public string ns;

        [XmlAttribute("param")]
        public string param ;

        public virtual void Save(XmlElement node)
        {

        }

    }
}

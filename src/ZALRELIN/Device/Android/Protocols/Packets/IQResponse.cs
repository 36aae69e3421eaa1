/*
 * Base response payload that reads the ns and param attributes of a response element. It decodes
 * param into PageSize, PageIndex, PageCount and Total, and the page-state properties are derived
 * from these. Decoding runs inside the param setter, so the values exist as soon as the attribute
 * is assigned.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System.Xml;
    using System.Xml.Serialization;

    [XmlRoot("response"), System.Serializable]
    public class IQResponse
    {
        string paramstr;
        public IQResponse() { }
        public IQResponse(string ns)
        {
            this.ns = ns;
        }
        [XmlAttribute("ns")]
        public string ns;

        [XmlAttribute("param")]
        public string param
        {
            get { return paramstr; }
            set
            {
                this.paramstr = value;
                try
                {
                    // A null or empty value leaves all four numbers untouched. A packed value that
                    // is not hex resets PageCount and PageIndex to 0, so the response then counts
                    // as unpaged.
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Pipe form: fields are read from the right, so the last is PageSize, then
                        // PageCount, PageIndex and Total. Fields beyond four are ignored, and a
                        // field that is not hex is skipped. For example, 28|14 sets PageSize 20
                        // and PageCount 40 and leaves the rest unchanged.
                        if (value.LastIndexOf('|') >= 0)
                        {
                            string[] args = value.Split('|');
                            int length = args.Length;
                            for (int i = 0; i < length; ++i)
                            {
                                string s = args[length - 1 - i];
                                try
                                {
                                    int num = System.Convert.ToInt32(s, 16);
                                    switch (i)
                                    {
                                        case 0: this.PageSize = num; break;
                                        case 1:
                                            this.PageCount = num; break;
                                        case 2:
                                            this.PageIndex = num; break;
                                        case 3:
                                            this.Total = num; break;
                                    }
                                }
                                catch { }
                            }
                        }
                        else
                        {
                            // Packed form: PageCount is raised to at least 1 and PageIndex is
                            // capped at PageCount - 1. For example, 1e02332 decodes to Total 120,
                            // PageIndex 1, PageCount 3 and PageSize 50, while 32 decodes to a
                            // single page of size 50.
                            int num = System.Convert.ToInt32(value, 16);
                            this.Total = (num >> 18) & 0x3fff;
                            this.PageCount = System.Math.Max(1, (num >> 8) & 0x1f);
                            this.PageIndex = System.Math.Min((num >> 13) & 0x1f, this.PageCount - 1);
                            this.PageSize = num & 0xff;

                        }
                    }
                }
                catch { this.PageCount = this.PageIndex = 0; }
            }
        }

        [XmlIgnore]
        public int PageSize { get; protected set; }
        [XmlIgnore]
        public int PageIndex { get; protected set; }
        [XmlIgnore]
        public int PageCount { get; protected set; }
        [XmlIgnore]
        public int Total { get; protected set; }

        /// <summary>
        /// 是否为第一页结果
        /// </summary>
        [XmlIgnore]
        public bool IsFirstPage
        {
            get { return this.PageIndex == 0; }
        }

        /// <summary>
        /// 是否为最后一页结果
        /// </summary>
        [XmlIgnore]
        public bool IsLastPage
        {
            // A response with PageCount 0 counts as its own last page.
            get { return this.PageCount == 0 || this.PageIndex >= this.PageCount - 1; }
        }

        /// <summary>
        /// 是否分页结果
        /// </summary>
        [XmlIgnore]
        public bool IsPaging
        {
            get { return this.PageCount > 0; }
        }

        public int ProgressPercentage
        {
            get
            {
                if (this.PageCount > 0)
                {
                    // Integer percentage of pages received: index 1 of 3 gives 200 / 3 = 66, and
                    // without paging it reports 100.
                    return (this.PageIndex + 1) * 100 / this.PageCount;
                }
                else
                {
                    return 100;
                }
            }
        }
    }

}

/*
 * Eleven string fields with no trimming; pvalue must be parsed before any numeric use, and the
 * dates stay text.
 */
namespace Mileren.Models
{
    public class LotNoModel
    {
        public string lot_no { get; set; }
        public string test_date { get; set; }
        public string item_code { get; set; }
        public string site_code { get; set; }
        public string test_name { get; set; }
        public string pname { get; set; }
        public string tcode { get; set; }
        public string pcode { get; set; }
        public string pvalue { get; set; }
        public string remark { get; set; }
        public string chg_date { get; set; } // chg_date
    }
}

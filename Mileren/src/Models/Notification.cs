/*
 * Notification record. Only ERP_Code is trimmed when set; product_line, sales_pers, cust_code and
 * the other filter fields keep any padding, so comparisons against trimmed model values can fail
 * to match. created is a DateTime, while modified stays a string.
 */
using System;

namespace Mileren.Models
{
  public class Notification
  {
    public string id { get; set; }
    public string title { get; set; }
    public string body { get; set; }
    private string _ERP_Code;

    public string ERP_Code
    {
      get { return _ERP_Code; }
      set { _ERP_Code = value?.Trim(); }
    }

    public string status { get; set; }
    public string action { get; set; }
    public string key { get; set; }
    public string userType { get; set; }
    public string order_id { get; set; }
    public string product_line { get; set; }
    public string sales_pers { get; set; }
    public string cust_code { get; set; }
    public string sales_pers_1 { get; set; }
    public string sales_pers_2 { get; set; }
    /// <summary>
    /// Stored as text, so it must be parsed before any numeric use.
    /// </summary>
    public string count { get; set; }
    public DateTime created { get; set; }
    public string modified { get; set; }
  }
}

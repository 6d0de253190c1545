/*
 * One summary row: the grouping keys (product line, salespersons, customer, site, city and date
 * grouping) alongside order, dispatch and ageing totals. It also carries the report filter type,
 * sync type, due status and the selected combo item that produced it.
 */
using Mileren.Enums;

namespace Mileren.Models
{
  public class SummaryModel
  {
    public string ProductLine { get; set; }
    public string SalesPerson { get; set; }
    public string SalesPerson1 { get; set; }
    public string SalesPerson2 { get; set; }
    public string CustomerCode { get; set; }
    public string SiteCode { get; set; }
    public string Name { get; set; }
    public double OrdQty { get; set; }
    /// <summary>
    /// The order count is a float; it is filled from a COUNT aggregate.
    /// </summary>
    public float OrdNo { get; set; }
    public double DispQty { get; set; }
    /// <summary>
    /// A float like OrdNo, so counts read from this field should be rounded before they are shown
    /// as whole numbers.
    /// </summary>
    public float DispInvs { get; set; }
    public double DispAmt { get; set; }
    public double AgeingAmt { get; set; }
    public string DateGrouping { get; set; }
    public string City { get; set; }
    public ReportFilterType FilterType { get; set; }
    public SyncType syncType { get; set; }
    public string DueDate { get; set; }
    public ReceivableDueStatus ReceivableDueStatus { get; set; }
    public NameValueModel ComboSelectedItem { get; set; }
  }
}

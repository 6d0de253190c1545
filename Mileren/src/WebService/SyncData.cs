/*
 * Holds the data part of a sync reply. It carries a status code that SyncRecords compares with
 * ServiceStatus.SUCCESS, the current app version for each platform, and lists of reference
 * records.
 */
using Mileren.Models;
using System.Collections.Generic;

namespace Mileren.WebService
{
    public class SyncData
    {
        public int response { get; set; }
        public IList<NameValueModel> Brochures { get; set; }
        public string AndroidCurrVer { get; set; }
        public string IOSCurrVer { get; set; }
        public List<Freight> Freight{ get; set; }
        public List<PaymentTerms> PaymentTerm{ get; set; }
        public List<Costs> Cost{ get; set; }
        public List<AvailableStock> Availablestock{ get; set; }
        public List<Notification> Notification{ get; set; }
        public List<ZipFiles> ZipFiles { get; set; }
    }
}

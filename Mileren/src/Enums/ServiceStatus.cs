/*
 * Result codes 101 and 102, plus 3 to 5 matching SyncType's numbers.
 */
namespace Mileren.Enums 
{
    public enum ServiceStatus
    {
        SUCCESS = 101, INVALID = 102, 
        AGEING = 3, VOUCHERS = 4, MASTER_DATA = 5
    }
}

/*
 * Sync kinds as short values: nine kinds numbered 1 to 10, and four, NONE among them, numbered 101
 * to 104.
 */
namespace Mileren.Enums
{
    public enum SyncType : short
    {
        DISPATCHES = 1, ORDER = 2, AGEING = 3,
        VOUCHERS = 4, MASTER_DATA = 5,
        INSTA_QUOTE_DATA = 6,
        NONE = 101,
        SYNC_RECORDS = 102,
        INSTA_QUOTE = 103,
        QA_SPECIFICATION = 104,
        DOWNLOAD_KEY = 8, NOTIFICATION_KEY = 9,
        AGEING_RECEIVABLES_DUE = 10
    }
}

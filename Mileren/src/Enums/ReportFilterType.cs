namespace Mileren.Enums
{
    public enum ReportFilterType : short
    {
        /// <summary>
        /// The values are fixed numbers, so reordering the names does not change stored values.
        /// </summary>
        Product = 0, Agent = 1, Customer = 2, City = 3, SalesPerson2 = 4
    }
}

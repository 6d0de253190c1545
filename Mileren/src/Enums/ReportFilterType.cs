/*
 * Report filter choices; OrderTable switches its queries on these values.
 */
namespace Mileren.Enums
{
    public enum ReportFilterType : short
    {
        Product = 0, Agent = 1, Customer = 2, City = 3, SalesPerson2 = 4
    }
}

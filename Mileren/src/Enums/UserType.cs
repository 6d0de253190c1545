/*
 * Login roles that OrderTable checks to narrow its queries, stored as short.
 */
namespace Mileren.Enums
{
    public enum UserType : short
    {
        ADMIN = 0, MARKETING_HEAD = 1, SALES_PERSON = 2,
        CUSTOMER = 3, SALES_PERSON1 = 4,
        SALES_PERSON2 = 5, NON_ERP = 6
    }
}

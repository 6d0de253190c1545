/*
 * Four product line codes numbered from zero, stored as short.
 */
namespace Mileren.Enums
{
    public enum ProductLine : short
    {
        FAB = 0, 
        FFAB = 1, 
        DGCSP = 2,
        YARN = 3
    }
}

/*
 * Five selection categories numbered 1 to 5, stored as short.
 */
namespace Mileren.Enums 
{
    public enum InstaSelectType : short 
    {
        PLY = 1, 
        PRODUCT_TYPE = 2, 
        PRODUCT = 3,
        PAY_TERM = 4,
        FREIGHT = 5
    }
}

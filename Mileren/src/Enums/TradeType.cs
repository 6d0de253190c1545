/*
 * Two trade kinds, DOM as zero and EXP as one, short-backed.
 */
namespace Mileren.Enums
{
    public enum TradeType : short
    {
        DOM = 0, EXP = 1
    }
}

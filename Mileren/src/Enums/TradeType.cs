namespace Mileren.Enums
{
    public enum TradeType : short
    {
        /// <summary>
        /// Starts at zero, so an unset value reads as DOM.
        /// </summary>
        DOM = 0, EXP = 1
    }
}

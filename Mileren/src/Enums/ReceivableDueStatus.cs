/*
 * No stage (zero) or one of three due stages, short-backed.
 */
namespace Mileren.Enums
{
    public enum ReceivableDueStatus : short
    {
        NONE = 0, 
        STAGE_1 = 1, 
        STAGE_2 = 2,
        STAGE_3 = 3
    }
}

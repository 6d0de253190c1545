/*
 * Carries no data; a receiver can match on its type alone.
 */
namespace Mileren.Messages
{
    public class StopServiceMessage
    {
    }
}

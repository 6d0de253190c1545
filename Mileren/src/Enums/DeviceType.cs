/*
 * Numbered platform kinds, web, Android and iOS, stored as short.
 */
namespace Mileren.Enums 
{
    public enum DeviceType : short
    {
        WEB = 1,
        ANDROID = 2,
        IOS = 3,
    }
}

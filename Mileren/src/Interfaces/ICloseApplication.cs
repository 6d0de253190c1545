/*
 * Single-method contract through which the app asks to be closed.
 */
namespace Mileren.Interfaces 
{
    public interface ICloseApplication
    {
        void closeApplication();
    }
}

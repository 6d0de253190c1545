/*
 * Async contract taking a title, message and file path; callers await the Task.
 */
using System.Threading.Tasks;

namespace Mileren.Interfaces 
{
    public interface IShare
    {
        Task Show(string title, string message, string filePath);
    }
}

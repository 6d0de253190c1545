/*
 * Pairs a download URL with its SyncType.
 */
using Mileren.Enums;

namespace Mileren.Models
{
  public class ZipFiles
  {
    public string url { get; set; }
    public SyncType syncType { get; set; }
  }
}

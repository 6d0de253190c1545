/*
 * Title, subtitle and on/off state for one settings row.
 */
namespace Mileren.Models
{
  public class SettingsModel
  {
    public string Title { get; set; }
    public string SubTitle { get; set; }
    public bool IsOn { get; set; }
  }
}

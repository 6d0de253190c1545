/*
 * Id, name and URL record; Image is left out of JSON and defaults to downloads.png.
 */
using Newtonsoft.Json;

namespace Mileren.Models
{
  public class NameValueModel
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public string Url { get; set; }

    [JsonIgnore]
    public string Image { get; set; } = "downloads.png";
  }
}

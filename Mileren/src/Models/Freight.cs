/*
 * Country and port are trimmed when set; rate_per_cont is text and must be parsed before any
 * arithmetic.
 */
namespace Mileren.Models
{
  public class Freight
  {
    private string _country;

    public string country
    {
      get { return _country; }
      set { _country = value?.Trim(); }
    }

    private string _port;

    public string port
    {
      get { return _port; }
      set { _port = value?.Trim(); }
    }

    public string rate_per_cont { get; set; }

    public string fm
    {
      get;
      set;
    }
  }
}

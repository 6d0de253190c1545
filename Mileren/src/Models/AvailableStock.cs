/*
 * Five string properties with public setters; id is text rather than a number, and Rep_date_time
 * stays unparsed text.
 */
using SQLite;

namespace Mileren.Models
{
  public class AvailableStock
  {
    public string id
    {
      get;
      set;
    }

    public string Item_group
    {
      get;
      set;
    }

    public string Stock_type
    {
      get;
      set;
    }

    public string Item_descr
    {
      get;
      set;
    }

    public string Rep_date_time
    {
      get;
      set;
    }
  }
}

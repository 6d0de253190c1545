/*
 * Only item_code is trimmed; product_line here is stored as given, unlike the models that trim it.
 */
namespace Mileren.Models
{
  public class ItemMaster
  {
    private string _item_code;

    public string item_code
    {
      get { return _item_code; }
      set { _item_code = value?.Trim(); }
    }

    public string item_descr
    {
      get;
      set;
    }

    public string chg_date
    {
      get;
      set;
    }

    public string product_line // product_line
    {
      get;
      set;
    }
  }
}

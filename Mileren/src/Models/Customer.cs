/*
 * One customer record. Code, product line, name, city and group code are trimmed when set, so
 * padded source values compare equal in filters; null stays null. Contact fields are stored as
 * given.
 */
namespace Mileren.Models
{
  public class Customer
  {
    private string _cust_code;

    public string cust_code // cust_code
    {
      get { return _cust_code; }
      set { _cust_code = value?.Trim(); }
    }

    private string _product_line;

    public string product_line // product_line
    {
      get { return _product_line; }
      set { _product_line = value?.Trim(); }
    }

    private string _cust_name;

    public string cust_name // cust_name
    {
      get { return _cust_name; }
      set { _cust_name = value?.Trim(); }
    }

    private string _city;

    public string city // city
    {
      get { return _city; }
      set { _city = value?.Trim(); }
    }

    public string cont_pers // cont_pers
    {
      get;
      set;
    }

    public string tele1 // tele1
    {
      get;
      set;
    }

    public string tele2 // tele2
    {
      get;
      set;
    }

    public string tele3 // tele3
    {
      get;
      set;
    }

    public string email_addr // email_addr
    {
      get;
      set;
    }

    /// <summary>
    /// Kept as unparsed text, so any date comparison depends on its string format.
    /// </summary>
    public string chg_date // chg_date
    {
      get;
      set;
    }

    private string _group_code;

    public string group_code // group_code
    {
      get { return _group_code; }
      set { _group_code = value?.Trim(); }
    }
  }
}

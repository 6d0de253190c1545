/*
 * One salesperson record. Code, name, city and group code are trimmed when set, so padded values
 * compare equal in filters, and null stays null. Phone numbers, email address and chg_date are
 * stored exactly as given, with chg_date as unparsed text.
 */
namespace Mileren.Models
{
  public class SalesPerson
  {
    private string _sales_pers;

    public string sales_pers // sales_pers
    {
      get { return _sales_pers; }
      set { _sales_pers = value?.Trim(); }
    }

    private string _sp_name;

    public string sp_name // sp_name
    {
      get { return _sp_name; }
      set { _sp_name = value?.Trim(); }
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

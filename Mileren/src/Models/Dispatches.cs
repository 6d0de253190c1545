/*
 * One dispatch line. Product line, the three salesperson fields, customer code and item code are
 * trimmed when set, so padded values match in filters, and null stays null. Quantity, rate and the
 * amount fields are numeric, while dates, invoice and lot identifiers stay text.
 */
namespace Mileren.Models
{
  public class Dispatches
  {
    public int id { get; set; } // id

    private string _product_line;

    public string product_line // product_line
    {
      get { return _product_line; }
      set { _product_line = value?.Trim(); }
    }

    private string _sales_pers;

    public string sales_pers // sales_pers
    {
      get { return _sales_pers; }
      set { _sales_pers = value?.Trim(); }
    }

    private string _cust_code;

    public string cust_code // cust_code
    {
      get { return _cust_code; }
      set { _cust_code = value?.Trim(); }
    }

    private string _sales_pers_1;

    public string sales_pers_1
    {
      get { return _sales_pers_1; }
      set { _sales_pers_1 = value?.Trim(); }
    }

    private string _sales_pers_2;

    public string sales_pers_2
    {
      get { return _sales_pers_2; }
      set { _sales_pers_2 = value?.Trim(); }
    }

    public string site_code { get; set; } // site_code
    public string desp_id { get; set; } // desp_id
    public string line_no { get; set; } // line_no
    public string desp_date { get; set; } // desp_date
    public string inv_no { get; set; } // inv_no
    public string inv_date { get; set; } // inv_date
    /// <summary>
    /// Trimmed like the other identifier fields above, so that item lookups match padded codes.
    /// </summary>
    private string _item_code;

    public string item_code // item_code
    {
      get { return _item_code; }
      set { _item_code = value?.Trim(); }
    }

    public string loc_code { get; set; }
    public string lot_no { get; set; } // lot_no
    public string no_art { get; set; } // no_art
    /// <summary>
    /// These numeric fields are not nullable, so a dispatch with no value reads as 0 rather than
    /// null.
    /// </summary>
    public double desp_qty { get; set; } // desp_qty
    public string unit { get; set; } // unit
    public float rate_stduom { get; set; } // rate_stduom
    public double amount { get; set; } // amount
    public double tax_amt { get; set; } // tax_amt
    public double tot_amt { get; set; } // tot_amt
    public string ic_sr { get; set; } // ic_sr
    public string bl_no { get; set; } // bl_no
    /// <summary>
    /// ETA and ETD are plain strings and must be parsed before any date arithmetic.
    /// </summary>
    public string ETA { get; set; } // ETA
    public string ETD { get; set; } // ETD
    public string chg_date { get; set; } // chg_date
    public string curr_code { get; set; }
    public string so_date { get; set; } //so_date
    public string bl_link { get; set; }
    public string src_city { get; set; } //src_city
    public string dest_city { get; set; } //dest_city
  }
}

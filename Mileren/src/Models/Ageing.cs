namespace Mileren.Models
{
  public class Ageing
  {
    /// <summary>
    /// Row key for the local ageing table.
    /// </summary>
    public int id { get; set; } // id

    private string _product_line;

    /// <summary>
    /// product_line, sales_pers, cust_code, sales_pers_1 and sales_pers_2 are trimmed on assignment
    /// so padded values compare equal in filters; null stays null.
    /// </summary>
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
    public string doc_no { get; set; } // doc_no
    public string gp_no { get; set; } // gp_no
    public string doc_date { get; set; } // doc_date
    public string due_date { get; set; } // due_date
    /// <summary>
    /// The ageing amounts are nullable, so a missing value stays null rather than becoming zero.
    /// </summary>
    public double? doc_amt { get; set; } // doc_amt
    public float? os_days { get; set; } // os_days
    public double? os_30_days { get; set; } // os_30_days
    public double? os_60_days { get; set; } // os_60_days
    public double? os_90_days { get; set; } // os_90_days
    public double? os_120_days { get; set; } // os_120_days
    public double? os_more_120_days { get; set; } // os_more_120_days
    public double? tot_os { get; set; } // tot_os
    public float? interest_rate { get; set; } // interest_rate
    public int? int_days { get; set; } // int_days
    public double? int_amt { get; set; } // int_amt
    public string chg_date { get; set; } // chg_date
    public string curr_code { get; set; }
  }
}

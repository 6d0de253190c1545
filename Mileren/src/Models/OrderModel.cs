using CsvHelper.Configuration;

namespace Mileren.Models
{
  /// <summary>
  /// Registers no member maps in its constructor.
  /// </summary>
  public sealed class OrderMap : ClassMap<OrderModel>
  {
    public OrderMap()
    {
    }
  }

  /// <summary>
  /// One sale-order line. Product line, the three salesperson fields, customer code and item code
  /// are trimmed when set, and null stays null. Quantities and rate are float while order_amt is
  /// double, so arithmetic that mixes them widens the float values to double. Order, schedule and
  /// production dates stay text.
  /// </summary>
  public class OrderModel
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

    public string cust_code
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

    public string site_code { get; set; }

    public string sale_order // sale_order
    {
      get;
      set;
    }

    public string order_date // order_date
    {
      get;
      set;
    }

    private string _item_code;

    public string item_code // item_code
    {
      get { return _item_code; }
      set { _item_code = value?.Trim(); }
    }

    public string line_no // line_no
    {
      get;
      set;
    }

    /// <summary>
    /// float has about seven significant digits, so large quantities lose precision.
    /// </summary>
    public float order_qty { get; set; } // order_qty
    public string unit { get; set; } // unit
    public float rate { get; set; } // rate
    public double order_amt { get; set; } // order_amt

    public float pend_qty // pend_qty
    {
      get;
      set;
    }

    /// <summary>
    /// Kept as text like the production dates below; parse it before comparing dates.
    /// </summary>
    public string shceduled_deliv_date // shceduled_deliv_date
    {
      get;
      set;
    }

    public string prod_start_dt
    {
      get;
      set;
    }

    public string prod_end_dt
    {
      get;
      set;
    }

    public string prod_delv_dt
    {
      get;
      set;
    }

    public string chg_date // chg_date
    {
      get;
      set;
    }

    /// <summary>
    /// Not nullable, so a missing flag reads as false.
    /// </summary>
    public bool exp_dt_flag // exp_dt_flag
    {
      get;
      set;
    }

    public string curr_code
    {
      get;
      set;
    }
  }
}

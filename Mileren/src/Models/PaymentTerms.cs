/*
 * All five fields are strings; term_days and term_perc must be parsed before any arithmetic.
 */
namespace Mileren.Models
{
  public class PaymentTerms
  {
    public string id
    {
      get;
      set;
    }

    public string pay_term
    {
      get;
      set;
    }

    public string term_days
    {
      get;
      set;
    }

    public string term_perc
    {
      get;
      set;
    }

    public string dom_exp
    {
      get;
      set;
    }
  }
}

namespace Mileren.Models
{
  /// <summary>
  /// Cost and quality parameters for one ply, group and count. All values but id are strings, so
  /// they must be parsed before any arithmetic.
  /// </summary>
  public class Costs
  {
    public int id { get; set; } // id

    public string ply { get; set; } // ply
    public string group_code { get; set; } // group_code
    public string count_code { get; set; } // count_code
    public string Dom_rate_per_kg { get; set; }
    public string Dom_kg_per_cont { get; set; }
    public string rate_per_kg { get; set; } // rate_per_kg
    public string kg_per_cont { get; set; } // kg_per_cont
    public string int_perc { get; set; } // int_perc
    public string dbk_perc { get; set; } // dbk_perc
    public string blend_var { get; set; } // blend_var
    public string actual_count { get; set; } // actual_count
    public string count_cv_perc { get; set; } // count_cv_perc
    public string strength_cv_perc { get; set; } // strength_cv_perc
    public string csp { get; set; } // csp
    public string u_perc { get; set; } // u_perc
    public string thin_km { get; set; } // thin_km
    public string thick_km { get; set; } // thick_km
    public string neps_km { get; set; } // neps_km
    public string total { get; set; } // total
    public string Hairy_index { get; set; } // Hairy_index
    public string rkm { get; set; } // rkm
    public string cv_perc_of_rkm { get; set; } // cv_perc_of_rkm
    public string elongation_perc { get; set; } // elongation_perc
    public string elongation_cv_perc { get; set; } // elongation_cv_perc
    public string TPI { get; set; } // TPI
    public string cv_perc_tpi { get; set; } // cv_perc_tpi
    public string short_thick { get; set; } // short_thick
    public string obj_fault { get; set; } // obj_fault
    public string long_thick { get; set; } // long_thick
    public string long_thin { get; set; } // long_thin
    public string total_fault { get; set; } // total_fault
  }
}

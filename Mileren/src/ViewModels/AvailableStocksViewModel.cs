/*
 * Builds the rows of a two-column list page in one of two modes: a quality certificate for one lot
 * from the given LotNoModel rows, or available stock read from the local database. Both modes also
 * set the page's title view with a date taken from the data. Rows are QaSpecificationModel
 * entries. IsNotHeading false marks a group heading, and detail rows are drawn on white.
 */
using Mileren.Database.Tables;
using Mileren.Database;
using Mileren.Models;
using Mileren.Other;
using Mileren.Resx;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Mileren.ViewModels
{
    class AvailableStocksViewModel : ViewModelBase
    {
        DatabaseClass db;

        /// <summary>
        /// With IsForLotNo true and lotNoModels null, nothing is built: no title view is set and
        /// ListData stays empty. The database is opened only in stock mode, and PrepareListData
        /// relies on that.
        /// </summary>
        public AvailableStocksViewModel(BindableObject bindableObject, string LotNo = "", IList<LotNoModel> lotNoModels = null, bool IsForLotNo = false)
        {
            ListData = new ObservableCollection<QaSpecificationModel>();
            if (IsForLotNo)
            {
                if (lotNoModels != null)
                {
                    // Title date and remark come from the first row that has them; with no such
                    // row they are left blank.
                    var timeStampModel = lotNoModels.Where(x => x.chg_date != null).Take(1).FirstOrDefault();
                    Remark = "REMARKS : " + lotNoModels.Where(x => x.remark != null).Take(1).FirstOrDefault()?.remark;
                    NavigationPage.SetTitleView(bindableObject, UtilsTitleView.GetDashboardTitleView(false, AppResources.Lbl_QualityCertificate, "Date : " + timeStampModel?.chg_date));
                    // PrepareListData
                    PrepareListDataLotNo(LotNo, lotNoModels);
                }
            }
            else
            {
                // PrepareListData
                db = App.GetDbInstance();
                // The "As On" time is taken from the first stock row with a report time; with no
                // such row, for example before the first sync, it is left blank.
                var availableStock = db.GetItems<AvailableStock>(x => x.Rep_date_time != null).Take(1).FirstOrDefault();
                NavigationPage.SetTitleView(bindableObject, UtilsTitleView.GetDashboardTitleView(false, AppResources.Lbl_AvailableStock, "As On : " + availableStock?.Rep_date_time));
                PrepareListData();
            }
        }

        private ObservableCollection<QaSpecificationModel> _ListData;
        public ObservableCollection<QaSpecificationModel> ListData
        {
            get
            {
                return _ListData;
            }
            set
            {
                _ListData = value;
                OnPropertyChanged(nameof(ListData));
            }
        }

        private string _Remark;
        public string Remark
        {
            get
            {
                return _Remark;
            }
            set
            {
                _Remark = value;
                OnPropertyChanged(nameof(Remark));
            }
        }

        
        /// <summary>
        /// Groups stock rows by Item_group in key order and sets the current and forthcoming item
        /// lists side by side under each group heading. The loop runs over the longer list and pads
        /// the shorter side with empty text. For example, 3 current items and 1 forthcoming item
        /// give 3 rows, and the last two have a blank description. A group with neither stock type
        /// yields only its heading.
        /// </summary>
        private void PrepareListData()
        {
            // Colours come from app resources keyed c_200 and c_dark_gray, and the cast requires
            // each entry to hold a Color.
            var BackColorDark = (Color)Application.Current.Resources["c_200"];
            var BackColorLight = Color.White;
            var TextColorDefault = (Color)Application.Current.Resources["c_dark_gray"];
            // Stock_type must match these literals exactly. Rows of any other type, or of none, are
            // dropped.
            var list = db.GetItems<AvailableStock>(x => x.Item_group != null)
                .GroupBy(c => c.Item_group)
                .OrderBy(c => c.Key)
                .Select(g => new {
                    Item_group = g.Key,
                    current = g.Where(c => "Current Stock".Equals(c.Stock_type)).Select(c => c.Item_descr).ToList(),
                    forthcoming = g.Where(c => "Forth-COMING Stock".Equals(c.Stock_type)).Select(c => c.Item_descr).ToList()
                });

            foreach (var item in list)
            {
                ListData.Add(new QaSpecificationModel() { Title = item.Item_group, Description = "", BackColor = BackColorDark, IsNotHeading = false, TitleTextColor = Color.Black });
                // current stock
                var currentCount = item.current.Count;
                var forthcomingCount = item.forthcoming.Count;
                // Equal counts, including zero, take the else branch, which gives the same rows.
                if(currentCount > forthcomingCount)
                {
                    // current stock has more items.
                    for (int i = 0; i < currentCount; i++)
                    {
                        ListData.Add(new QaSpecificationModel { Title = item.current[i], Description = forthcomingCount > i ? item.forthcoming[i] : "", BackColor = BackColorLight, IsNotHeading = true, TitleTextColor = TextColorDefault, TextColor = TextColorDefault });
                    }
                }
                else
                {
                    for (int i = 0; i < forthcomingCount; i++)
                    {
                        ListData.Add(new QaSpecificationModel { Title = currentCount > i ? item.current[i] : "", Description = item.forthcoming[i], BackColor = BackColorLight, IsNotHeading = true, TitleTextColor = TextColorDefault, TextColor = TextColorDefault });
                    }
                }
            }
        }

        /// <summary>
        /// Lists the lot number first, then one heading per tcode group followed by that group's
        /// parameter names and values. Each heading uses the first test_name in its group. Groups
        /// keep the order of their first row. Rows whose pcode trims to "999" get the heading
        /// background and black text.
        /// </summary>
        private void PrepareListDataLotNo(string LotNo, IList<LotNoModel> lotNoModels)
        {
            var BackColorDark = (Color)Application.Current.Resources["c_50"];
            var BackColorLight = Color.White;
            var TextColorDefault = (Color)Application.Current.Resources["c_dark_gray"];
            ListData.Add(new QaSpecificationModel() { Title = "LOT NUMBER", Description = LotNo, BackColor = BackColorDark, IsNotHeading = true, TitleTextColor = Color.Black, TextColor = Color.Black });
            var list = lotNoModels.GroupBy(c => c.tcode).Select(g => new { TestName = g.Select(x => x.test_name).FirstOrDefault(), GroupedItemsList = g.ToList() });
            foreach (var item in list)
            {
                ListData.Add(new QaSpecificationModel() { Title = item.TestName, Description = "", BackColor = BackColorDark, IsNotHeading = false, TitleTextColor = Color.Black, TextColor = Color.Black });
                item.GroupedItemsList.Select(x => new QaSpecificationModel() { Title = x.pname, Description = x.pvalue, BackColor = ( (x.pcode != null && x.pcode.Trim().Equals("999"))   ? BackColorDark : BackColorLight), IsNotHeading = true, TitleTextColor = (x.pcode != null && x.pcode.Trim().Equals("999") ? Color.Black : TextColorDefault), TextColor = (x.pcode != null && x.pcode.Trim().Equals("999") ? Color.Black : TextColorDefault) }).ToList().ForEach(ListData.Add);
            }
        }

    }
}

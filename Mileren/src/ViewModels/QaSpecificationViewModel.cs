/*
 * Backs a QA specification screen in two modes, chosen by whether a ply is passed to the
 * constructor. With no arguments it runs a cascading picker over Costs rows: distinct ply values
 * first, then group codes for the chosen ply, then count codes for that ply and group code.
 * Choosing a higher level clears the lower lists and labels, products come back as a joined list
 * through a message, and submit validates before pushing the detail screen. With a ply, product
 * type and comma-separated products, it shows one product's Costs values at a time, stepped by
 * "pre"/"next" with an "n/m" counter.
 */
using Acr.UserDialogs;
using Mileren.Database;
using Mileren.Enums;
using Mileren.Messages;
using Mileren.Models;
using Mileren.Pages.Other;
using Mileren.Pages.Quotes;
using Mileren.Resx;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using static Mileren.Other.UtilsFunctions;

namespace Mileren.ViewModels
{
    class QaSpecificationViewModel : ViewModelBase
    {
        /// <summary>
        /// Set in the constructor in both modes; every query in this class goes through
        /// GetItems&lt;Costs&gt; on it.
        /// </summary>
        DatabaseClass db;

        /// <summary>
        /// Filled only in detail mode, from the trimmed entries of the comma-separated product
        /// string.
        /// </summary>
        string[] selectedProducts;
        /// <summary>
        /// selectedProductPos is a zero-based index into selectedProducts and stays within 0 to
        /// selectedProductsCount - 1; in picker mode both stay 0, so the pre/next guards never
        /// pass.
        /// </summary>
        int selectedProductsCount,selectedProductPos;

        #region OBSERVABLES
        /// <summary>
        /// Loaded once in picker mode; the ply command uses null here to show the no-record toast.
        /// </summary>
        ObservableCollection<string> _PlyList;
        public ObservableCollection<string> PlyList
        {
            get => _PlyList;
            set
            {
                _PlyList = value;
                OnPropertyChanged(nameof(PlyList));
            }
        }

        /// <summary>
        /// Null until a ply is chosen and reset to null whenever the ply changes, so the
        /// product-type command can tell that no ply has been picked.
        /// </summary>
        ObservableCollection<string> _ProductTypeList;
        public ObservableCollection<string> ProductTypeList
        {
            get => _ProductTypeList;
            set
            {
                _ProductTypeList = value;
                OnPropertyChanged(nameof(ProductTypeList));
            }
        }

        /// <summary>
        /// Null until a product type is chosen; each item starts unchecked and is handed as-is to
        /// the checkbox screen.
        /// </summary>
        ObservableCollection<ListViewCheckBoxModel> _ProductList;
        public ObservableCollection<ListViewCheckBoxModel> ProductList
        {
            get => _ProductList;
            set
            {
                _ProductList = value;
                OnPropertyChanged(nameof(ProductList));
            }
        }

        /// <summary>
        /// Rebuilt in full by prepareSpecificationData for each product shown.
        /// </summary>
        ObservableCollection<QaSpecificationModel> _ListData;
        public ObservableCollection<QaSpecificationModel> ListData
        {
            get => _ListData;
            set
            {
                _ListData = value;
                OnPropertyChanged(nameof(ListData));
            }
        }

        /// <summary>
        /// Holds the "position/count" counter, for example "2/3".
        /// </summary>
        string _TextDisplay;
        public string TextDisplay
        {
            get => _TextDisplay;
            set
            {
                _TextDisplay = value;
                OnPropertyChanged(nameof(TextDisplay));
            }
        }

        /// <summary>
        /// Ply, ProductType and Product hold either a chosen value or the placeholder resource
        /// text; Validator treats the placeholder text as "not selected", so resets must write
        /// those exact strings.
        /// </summary>
        string _Ply;
        public string Ply
        {
            get => _Ply;
            set
            {
                _Ply = value;
                OnPropertyChanged(nameof(Ply));
            }
        }

        string _ProductType;
        public string ProductType
        {
            get => _ProductType;
            set
            {
                _ProductType = value;
                OnPropertyChanged(nameof(ProductType));
            }
        }

        /// <summary>
        /// In picker mode this can hold several count codes joined with ", ".
        /// </summary>
        string _Product;
        public string Product
        {
            get => _Product;
            set
            {
                _Product = value;
                OnPropertyChanged(nameof(Product));
            }
        }

        bool _IsProduct;
        public bool IsProduct
        {
            get => _IsProduct;
            set
            {
                _IsProduct = value;
                OnPropertyChanged(nameof(IsProduct));
            }
        }

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// A non-null ply selects detail mode, and product must then be non-null because it is
        /// split. The four commands are created only in picker mode, so SubmitCommand, PlyCommand,
        /// ProTypeCommand and ProductCommand return null in detail mode.
        /// </summary>
        public QaSpecificationViewModel(string ply = null, string productType = null, string product = null)
        {
            db = App.GetDbInstance();
            if (ply != null)
            {
                selectedProductPos = 0;
                // Splitting on ',' and trimming undoes the ", " join used in the message handler,
                // so "20s, 30s" becomes ["20s", "30s"] with count 2.
                selectedProducts = product.Split(',').Select(x => x.Trim()).ToArray();
                selectedProductsCount = selectedProducts.Count();
                // With position 0 and count 2 this shows "1/2".
                UpdateCenterText();
                
                // Ply and ProductType are assigned before the data is loaded because the query in
                // prepareSpecificationData filters on these properties.
                Ply = ply;
                ProductType = productType;
                Product = selectedProducts[selectedProductPos];

                prepareSpecificationData(Product);
            }
            else
            {
                Ply = AppResources.Lbl_SelectPly;
                ProductType = AppResources.Lbl_SelectProductType;
                Product = AppResources.Lbl_SelectProduct;

                // Only the ply list is loaded up front; the other lists wait for the choice above
                // them.
                preparePlyData();

                SubscribeSelectProductMessage();

                _SubmitCommand = new Command(OnSubmitTapped);
                _PlyCommand = new Command(OnPlyTapped);
                _ProTypeCommand = new Command(OnProTypeTapped);
                _ProductCommand = new Command(OnProductTapped);
            }

           
            
        }

        /// <summary>
        /// Shows the position one-based, so index 0 of 3 gives "1/3".
        /// </summary>
        private void UpdateCenterText()
        {
            TextDisplay = (selectedProductPos + 1) + "/" + selectedProductsCount;
        }

        /// <summary>
        /// Listens for SelectProductMessage from any sender. A non-empty list becomes Product
        /// joined with ", "; an empty list restores the placeholder, which Validator then rejects
        /// on submit.
        /// </summary>
        private void SubscribeSelectProductMessage()
        {
            MessagingCenter.Subscribe<SelectProductMessage>(this, "SelectProductMessage", (SelectProductMessage message) =>{
                if (message.SelectedProductList.Count() > 0){
                    Product = string.Join(", ", message.SelectedProductList);
                }
                else{
                    Product = AppResources.Lbl_SelectProduct;
                }
            }, null);
        }
        #endregion

        #region PREPARE DATA
        /// <summary>
        /// Rows with a null ply are skipped; GroupBy followed by Key gives each distinct ply once,
        /// and the result is sorted.
        /// </summary>
        private void preparePlyData()
        {
            PlyList = new ObservableCollection<string>
                (
                    db.GetItems<Costs>(x => x.ply != null)
                    .Select(x => x.ply)
                    .GroupBy(e => e)
                    .Select(y => y.Key)
                    .OrderBy(z => z)
                    .ToList()
                );
        }

        /// <summary>
        /// Reads the current Ply, so Ply must be assigned before this runs; it gives the distinct,
        /// sorted group codes for that ply.
        /// </summary>
        private void prepareProductTypeData()
        {
            ProductTypeList = new ObservableCollection<string>
                (
                    db.GetItems<Costs>(x => x.ply == Ply)
                    .Select(x => x.group_code)
                    .GroupBy(e => e)
                    .Select(y => y.Key)
                    .OrderBy(z => z)
                    .ToList()
                );
        }

        /// <summary>
        /// Filters on both current Ply and ProductType; each distinct count code becomes one
        /// unchecked checkbox item, and items are sorted by name.
        /// </summary>
        private void prepareProductData()
        {
            ProductList = new ObservableCollection<ListViewCheckBoxModel>
                (
                    db.GetItems<Costs>(x => x.ply == Ply && x.group_code == ProductType)
                    .Select(x => x.count_code)
                    .GroupBy(e => e)
                    .Select(y => new ListViewCheckBoxModel()
                    {
                        DisplayName = y.Key,
                        Selected = false,
                        Image = "ic_checkbox_outline.png"
                    })
                    .OrderBy(z => z.DisplayName)
                    .ToList()
                );
        }
        #endregion

        #region TAP SELECT P/P/P
        /// <summary>
        /// A new Command is built on every get. The parameter "pre" or "next" moves the index by
        /// one only inside the list bounds, so "next" at position 2 of 3 does nothing. Each move
        /// updates the counter, Product and ListData, in that order. Any other parameter is
        /// ignored.
        /// </summary>
        public Command TapChangeCommand
        {
            get => new Command(obj =>
            {
                if (obj != null)
                {
                    switch (obj)
                    {
                        case "pre":
                            if (selectedProductPos > 0)
                            {
                                selectedProductPos--;
                                UpdateCenterText();
                                Product = selectedProducts[selectedProductPos];
                                prepareSpecificationData(Product);
                            }
                            break;

                        case "next":
                            if (selectedProductPos < selectedProductsCount - 1)
                            {
                                selectedProductPos++;
                                UpdateCenterText();
                                Product = selectedProducts[selectedProductPos];
                                prepareSpecificationData(Product);
                            }
                            break;
                    }
                }
            });
        }
        #endregion

        #region SUBMIT
        ICommand _SubmitCommand;
        public ICommand SubmitCommand => _SubmitCommand;

        /// <summary>
        /// Passes the three strings unchanged; Product may be a ", "-joined list from the selection
        /// message. PushAsync is not awaited.
        /// </summary>
        private void OnSubmitTapped(object s)
        {
            if (Validator.validateQaSpecification(Ply, ProductType, Product))
            {
                Application.Current.MainPage.Navigation.PushAsync(new QaSpecificationDetailScreen(Ply, ProductType, Product));
            }
        }
        #endregion

        #region SELECT PLY , PRODUCT TYPE , PRODUCT
        ICommand _PlyCommand;
        public ICommand PlyCommand => _PlyCommand;

        /// <summary>
        /// An empty but non-null list still opens the sheet; only a null list shows the no-record
        /// toast.
        /// </summary>
        private void OnPlyTapped(object s)
        {
            if (PlyList != null)
            {
                ShowDialogSheet(InstaSelectType.PLY);
            }
            else
            {
                ToastMsgShort(AppResources.Msg_NoRecordFound);
            }
        }

        ICommand _ProTypeCommand;
        public ICommand ProTypeCommand => _ProTypeCommand;

        /// <summary>
        /// A null list means no ply has been chosen yet, hence the prompt to select a ply.
        /// </summary>
        private void OnProTypeTapped(object s)
        {
            if (ProductTypeList != null)
            {
                ShowDialogSheet(InstaSelectType.PRODUCT_TYPE);
            }
            else
            {
                ToastMsgShort(AppResources.Lbl_SelectPly);
            }
        }

        ICommand _ProductCommand;
        public ICommand ProductCommand => _ProductCommand;

        /// <summary>
        /// The checkbox screen receives the live ProductList; Product changes later through the
        /// SelectProductMessage handler, not here.
        /// </summary>
        private void OnProductTapped(object s)
        {
            if (ProductList != null)
            {
                Application.Current.MainPage.Navigation.PushAsync(new ListViewCheckBoxScreen(ProductList));
            }
            else
            {
                ToastMsgShort(AppResources.Lbl_SelectProductType);
            }
        }
        #endregion

        /// <summary>
        /// Shows an action sheet for the given level and applies the choice. Because it is async
        /// void, callers do not wait for it, and any exception is not returned to them.
        /// </summary>
        private async void ShowDialogSheet(InstaSelectType type)
        {
            string action = null;
            switch (type)
            {
                case InstaSelectType.PLY:
                    action = await Application.Current.MainPage.DisplayActionSheet("PLY", "Cancel", null, PlyList.Select(name => name).ToArray());
                    break;
                case InstaSelectType.PRODUCT_TYPE:
                    action = await Application.Current.MainPage.DisplayActionSheet("PRODUCT TYPE", "Cancel", null, ProductTypeList.Select(name => name).ToArray());
                    break;
                case InstaSelectType.PRODUCT:
                    action = await Application.Current.MainPage.DisplayActionSheet("PRODUCT", "Cancel", null, ProductList.Select(x => x.DisplayName).ToArray());
                    break;
            }

            // A dismissed sheet yields null or empty, and the cancel button yields "Cancel"; both
            // leave every value unchanged.
            if (!string.IsNullOrEmpty(action) && !action.Equals("Cancel"))
            {
                switch (type)
                {
                    case InstaSelectType.PLY:
                        // Lower levels are cleared and reset to their placeholders, so a product
                        // type or product from the previous ply cannot be submitted with the new
                        // ply.
                        ProductTypeList = null;
                        ProductList = null;

                        ProductType = AppResources.Lbl_SelectProductType;
                        Product = AppResources.Lbl_SelectProduct;
                        // Ply must be set before prepareProductTypeData, because that query
                        // filters on the property.
                        Ply = action;

                        prepareProductTypeData();
                        break;
                    case InstaSelectType.PRODUCT_TYPE:
                        // Only the product level is reset here; the chosen ply and its
                        // product-type list stay as they are.
                        ProductList = null;

                        Product = AppResources.Lbl_SelectProduct;
                        // ProductType is assigned before prepareProductData, which filters on it
                        // together with Ply.
                        ProductType = action;
                        prepareProductData();
                        break;
                    case InstaSelectType.PRODUCT:
                        Product = action;
                        break;
                }
            }
        }

        #region PREPARE QA SPECIFICATION DATA

        /// <summary>
        /// Looks up the Costs row for the current Ply and ProductType and the given count code, and
        /// takes the first match.
        /// </summary>
        private void prepareSpecificationData(string _Product)
        {
            var rows = db.GetItems<Costs>(x => x.ply == Ply && x.group_code == ProductType && x.count_code == _Product).ToList();
            // When nothing matches, a new Costs is used, so the value rows show that object's
            // default field values instead of throwing.
            Costs row = rows.Count > 0 ? rows[0] : new Costs();

            // Builds a fixed layout. Heading rows have an empty Description, IsNotHeading false
            // and the c_50 background; value rows are white with c_dark_gray text. Both resource
            // keys must exist in the application resources, or the lookup fails.
            ListData = new ObservableCollection<QaSpecificationModel>()
            {
                new QaSpecificationModel { Title = "Product", Description = _Product, BackColor = (Color)Application.Current.Resources["c_50"], IsNotHeading = true, TextColor = Color.Black},
                new QaSpecificationModel { Title = "Blend Variation", Description = row.blend_var, BackColor = (Color)Application.Current.Resources["c_50"], IsNotHeading = true, TextColor = Color.Black },
                new QaSpecificationModel { Title = "Count & Test Parameter", Description = "", BackColor = (Color)Application.Current.Resources["c_50"], IsNotHeading = false, TextColor = Color.Black },
                new QaSpecificationModel { Title = "Actual Count", Description = row.actual_count, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Count CV %", Description = row.count_cv_perc, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Strength CV%", Description = row.strength_cv_perc, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "CSP", Description = row.csp, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Uster & Imperfection Value (UT4)", Description = "", BackColor = (Color)Application.Current.Resources["c_50"], IsNotHeading = false, TextColor = Color.Black },
                new QaSpecificationModel { Title = "U %", Description = row.u_perc, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Thin / Km (-50%)", Description = row.thin_km, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Thick / Km (+50%)", Description = row.thick_km, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Neps / Km (+200%)", Description = row.neps_km, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Total", Description = row.total, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Hairiness Value", Description = "", BackColor = (Color)Application.Current.Resources["c_50"], IsNotHeading = false, TextColor = Color.Black },
                new QaSpecificationModel { Title = "Hairiness Index", Description = row.Hairy_index, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Single Yarn Strength Results (UTR4)", Description = "", BackColor = (Color)Application.Current.Resources["c_50"], IsNotHeading = false, TextColor = Color.Black },
                new QaSpecificationModel { Title = "RKM", Description = row.rkm, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "CV % of RKM", Description = row.cv_perc_of_rkm, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Elongation %", Description = row.elongation_perc, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Elongation CV %", Description = row.elongation_cv_perc, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Twist Results", Description = "", BackColor = (Color)Application.Current.Resources["c_50"], IsNotHeading = false, TextColor = Color.Black },
                new QaSpecificationModel { Title = "TPI", Description = row.TPI, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "CV % of TPI", Description = row.cv_perc_tpi, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Classimat fault / 100km (Classimat-III)", Description = "", BackColor = (Color)Application.Current.Resources["c_50"], IsNotHeading = false, TextColor = Color.Black },
                new QaSpecificationModel { Title = "Short thick / 100km", Description = row.short_thick, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Obj. fault / 100km", Description = row.obj_fault, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Long thick / 100km", Description = row.long_thick, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Long thin / 100km", Description = row.long_thin, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
                new QaSpecificationModel { Title = "Total fault  / 100km", Description = row.total_fault, BackColor = Color.White, IsNotHeading = true, TextColor = (Color)Application.Current.Resources["c_dark_gray"] },
            };
        }
        #endregion
    }
}

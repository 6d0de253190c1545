/*
 * Runs a cascading quote form. Choosing a ply reloads the product types from the local Costs
 * table, and choosing a product type reloads the products, which the user ticks on a checkbox
 * screen and which come back through a messaging-center message. The trade type drives the
 * payment-term and freight lists. Setting DomExp in the constructor is what fills those two lists.
 * On submit, the choices are validated and posted as a QuoteMaster JSON object. The reply becomes
 * a list of summary rows on a detail screen, which takes the place of this page in the navigation
 * stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Mileren.Services;
using Mileren.Database;
using Mileren.Models;
using Mileren.Pages.Quotes;
using Mileren.Messages;
using Mileren.Enums;
using Mileren.Other;
using Mileren.WebService;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Mileren.Resx;
using System.Globalization;
using Mileren.Pages.Other;

namespace Mileren.ViewModels
{
    /// <summary>
    /// Holds every form value as a bindable property. Each picker list stays null until the step
    /// before it is done, and the commands test for that null.
    /// </summary>
    public class InstaQuoteViewModel : ViewModelBase
    {
        /// <summary>
        /// Local database, taken once from the App and queried by every Prepare method.
        /// </summary>
        DatabaseClass db;

        /// <summary>
        /// DomExp is set first. Because _DomExp starts as null, the assignment counts as a change,
        /// and the setter fills the payment-term and freight lists. Ply, ProductType and Product
        /// start as the same placeholder labels that ShowDialogSheet restores when an upstream
        /// choice changes. Only the ply list is loaded here, so ProductTypeList and ProductList
        /// stay null until a ply and a product type are picked.
        /// </summary>
        public InstaQuoteViewModel()
        {
            db = App.GetDbInstance();

            DomExp = TradeType.DOM.ToString();
            Ply = AppResources.Lbl_SelectPly;
            ProductType = AppResources.Lbl_SelectProductType;
            Product = AppResources.Lbl_SelectProduct;
            CustomFreight = "";
            CustomDestination = "";

            PreparePlyData();

            SubscribeSelectProductMessage();

        }

        /// <summary>
        /// Receives the ticked products from the checkbox screen and stores them as one string. For
        /// example, ["20/1", "30/1"] becomes "20/1, 30/1", which getQuote later splits on ',' and
        /// trims back into ["20/1", "30/1"].
        /// </summary>
        void SubscribeSelectProductMessage()
        {

            MessagingCenter.Subscribe<SelectProductMessage>(this, "SelectProductMessage", (message) =>
            {
                // An empty selection restores the placeholder label, so no stale product names are
                // kept.
                if (message.SelectedProductList.Count() > 0)
                    Product = string.Join(", ", message.SelectedProductList);
                else
                    Product = AppResources.Lbl_SelectProduct;
            });
        }

        /// <summary>
        /// The picker lists below share one pattern: the setter replaces the whole collection and
        /// raises a change. Assigning null is how a downstream list is marked as not ready.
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
        /// ProductList is handed by reference to ListViewCheckBoxScreen, so ticks made there change
        /// these same items.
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

        ObservableCollection<string> _FreightList;
        public ObservableCollection<string> FreightList
        {
            get => _FreightList;
            set
            {
                _FreightList = value;
                OnPropertyChanged(nameof(FreightList));
            }
        }

        ObservableCollection<string> _PayTermList;
        public ObservableCollection<string> PayTermList
        {
            get => _PayTermList;
            set
            {
                _PayTermList = value;
                OnPropertyChanged(nameof(PayTermList));
            }
        }
        void PreparePlyData()
        {
            // Each of the three lists is reduced to distinct values in the default string order.
            // GroupBy followed by Key works the same as Distinct.
            PlyList = new ObservableCollection<string>(
                db.GetItems<Costs>(x => x.ply != null).Select(x => x.ply)
                .GroupBy(e => e)
                .Select(y => y.Key).OrderBy(z => z).ToList()
            );
        }

        /// <summary>
        /// Filters on the current Ply, so Ply must already hold the picked value. ShowDialogSheet
        /// assigns it before it calls this method.
        /// </summary>
        void PrepareProductTypeData()
        {
            ProductTypeList = new ObservableCollection<string>(
              db.GetItems<Costs>(x => x.ply == Ply).Select(x => x.group_code)
              .GroupBy(e => e)
              .Select(y => y.Key).OrderBy(z => z).ToList()
          );
        }

        /// <summary>
        /// Needs both Ply and ProductType set. Each distinct count_code becomes an unticked
        /// checkbox item with the outline image, sorted by its display name.
        /// </summary>
        void PrepareProductData()
        {
            ProductList = new ObservableCollection<ListViewCheckBoxModel>(
              db.GetItems<Costs>(x => x.ply == Ply && x.group_code == ProductType).Select(x => x.count_code)
              .GroupBy(e => e)
              .Select(
              y => new ListViewCheckBoxModel
              {
                  DisplayName = y.Key,
                  Selected = false,
                  Image = "ic_checkbox_outline.png"
              }
              ).OrderBy(z => z.DisplayName).ToList()
          );
        }

        /// <summary>
        /// Resets PayTerm to its placeholder, so a switch of trade type drops any term picked
        /// before. Rows are grouped on pay_term, and the first row of each group supplies the text,
        /// so each term is listed once. Unlike the other lists, this one is not sorted.
        /// </summary>
        void PreparePayTermData()
        {
            PayTerm = AppResources.Lbl_SelectPaymentTerm;

            PayTermList = new ObservableCollection<string>(
                db.GetItems<PaymentTerms>(x => x.dom_exp == DomExp).GroupBy(y => y.pay_term).Select(a => a.FirstOrDefault().pay_term).ToList()
                );
        }

        /// <summary>
        /// Builds the freight choices for the current trade type. In both branches the default
        /// choice is put at index 0, ahead of the database rows.
        /// </summary>
        void PrepareFreightData()
        {
            Expression<Func<Freight, bool>> exp = x => true;
            // A port picked under the other trade type is dropped along with it.
            selectedFreight = "";
            // Domestic trade: the default is "EXMILL", and the rest are Indian ports sorted by
            // port name.
            if (DomExp.Equals(TradeType.DOM.ToString()))
            {
                Freight = "EXMILL";
                // The filter reads Freight, so Freight has to be set on the line above first. Rows
                // whose port is already "EXMILL" are left out so the default is not listed twice.
                exp = (x) => x.country == "INDIA" && x.port != Freight;
                var freightLst = db.GetItems(exp).GroupBy(y => y.port).OrderBy(y => y.FirstOrDefault().port).Select(z => z.FirstOrDefault().port.Trim()).ToList();
                freightLst.Insert(0, Freight);
                FreightList = new ObservableCollection<string>(freightLst);
            }
            else
            {
                // Export trade: the default is "FOB", and the rest are non-Indian rows.
                Freight = "FOB";
                // This compares country, not port, with "FOB", and drops rows whose country is
                // that value.
                exp = (x) => x.country != "INDIA" && x.country != Freight;
                // Grouping is by country and port, and the order and the label come from the first
                // row of each group, so each "COUNTRY - PORT" entry appears once.
                var freightLst = db.GetItems(exp).GroupBy(y => new { y.country, y.port }).OrderBy(y => y.FirstOrDefault().country).Select(z => z.FirstOrDefault().country.Trim() + " - " + z.FirstOrDefault().port.Trim()).ToList();
                freightLst.Insert(0, Freight);
                FreightList = new ObservableCollection<string>(freightLst);
            }
        }

        /// <summary>
        /// The setter raises no property change. It only rebuilds the payment-term and freight
        /// lists, and only when the value really differs, so assigning the same trade type again
        /// keeps the user's choices.
        /// </summary>
        string _DomExp;
        public string DomExp
        {
            get => _DomExp;
            set
            {
                if (_DomExp != value)
                {
                    _DomExp = value;
                    PreparePayTermData();
                    PrepareFreightData();
                }
            }
        }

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

        string _Freight;
        public string Freight
        {
            get => _Freight;
            set
            {
                _Freight = value;
                OnPropertyChanged(nameof(Freight));
            }
        }

        string _PayTerm;
        public string PayTerm
        {
            get => _PayTerm;
            set
            {
                _PayTerm = value;
                OnPropertyChanged(nameof(PayTerm));
            }
        }

        /// <summary>
        /// Sent only when destinationType is not "predefined". Otherwise getQuote sends "0".
        /// </summary>
        string _CustomFreight;
        public string CustomFreight
        {
            get => _CustomFreight;
            set
            {
                _CustomFreight = value;
                OnPropertyChanged(nameof(CustomFreight));
            }
        }
        string _CustomDestination;
        public string CustomDestination
        {
            get => _CustomDestination;
            set
            {
                _CustomDestination = value;
                OnPropertyChanged(nameof(CustomDestination));
            }
        }

        /// <summary>
        /// Has no initial value, so it is null until the view sets it, and it is sent as it stands.
        /// </summary>
        string _Commission;
        public string Commission
        {
            get => _Commission;
            set
            {
                _Commission = value;
                OnPropertyChanged(nameof(Commission));
            }
        }


        /// <summary>
        /// A new Command is built on every read of this property. After validation passes, it opens
        /// the QA specification screen with the three product choices.
        /// </summary>
        public Command SubmitCommand => new Command((s) =>
        {
            if (Validator.validateQaSpecification(Ply, ProductType, Product))
            {
                App.Current.MainPage.Navigation.PushAsync(new QaSpecificationDetailScreen(Ply, ProductType, Product));
            }
        });


        public Command SubmitInstaCommand => new Command(async (s) =>
        {
            // Nothing is sent unless validation passes. destinationType starts as "" until the
            // page's predefined or custom radio button sets it.
            if (Validator.validateInsta(Ply, ProductType, Product, destinationType, CustomFreight, CustomDestination, PayTerm, Commission))
            {
                await getQuote();
            }
        });

        /// <summary>
        /// PlyList is filled in the constructor. A null list means there is nothing to offer, and a
        /// toast is shown instead of a sheet.
        /// </summary>
        public Command PlyCommand => new Command(async s =>
        {
            if (PlyList != null)
            {
                await ShowDialogSheet(InstaSelectType.PLY);
            }
            else
                UtilsFunctions.ToastMsgShort(AppResources.Msg_NoRecordFound);
        });

        /// <summary>
        /// ProductTypeList stays null until a ply is chosen, and it is set back to null whenever
        /// the ply changes, so the toast asks for a ply.
        /// </summary>
        public Command ProTypeCommand => new Command(async s =>
        {
            if (ProductTypeList != null)
            {
                await ShowDialogSheet(InstaSelectType.PRODUCT_TYPE);
            }
            else
                UtilsFunctions.ToastMsgShort(AppResources.Lbl_SelectPly);
        });

        /// <summary>
        /// Products are picked on the checkbox screen rather than through an action sheet. The
        /// result comes back through SelectProductMessage.
        /// </summary>
        public Command ProductCommand => new Command(async s =>
        {
            if (ProductList != null)
            {
                await App.Current.MainPage.Navigation.PushAsync(new ListViewCheckBoxScreen(ProductList));
            }
            else
                UtilsFunctions.ToastMsgShort(AppResources.Lbl_SelectProductType);
        });

        /// <summary>
        /// No null check here or in PayTermCommand, because the constructor's DomExp assignment
        /// fills both lists.
        /// </summary>
        public Command FreightCommand => new Command(async s =>
        {
            await ShowDialogSheet(InstaSelectType.FREIGHT);
        });

        public Command PayTermCommand => new Command(async s =>
        {
            await ShowDialogSheet(InstaSelectType.PAY_TERM);
        });

        /// <summary>
        /// Fixed application type. It is sent as application_type and shown title-cased on the
        /// detail screen.
        /// </summary>
        public string appType = "weaving";
        /// <summary>
        /// The page's radio buttons set this. When it is "predefined", the custom freight value is
        /// sent as "0".
        /// </summary>
        public string destinationType = "";
        public string selectedFreight = "";
        /// <summary>
        /// Works in two steps. It first shows an action sheet built from the list that matches the
        /// type, then writes the chosen text back to the matching property.
        /// </summary>
        async Task ShowDialogSheet(InstaSelectType type)
        {
            string actionResult = null;
            switch (type)
            {
                case InstaSelectType.PLY:
                    actionResult = await App.Current.MainPage.DisplayActionSheet("PLY", "Cancel", null, PlyList.Select(x => x).ToArray());
                    break;
                case InstaSelectType.PRODUCT_TYPE:
                    actionResult = await App.Current.MainPage.DisplayActionSheet("PRODUCT TYPE", "Cancel", null, ProductTypeList.Select(x => x).ToArray());
                    break;
                case InstaSelectType.PRODUCT:
                    actionResult = await App.Current.MainPage.DisplayActionSheet("PRODUCT", "Cancel", null, ProductList.Select(x => x.DisplayName).ToArray());
                    break;
                case InstaSelectType.PAY_TERM:
                    actionResult = await App.Current.MainPage.DisplayActionSheet("PAYMENT TERMS", "Cancel", null, PayTermList.Select(x => x).ToArray());
                    break;
                case InstaSelectType.FREIGHT:
                    actionResult = await App.Current.MainPage.DisplayActionSheet("FREIGHT", "Cancel", null, FreightList.Select(x => x).ToArray());
                    break;

            }

            // DisplayActionSheet gives null when the sheet is dismissed, and the cancel text when
            // Cancel is tapped. In both cases nothing changes.
            if (!string.IsNullOrEmpty(actionResult) && !actionResult.Equals("Cancel"))
                switch (type)
                {
                    // The downstream lists and labels are cleared before the new ply is stored. A
                    // product type or product from the old ply can then never stay paired with the
                    // new one. Only the product-type list is rebuilt, and products wait for a
                    // product type.
                    case InstaSelectType.PLY:
                        ProductTypeList = null;
                        ProductList = null;
                        ProductType = AppResources.Lbl_SelectProductType;
                        Product = AppResources.Lbl_SelectProduct;
                        Ply = actionResult;
                        PrepareProductTypeData();
                        break;
                    // Same cascade one level lower: the products are cleared, then rebuilt for the
                    // new product type under the current ply.
                    case InstaSelectType.PRODUCT_TYPE:
                        ProductList = null;
                        Product = AppResources.Lbl_SelectProduct;
                        ProductType = actionResult;
                        PrepareProductData();
                        break;
                    // Takes a single product from a sheet. ProductCommand uses the checkbox
                    // screen, so this path is reached only through a direct call with PRODUCT.
                    case InstaSelectType.PRODUCT:
                        Product = actionResult;
                        break;
                    case InstaSelectType.PAY_TERM:
                        PayTerm = actionResult;
                        break;
                    case InstaSelectType.FREIGHT:
                        Freight = actionResult;
                        // selectedFreight, and not Freight, is what getQuote sends as
                        // country_port. The constructor and PrepareFreightData set Freight to the
                        // default and selectedFreight to "", which getQuote also sends as the
                        // default, until the user picks from the freight sheet or the page's
                        // radio buttons copy Freight in or clear it.
                        selectedFreight = Freight;
                        break;
                }
        }

        /// <summary>
        /// Shows the busy dialog, builds the request from the current properties, wraps it under a
        /// "QuoteMaster" key, posts it, and passes both the request and the reply on.
        /// </summary>
        async Task getQuote()
        {
            UtilsFunctions.ShowHideProDialog(true, "Please Wait...");
            JObject data = new JObject();
            // The trade type string (DOM or EXP) is what is sent as the quote currency.
            data.Add("quote_currency", DomExp);
            data.Add("application_type", appType);
            data.Add("ply", Ply);
            data.Add("group_code", ProductType);
            data.Add("destination_type", destinationType);
            // The country and port are taken from the freight text the user picked, not from the
            // Freight label, and the trade type decides how the text is read.
            data.Add("country_port", UtilsFunctions.GetCountryPortFromString(selectedFreight, DomExp));
            data.Add("custom_freight", destinationType == "predefined" ? "0" : CustomFreight);
            data.Add("custom_destination", CustomDestination);
            data.Add("payment_terms", PayTerm);
            data.Add("commission", Commission);
            data.Add("quote_text", "");
            data.Add("user_id", AppSettings.GetUserId());
            // The user type enum is sent as its integer value.
            data.Add("user_type", (int)AppSettings.GetUserType());
            // Product holds names joined with ", ". Splitting on ',' leaves a leading space on
            // every name but the first, and Trim removes it.
            data.Add("products", new JArray(Product.Split(',').Select(x => x.Trim()).ToArray()));

            JObject jQuoteMaster = new JObject();
            jQuoteMaster.Add("QuoteMaster", data);

            var jsonResult = await ApiManager.PostRequestInstaquote("/quote_masters/mobile_add.json", jQuoteMaster);
            // The busy dialog opened above is closed only in PrepareInstaDetailData's finally
            // block. If building the request throws before that point, the dialog stays on screen.
            PrepareInstaDetailData(jQuoteMaster, jsonResult);
        }
        /// <summary>
        /// Turns the reply into display rows, in this order: the request summary, an optional
        /// commission row, an exchange-rate row for exports, a grey separator, a header, then one
        /// row per product price. A null reply, or one with a missing key, throws inside the try.
        /// The error is logged and no screen is pushed, but the finally block still closes the busy
        /// dialog.
        /// </summary>
        void PrepareInstaDetailData(JObject jsonRequest, JObject quoteResult)
        {
            try
            {
                // A fixed en-US TextInfo makes the title-casing the same on every device.
                // "weaving" becomes "Weaving".
                TextInfo txtInfo = new CultureInfo("en-US", false).TextInfo;
                IList<QaSpecificationModel> lstSpec = new List<QaSpecificationModel>();

                lstSpec.Add(new QaSpecificationModel
                {
                    Title = "You have requested Instaquote for Application",
                    Description = txtInfo.ToTitleCase(appType),
                    BackColor = Color.White,
                    IsNotHeading = true,
                    TitleTextColor = Color.Black,
                    TextColor = (Color)Application.Current.Resources["c_dark_gray"]
                });
                lstSpec.Add(new QaSpecificationModel
                {
                    Title = "Ply",
                    Description = Ply,
                    BackColor = Color.White,
                    IsNotHeading = true,
                    TitleTextColor = Color.Black,
                    TextColor = (Color)Application.Current.Resources["c_dark_gray"]
                });
                lstSpec.Add(new QaSpecificationModel
                {
                    Title = "Product Type",
                    Description = ProductType,
                    BackColor = Color.White,
                    IsNotHeading = true,
                    TitleTextColor = Color.Black,
                    TextColor = (Color)Application.Current.Resources["c_dark_gray"]
                });
                // The destination text comes from the server reply, not from the local freight
                // choice.
                lstSpec.Add(new QaSpecificationModel
                {
                    Title = "Destination",
                    Description = (string)quoteResult["freight_destination"],
                    BackColor = Color.White,
                    IsNotHeading = true,
                    TitleTextColor = Color.Black,
                    TextColor = (Color)Application.Current.Resources["c_dark_gray"]
                });
                lstSpec.Add(new QaSpecificationModel
                {
                    Title = "Payment Terms",
                    Description = PayTerm,
                    BackColor = Color.White,
                    IsNotHeading = true,
                    TitleTextColor = Color.Black,
                    TextColor = (Color)Application.Current.Resources["c_dark_gray"]
                });
                // The commission row appears only when the helper allows it for an empty argument.
                if(UtilsFunctions.canAddCommission(""))
                    lstSpec.Add(new QaSpecificationModel
                    {
                        Title = "Commission(%)",
                        Description = Commission,
                        BackColor = Color.White,
                        IsNotHeading = true,
                        TitleTextColor = Color.Black,
                        TextColor = (Color)Application.Current.Resources["c_dark_gray"]
                    });
                // Domestic quotes keep "Rs. ". Exports switch to "$ " and add a row with the rupee
                // value of one dollar from curr_rate.
                string currencySymbol = "Rs. ";
                if (DomExp.Equals(TradeType.EXP.ToString()))
                {
                    currencySymbol = "$ ";
                    lstSpec.Add(new QaSpecificationModel
                    {
                        Title = "Exchange Rate $ 1",
                        Description = "Rs. " + (string)quoteResult["curr_rate"],
                        BackColor = Color.White,
                        IsNotHeading = true,
                        TitleTextColor = Color.Black,
                        TextColor = (Color)Application.Current.Resources["c_dark_gray"]
                    });
                }

                // A blank grey row with IsNotHeading false acts as the section break before the
                // price table.
                lstSpec.Add(new QaSpecificationModel
                {
                    Title = "",
                    Description = "",
                    BackColor = (Color)Application.Current.Resources["c_gray"],
                    IsNotHeading = false,
                    TextColor = Color.Black
                });

                lstSpec.Add(new QaSpecificationModel
                {
                    Title = "Product",
                    Description = "Our Offer",
                    BackColor = (Color)Application.Current.Resources["c_50"],
                    IsNotHeading = true,
                    TitleTextColor = Color.Black,
                    TextColor = Color.Black
                });

                // Prices are read from this key for both trade types. Only the symbol in front of
                // them changes.
                JObject jOurOffer = (JObject)quoteResult["product_final_cost_usd"];

                // Both lists come from the same Properties() order, so index i pairs a product
                // with its price. For example, {"20/1": "2.45"} on an export quote gives the title
                // "20/1" and the text "$ 2.45 per kg.".
                IList<string> productItems = jOurOffer.Properties().Select(p => p.Name).ToList();
                IList<string> productPrices = jOurOffer.Properties().Select(p => (string)p.Value).ToList();

                for (int i = 0; i < productItems.Count; i++)
                {
                    lstSpec.Add(new QaSpecificationModel
                    {
                        Title = productItems[i],
                        Description = currencySymbol + productPrices[i] + " per kg.",
                        BackColor = Color.White,
                        IsNotHeading = true,
                        TitleTextColor = (Color)Application.Current.Resources["c_dark_gray"],
                        TextColor = (Color)Application.Current.Resources["c_dark_gray"]
                    });
                }

                // The current top page is saved first. After the detail screen is pushed, that
                // page is removed, so Back from the detail skips the form. The push is not
                // awaited, so the removal starts right after the push begins.
                var lastPage = App.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                App.Current.MainPage.Navigation.PushAsync(new InstaQuoteDetailScreen(jsonRequest, lstSpec, DomExp));
                App.Current.MainPage.Navigation.RemovePage(lastPage);
            }
            catch (Exception ex)
            {
                // Any failure while building the rows is only logged. The user stays on the form.
                UtilsExceptionLogger.LogException(ex);
            }
            finally
            {
                // Closes the dialog opened in getQuote on success and on failure alike.
                UtilsFunctions.ShowHideProDialog(false, null);
            }
        }
    }
}

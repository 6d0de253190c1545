/*
 * Builds a contact page with two parts: a grouped list of department contacts bound to the XAML
 * list view, and a grid of office address cards built in code. The constructor loads the XAML
 * first, then SetUpListData fills the list and ends by calling GenerateGrid. GenerateGrid places
 * one card per office, each made by GenerateAddressGridCell, which builds its icon-and-text lines
 * through GenerateRow. Colors and styles are read from Application.Current.Resources, so those
 * keys must exist by the time the page is constructed. Selecting a list row does nothing but clear
 * the selection again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mileren.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using Plugin.LocalNotifications;
using Mileren.Resx;

namespace Mileren.Pages.Other
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsScreen : ContentPage
    {
        public ContactUsScreen()
        {
            // InitializeComponent must run before SetUpListData, because listView and gridLayout
            // are created by the XAML and would still be null before it.
            InitializeComponent();
            SetUpListData();
        }

        /// <summary>
        /// Setting SelectedItem to null raises this handler a second time with a null item; the
        /// early return ends that second call. The reset leaves no row highlighted, so tapping the
        /// same row again raises the event again.
        /// </summary>
        private void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;

            listView.SelectedItem = null;
        }

        private void SetUpListData()
        {
            // One shared Thickness goes only to the last contact of each group below, and the
            // others keep the default margin. A new last entry in a group needs it to match the
            // existing ones.
            Thickness margin = new Thickness(5, 0, 5, 5);

            // ContactUsList takes a collection initializer and also has a Heading, so each
            // instance is one group of the grouped list view. Heading is set after the
            // initializer.
            var GFList = new ContactUsList()
            {
                new ContactUs() { Name = "Ravi Kulkarni", MobileNo = "+91 90000 00001", SkypeId = "support.skype.id", EmailId = "support@company.example", margin = margin, SkypeIdIsVisible = true }
            };
            GFList.Heading = "G-Force Help";


            var CottonList = new ContactUsList()
            {
                new ContactUs() { Name = "Amit Patil", MobileNo = "+91 90000 00002", EmailId = "cotton@company.example", margin = margin }
            };
            CottonList.Heading = "Cotton (Bales)";

            var YarnList = new ContactUsList()
            {
                new ContactUs() { Name = "Kiran Mehta [Cotton]", MobileNo = "+91 90000 00003", EmailId = "yarn1@company.example" },
                new ContactUs() { Name = "Vijay Rao [Synthetic & Blends]", MobileNo = "+91 90000 00004", EmailId = "yarn2@company.example" },
                new ContactUs() { Name = "Suresh Nair [Mumbai & Gujarat]", MobileNo = "+91 90000 00005", EmailId = "yarn3@company.example", margin = margin }
            };
            YarnList.Heading = "Yarn";

            var GreyFabricList = new ContactUsList()
            {
                new ContactUs() { Name = "Manoj Shah", MobileNo = "+91 90000 00006", EmailId = "grey@company.example", margin = margin }
            };
            GreyFabricList.Heading = "Grey Fabric";

            var FinishFabricList = new ContactUsList()
            {
                new ContactUs() { Name = "Deepak Jain", MobileNo = "+91 90000 00007", EmailId = "finish1@company.example" },
                new ContactUs() { Name = "Prakash Iyer", MobileNo = "+91 90000 00008", EmailId = "finish2@company.example",  margin = margin }
            };
            FinishFabricList.Heading = "Finish Fabric";

            var HRList = new ContactUsList()
            {
                new ContactUs() { Name = "Neha Verma", MobileNo = "+91 90000 00009", EmailId = "hr@company.example", margin = margin }
            };
            HRList.Heading = "HR";

            // The order of this list is the order in which the groups appear on screen.
            List<ContactUsList> GroupedContactUsList = new List<ContactUsList> { GFList, CottonList, YarnList, GreyFabricList, FinishFabricList, HRList };

            listView.ItemsSource = GroupedContactUsList;

            // GenerateGrid is reached only from here, so the address grid is built once, during
            // construction, after the list is bound.
            GenerateGrid();
        }

        private void GenerateGrid()
        {
            // Three rows times two columns gives six cells, matching the six entries added below.
            // With a seventh entry the loops end before reaching it and it is never shown. With
            // fewer entries the index check leaves the last cells empty.
            int row = 3;
            int col = 2;

            List<ContactUs> ContactDetailList = new List<ContactUs>();
            // Addresses and numbers are written with \n and then converted to Environment.NewLine,
            // so each label shows them on several lines. For example, two numbers joined by \n
            // show as two lines in the phone row.
            ContactDetailList.Add(new ContactUs()
            {
                HeaderName = "Factory At Northfield",
                Name = "Sample Textiles Co.",
                Address = "Post Box No.1,\nNorthfield – 100001\nSample State".Replace("\n", Environment.NewLine),
                MobileNo = ("+91-00-0000001\n+91-00-0000002").Replace("\n", Environment.NewLine),
                EmailId = "info@company.example",
            });
            ContactDetailList.Add(new ContactUs()
            {
                HeaderName = "Factory At Southfield",
                Name = "Sample Textiles Co.",
                Address = "12 Example Road,\nSouthfield – 100002\nSample State".Replace("\n", Environment.NewLine),
                MobileNo = ("+91-00-0000003\n+91-00-0000004").Replace("\n", Environment.NewLine),
                EmailId = "info@company.example",
            });
            ContactDetailList.Add(new ContactUs()
            {
                HeaderName = "Head Office",
                Name = "Sample Textiles Co.",
                Address = "Unit 1, Example House,\n2 Market Street\nCentral City – 100003".Replace("\n", Environment.NewLine),
                MobileNo = ("+91-00-0000005\n+91-00-0000006").Replace("\n", Environment.NewLine),
                EmailId = "office@company.example",
            });
            ContactDetailList.Add(new ContactUs()
            {
                HeaderName = "Branch Office",
                Name = "Sample Textiles Co.",
                Address = "Near Example Tower,\nStation Road,\nWest Town – 100004".Replace("\n", Environment.NewLine),
                MobileNo = ("+91-00-0000007,\n+91-00-0000008").Replace("\n", Environment.NewLine),
                EmailId = "info@company.example",
            });
            // This entry and the next set EmailIdIsVisible to false, so their cards have no e-mail
            // row.
            ContactDetailList.Add(new ContactUs()
            {
                HeaderName = "City Office",
                Name = "Sample Textiles Co.",
                Address = "5, Cloth Market,\nEast Town – 100005".Replace("\n", Environment.NewLine),
                MobileNo = "+91-00-0000009",
                EmailId = "",
                EmailIdIsVisible = false,
            });
            ContactDetailList.Add(new ContactUs()
            {
                HeaderName = "Bio Plant",
                Name = "Sample Textiles Co., CSP unit",
                Address = "Survey No.:1, Example Village,\nSouthfield – 100002".Replace("\n", Environment.NewLine),
                MobileNo = ("+91-00-0000003\n+91-00-0000004").Replace("\n", Environment.NewLine),
                EmailId = "",
                EmailIdIsVisible = false,
            });

            // Three row and two column definitions with default sizing. These counts must match
            // row and col above, or cells land outside the defined tracks.
            gridLayout.RowDefinitions.Add(new RowDefinition());
            gridLayout.RowDefinitions.Add(new RowDefinition());
            gridLayout.RowDefinitions.Add(new RowDefinition());
            gridLayout.ColumnDefinitions.Add(new ColumnDefinition());
            gridLayout.ColumnDefinitions.Add(new ColumnDefinition());

            int index = 0;

            // Cells are filled row by row. Index 0 goes to column 0 row 0, index 1 to column 1 row
            // 0, index 2 to column 0 row 1, and so on, so the sixth entry lands in column 1 row 2.
            for (int i = 0; i < row; i++) // Row
            {
                for (int j = 0; j < col; j++) // Column
                {
                    // The break leaves only the inner loop. The outer loop still runs its
                    // remaining rows, and each one breaks again at once.
                    if (index >= ContactDetailList.Count)
                        break;

                    ContactUs contact = ContactDetailList[index];
                    index++;

                    Label topLabel = new Label
                    {
                        Text = contact.Name
                    };
                    topLabel.BackgroundColor = Color.Aqua;
                    topLabel.HorizontalTextAlignment = TextAlignment.Center;
                    topLabel.VerticalTextAlignment = TextAlignment.Center;
                    topLabel.HeightRequest = 100;
                    TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += (sender, e) =>
                    {
                        DisplayAlert("Alert", "You have been alerted", "OK");
                    };
                    topLabel.GestureRecognizers.Add(tapGestureRecognizer);

                    // This Children.Add overload takes the column before the row, which is why j
                    // comes before i.
                    gridLayout.Children.Add(GenerateAddressGridCell(contact), j, i);
                }
            }
        }

        /// <summary>
        /// Each card is a vertical stack. A dark header strip holds HeaderName in bold white, and a
        /// padded detail block below it holds the name and the icon rows.
        /// </summary>
        private Frame GenerateAddressGridCell(ContactUs contactUs)
        {
            StackLayout contactUsHolderStackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
            };

            StackLayout stackLayoutHeader = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10),
                BackgroundColor = Color.FromHex("#5C5C5C")
            };
            stackLayoutHeader.Children.Add(new Label
            {
                Text = contactUs.HeaderName,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            });

            StackLayout stackLayoutDetail = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10, 0, 10, 10)
            };
            // This color lookup uses a direct cast. A missing key throws, and a value that is not
            // a Color also throws, unlike the "as Style" lookups used elsewhere.
            stackLayoutDetail.Children.Add(new Label
            {
                Text = contactUs.Name,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = (Color)Application.Current.Resources["colorPrimaryDark"]
            });

            // The address and phone rows are added without any check, so an empty value still
            // produces a row with its icon.
            stackLayoutDetail.Children.Add(GenerateRow("location.png", contactUs.Address));
            stackLayoutDetail.Children.Add(GenerateRow("contact.png", contactUs.MobileNo));

            // Only the visibility flag is checked here. An entry with an empty EmailId still gets
            // an e-mail row unless EmailIdIsVisible is set to false.
            if (contactUs.EmailIdIsVisible)
                stackLayoutDetail.Children.Add(GenerateRow("email.png", contactUs.EmailId));

            // The header is added first so that it sits above the details in the vertical stack.
            contactUsHolderStackLayout.Children.Add(stackLayoutHeader);
            contactUsHolderStackLayout.Children.Add(stackLayoutDetail);

            Frame card = new Frame();
            // Here the lookup is cast with "as", so a non-Style value leaves the frame its default
            // look; a missing key still throws.
            card.Style = Application.Current.Resources["CardViewStyleNoMargin"] as Style;
            card.Content = contactUsHolderStackLayout;
            return card;
        }

        /// <summary>
        /// Builds one horizontal line made of an icon followed by its text. Both style lookups use
        /// "as", so a resource that is not a Style leaves the image or label with its default look.
        /// </summary>
        private StackLayout GenerateRow(string image, string text)
        {
            StackLayout row = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal
            };
            // The string is implicitly converted to an ImageSource, so a plain name such as
            // "location.png" is loaded as a file from the app's platform resources.
            row.Children.Add(new Image
            {
                Source = image,
                Style = Application.Current.Resources["ImageStyleContactUs"] as Style,
            });

            row.Children.Add(new Label
            {
                Text = text,
                Style = Application.Current.Resources["LabelStyleContactUsDefault"] as Style
            });

            return row;
        }
    }
}

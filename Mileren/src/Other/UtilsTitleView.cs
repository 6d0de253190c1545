using Xamarin.Forms;

namespace Mileren.Other
{
    public class UtilsTitleView
    {
        /// <summary>
        /// The navigation bar's two-line title: the title, and below it the subtitle when there is
        /// one. On the dashboard the subtitle is the last sync date.
        /// </summary>
        public static View GetDashboardTitleView(bool isDashboard, string title, string subtitle)
        {
            var titleView = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.Center };
            titleView.Children.Add(new Label { Text = title, TextColor = Color.White, FontAttributes = FontAttributes.Bold, FontSize = 16 });
            if (!string.IsNullOrEmpty(subtitle))
            {
                titleView.Children.Add(new Label { Text = isDashboard ? "Last Sync : " + subtitle : subtitle, TextColor = Color.White, FontSize = 12 });
            }
            return titleView;
        }
    }
}

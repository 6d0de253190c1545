/*
 * ListView that paints even rows white and odd rows with the app resource c_50, the reverse of
 * AlternatingListView.
 */
using Xamarin.Forms;
namespace Mileren.Custom
{
    public class ListViewCustom : ListView
    {
        protected override void SetupContent(Cell pContent, int pIndex)
        {
            base.SetupContent(pContent, pIndex);

            var viewCell = pContent as ViewCell;
            // Cells that are not a ViewCell keep their color.
            if (viewCell != null)
                viewCell.View.BackgroundColor = pIndex % 2 == 0
                   ? Color.White
                   : (Color)Application.Current.Resources["c_50"];
        }

    }
}

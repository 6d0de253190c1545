/*
 * ListView that tints even-indexed rows (0, 2, …) with the app resource c_50 and leaves odd rows
 * white.
 */
using Xamarin.Forms;

namespace Mileren.Custom
{
    public class AlternatingListView : ListView
    {
        public AlternatingListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }

        protected override void SetupContent(Cell content, int index)
        {
            base.SetupContent(content, index);
            (content as ViewCell).View.BackgroundColor = ((index%2) == 0) ? (Color)Application.Current.Resources["c_50"] : Color.White;
        }
    }
}

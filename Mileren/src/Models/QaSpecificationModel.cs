/*
 * A title and description with three Xamarin.Forms colors and one bool flag for the row.
 */
using Xamarin.Forms;

namespace Mileren.Models
{
    public class QaSpecificationModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public bool IsNotHeading { get; set; }
        public Color TitleTextColor { get; set; }
        public Color TextColor { get; set; }
        public Color BackColor { get; set; }
    }
}

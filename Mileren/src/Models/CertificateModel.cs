/*
 * Display record that pairs a name and an image path with a Xamarin.Forms Color.
 */
using Xamarin.Forms;

namespace Mileren.Models
{
    public class CertificateModel
    {
        public string Name { get; set; }
        public string Image { get; set; }
        public Color Color { get; set; }
    }
}

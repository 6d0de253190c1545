/*
 * Shows a carousel of certificate images and keeps the page title in step with the selected slide.
 * The constructor builds a fixed list of certificate models, binds it to the carousel and moves to
 * the requested start position. When the position changes, the handler looks up the name at the
 * new index and sets it as the title.
 */
using Mileren.Models;
using Mileren.Other;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Mileren.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CertificatesScreen : ContentPage
    {

        IList<CertificateModel> _certificates;
        /// <summary>
        /// position goes straight to the carousel with no range check; the default 0 opens on the
        /// first certificate.
        /// </summary>
        public CertificatesScreen(int position = 0)
		{
			// Must run first, because it creates the carousel element used on the next lines.
			InitializeComponent ();
			// Kept in a field so the handler indexes the same list the carousel displays.
			_certificates = GenerateModelData();
			carousel.ItemsSource = _certificates;
			carousel.Position = position;
		}

		/// <summary>
		/// Builds a new list on every call. Several entries share a Name, so the five GOTS images
		/// all show the same title.
		/// </summary>
		public IList<CertificateModel> GenerateModelData()
		{
			return new List<CertificateModel>
			{
				new CertificateModel { Name = "ISO 9001:2008", Image = "iso_1.jpg"},
				new CertificateModel { Name = "ISO 9001:2008", Image = "iso_2.jpg" },
                new CertificateModel {Name = "5 Star Ginning", Image = "star5_certificate.jpg" },
                new CertificateModel {Name = "Star Export House", Image = "certificate2.jpg" },
                new CertificateModel {Name = "GOTS Organic", Image = "gots_1.jpg" },
                new CertificateModel {Name = "GOTS Organic", Image = "gots_2.jpg" },
                new CertificateModel {Name = "GOTS Organic", Image = "gots_3.jpg" },
                new CertificateModel {Name = "GOTS Organic", Image = "gots_4.jpg" },
                new CertificateModel {Name = "GOTS Organic", Image = "gots_5.jpg" },
                new CertificateModel {Name = "OEKO-TEX", Image = "okeotex_certificate.jpg" }
			};
		}

        private void carousel_PositionSelected(object sender, CarouselView.FormsPlugin.Abstractions.PositionSelectedEventArgs e)
        {
            try
            {
                // An index outside _certificates throws, and the exception is logged below, leaving
                // the previous title in place.
                Title = _certificates[e.NewValue].Name;
            }
            catch (Exception ex)
            {
                // The exception is only logged, not rethrown, so the page stays open.
                UtilsExceptionLogger.LogException(ex.ToString());
            }
        }
    }
}

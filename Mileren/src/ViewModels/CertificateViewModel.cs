/*
 * Supplies a certificate list that holds one fixed entry, added in the constructor.
 */
using Mileren.Models;
using Mileren.Other;
using Mileren.Resx;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Mileren.ViewModels
{
    class CertificateViewModel : ViewModelBase
    {

        ObservableCollection<CertificateModel> items;
        public ObservableCollection<CertificateModel> Items
        {
            get
            {
                return items;
            }

            set
            {
                items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public CertificateViewModel()
        {
            Items = new ObservableCollection<CertificateModel>();
            GenerateModelData();
        }

        /// <summary>
        /// Each call appends another copy of the same entry, and the constructor calls it once.
        /// </summary>
        public void GenerateModelData()
        {
            Items.Add(new CertificateModel() { Name = "Certificate 1" , Image = "okeotex_certificate.jpg"});
        }

    }
}

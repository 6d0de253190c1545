/*
 * Keeps a list of checkable items and toggles one each time it is assigned to SelectedItem. A
 * toggle flips the item's Selected flag and checkbox image and adjusts SelectedItemsCounter. The
 * counter starts as the number of items already selected and limits new selections. After every
 * toggle, the display names of all selected items are sent through MessagingCenter as a
 * SelectProductMessage.
 */
using Acr.UserDialogs;
using Mileren.Messages;
using Mileren.Models;
using Mileren.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Mileren.ViewModel
{
    class ListViewCheckBoxViewModel : ViewModelBase
    {
        private ObservableCollection<ListViewCheckBoxModel> _items;
        public ObservableCollection<ListViewCheckBoxModel> Items
        {
            get => _items;
            set
            {
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }
        private int _selectedItemsCounter { get; set; }

        public int SelectedItemsCounter
        {
            get => _selectedItemsCounter;
            set
            {
                _selectedItemsCounter = value;
                OnPropertyChanged(nameof(SelectedItemsCounter));
            }
        }

        /// <summary>
        /// The getter builds a new Command on each read. Running it ignores its argument and shows
        /// an alert through a newly created MainPage.
        /// </summary>
        public ICommand DeleteEintragCommand =>
            new Command<object>(e => new MainPage().DisplayAlert("Bomb Exploded", "GAME OVER", "Retry"));

        public ListViewCheckBoxViewModel(IList<ListViewCheckBoxModel> lists)
        {
            SelectedItemsCounter = lists.Count(x => x.Selected);
            SelectedItem = new ListViewCheckBoxModel();
            Items = new ObservableCollection<ListViewCheckBoxModel>(lists);
        }

        private ListViewCheckBoxModel _selectedItem { get; set; }

        public ListViewCheckBoxModel SelectedItem
        {
            get => _selectedItem;
            // The setter does not compare with the previous value, so assigning the same item
            // twice toggles it on and then off again. Assigning null changes nothing.
            set
            {
                _selectedItem = value;
                HandleSelectedItem();
            }
        }

        void HandleSelectedItem()
        {
            if (SelectedItem != null)
            {
                if (SelectedItem.Selected)
                {
                    SelectedItemsCounter--;
                    SelectedItem.Selected = false;
                    SelectedItem.Image = "ic_checkbox_outline.png";
                    BroadcastSelectedProductList();
                }
                else if (!SelectedItem.Selected && SelectedItemsCounter < 6)
                {
                    SelectedItemsCounter++;
                    SelectedItem.Selected = true;
                    SelectedItem.Image = "ic_checkbox.png";
                    BroadcastSelectedProductList();
                }
                else
                {
                    UserDialogs.Instance.Toast("You cannot select more then 5 products.");
                }
            }
        }

        void BroadcastSelectedProductList()
        {
                // No message is sent while Items is null, as it still is when the constructor
                // assigns SelectedItem.
                if (Items != null)
                {
                    MessagingCenter.Send(new SelectProductMessage()
                    {
                        SelectedProductList = Items.Where(x => x.Selected).Select(x => x.DisplayName).ToList()
                    }, "SelectProductMessage");
                }
        }
    }
}

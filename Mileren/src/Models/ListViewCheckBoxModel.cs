using System.ComponentModel;

namespace Mileren.Models
{
  /// <summary>
  /// One row of the product checklist. Selected and Image change on rows already shown, so every
  /// property notifies the binding.
  /// </summary>
  public class ListViewCheckBoxModel : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    private string _DisplayName;
    public string DisplayName
    {
      get { return _DisplayName; }
      set { _DisplayName = value; OnPropertyChanged(nameof(DisplayName)); }
    }

    private bool _Selected;
    public bool Selected
    {
      get { return _Selected; }
      set { _Selected = value; OnPropertyChanged(nameof(Selected)); }
    }

    private string _Image;
    public string Image
    {
      get { return _Image; }
      set { _Image = value; OnPropertyChanged(nameof(Image)); }
    }

    void OnPropertyChanged(string propertyName)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}

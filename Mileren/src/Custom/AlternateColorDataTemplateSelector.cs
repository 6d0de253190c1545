/*
 * Chooses between two row templates by the item's position in the ListView's List<string> source.
 */
using Xamarin.Forms;
using System.Collections.Generic;

namespace Mileren.Custom
{
    public class AlternateColorDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EvenTemplate { get; set; }
        public DataTemplate UnevenTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {

            // IndexOf gives the first match, so duplicate strings share a template, and -1 (not
            // found) counts as odd.
            if (((List<string>)((ListView)container).ItemsSource).IndexOf(item as string) % 2 != 0) {
                return UnevenTemplate;
            }
            else {
                return EvenTemplate;
            }
        }

    }
}

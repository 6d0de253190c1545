/*
 * ContactUs holds one contact's display fields, with these defaults: email visible, Skype hidden,
 * and a margin of 5 on the left and right. ContactUsList is a List with a Heading, and its
 * ContactUs property returns the list itself, so a binding to it sees the same items.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Mileren.Models
{
    public class ContactUs
    {
        public string Name { get; set; }
        public string MobileNo { get; set; }
        public string SkypeId { get; set; }
        public string EmailId { get; set; }
        public bool SkypeIdIsVisible { get; set; }
        public bool EmailIdIsVisible { get; set; } = true;
        public string Address { get; set; }
        public string HeaderName { get; set; }
        public Thickness margin { get; set; }= new Thickness(5,0,5,0);
    }

    public class ContactUsList : List<ContactUs>
    {
        public string Heading { get; set; }

        public IList<ContactUs> ContactUs => this;
    }

}

/*
 * Message object that carries a list of selected product strings.
 */
using System.Collections.Generic;

namespace Mileren.Messages
{
    public class SelectProductMessage
    {
        public IList<string> SelectedProductList { get; set; }
    }
}

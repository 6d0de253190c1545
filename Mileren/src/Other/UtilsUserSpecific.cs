/*
 * Builds the filter label list for a user type from five localized labels. For MARKETING_HEAD and
 * SALES_PERSON the first label is removed; any other type gets all five. Each call returns a new
 * list.
 */
using System.Collections.Generic;
using Mileren.Enums;
using Mileren.Resx;

namespace Mileren.Other
{
    public class UtilsUserSpecific
    {
        public static IList<string> GetFilterList(UserType LoginUserType)
        {
            var filterList = new List<string> { AppResources.Lbl_ProductSmall, AppResources.Lbl_Agent, AppResources.Lbl_Customer, AppResources.Lbl_City, AppResources.Lbl_SalesPers2 };
            if (LoginUserType == UserType.MARKETING_HEAD)
            {
                filterList.RemoveAt(0);
            }
            else if (LoginUserType == UserType.SALES_PERSON)
            {
                // RemoveRange(0, 1) removes the same single item as RemoveAt(0), so both user
                // types end up with four labels.
                filterList.RemoveRange(0, 1);
            }

            return filterList;
        }
    }
}

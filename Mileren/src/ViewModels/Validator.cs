/*
 * Checks picker selections before navigating; each check shows a toast for the first missing field
 * and returns false, otherwise true.
 */
using Mileren.Other;
using Mileren.Resx;

namespace Mileren.ViewModels
{
    public class Validator
    {
        /// <summary>
        /// Reuses the QA checks first, then checks destination, payment term and commission in that
        /// order. A "custom" destination also needs freight and a destination text; any other
        /// non-empty destination passes. payTerm must be non-null.
        /// </summary>
        public static bool validateInsta(string ply, string productType, string product, string destinationType, string customFreight,
           string customDestination, string payTerm, string commission)
        {
            if (validateQaSpecification(ply,productType,product))
            {
                if (string.IsNullOrEmpty(destinationType))
                {
                    UtilsFunctions.ToastMsgLong("Select Destination");
                }
                else if (payTerm.Equals(AppResources.Lbl_SelectPaymentTerm))
                {
                    UtilsFunctions.ToastMsgLong(AppResources.Lbl_SelectPaymentTerm);
                }
                else if (string.IsNullOrEmpty(commission))
                {
                    UtilsFunctions.ToastMsgLong("Enter Commission");
                }
                else if (destinationType.Equals("custom"))
                {
                    // Freight is checked before the custom destination text, so only the first
                    // missing one is reported.
                    if (string.IsNullOrEmpty(customFreight))
                    {
                        UtilsFunctions.ToastMsgLong("Enter Freight");
                    }
                    else if (string.IsNullOrEmpty(customDestination))
                    {
                        UtilsFunctions.ToastMsgLong("Enter Custom Destination");
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares each value with its placeholder text in the order ply, product type, product;
        /// all three must be non-null, because Equals is called on them.
        /// </summary>
        public static bool validateQaSpecification(string ply,string productType,string product)
        {
            if (ply.Equals(AppResources.Lbl_SelectPly))
            {
                UtilsFunctions.ToastMsgLong(AppResources.Lbl_SelectPly);
            }
            else if (productType.Equals(AppResources.Lbl_SelectProductType))
            {
                UtilsFunctions.ToastMsgLong(AppResources.Lbl_SelectProductType);
            }
            else if (product.Equals(AppResources.Lbl_SelectProduct))
            {
                UtilsFunctions.ToastMsgLong(AppResources.Lbl_SelectProduct);
            }
            else
            {
                return true;
            }

            return false;
        }
    }
}

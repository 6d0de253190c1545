/*
 * Builds and runs SQLite dispatch report queries over the Dispatches table, joined with the
 * customer and sales person tables. GetDropdownData supplies the filter choices, and
 * PrepareSummaryData turns the chosen filter, the login user type and an optional SummaryModel row
 * into a WHERE predicate that starts at the always-true literal 1. It then picks a customer or
 * sales person grouping. GetSelectQuery provides the shared column list: an invoice count,
 * quantity and amount per group. Unlike the ageing report, no due-date condition is added.
 */
using System.Collections.Generic;
using System.Linq;
using Mileren.Enums;
using Mileren.Models;

namespace Mileren.Database.Tables
{
    public class DispatchesTable
    {
        /// <summary>
        /// Table name used in every FROM clause and dropdown query of this class.
        /// </summary>
        public static string DispatchesTableObj = "Dispatches";

        /// <summary>
        /// Gives only the SELECT list, ending with Name and no FROM. DispInvs counts no_art per
        /// group, DispQty and DispAmt sum desp_qty and tot_amt, and the bare columns come from one
        /// row of the group. Name reads cust_name or sp_name, so the caller must include that
        /// table.
        /// </summary>
        private static string GetSelectQuery(bool IsWithCustomerName)
        {
            string query = "SELECT " + DatabaseUtils.dotMergeDispatchesTable("product_line") + " AS ProductLine, " + DatabaseUtils.dotMergeDispatchesTable("sales_pers") + " AS SalesPerson, " + DatabaseUtils.dotMergeDispatchesTable("sales_pers_1") + " AS SalesPerson1, " + DatabaseUtils.dotMergeDispatchesTable("sales_pers_2") + " AS SalesPerson2, " + DatabaseUtils.dotMergeDispatchesTable("cust_code") + " AS CustomerCode, "  + DatabaseUtils.count(DatabaseUtils.dotMergeDispatchesTable("no_art")) + " AS DispInvs, " + DatabaseUtils.sum(DatabaseUtils.RoundToZero(DatabaseUtils.dotMergeDispatchesTable("desp_qty"))) + " AS DispQty, " + DatabaseUtils.sum(DatabaseUtils.RoundToZero(DatabaseUtils.dotMergeDispatchesTable("tot_amt"))) + " AS DispAmt, ";
            if (IsWithCustomerName == true)
            {
                query = query + DatabaseUtils.dotMergeCustomerTable("cust_name") + " AS Name ";
            }
            else
            {
                query = query + DatabaseUtils.dotMergeSalesPerTable("sp_name") + " AS Name ";
            }
            return query;
        }

        /// <summary>
        /// Returns dropdown pairs for Product, City or SalesPerson2, and null for every other
        /// filter. A MARKETING_HEAD's City and SalesPerson2 choices are limited to dispatches of
        /// its product line.
        /// </summary>
        public static IEnumerable<NameValueModel> GetDropdownData(DatabaseClass db, UserType LoginUserType, ReportFilterType CurrFilter, string LoginProductLine)
        {
            if (CurrFilter == ReportFilterType.Product)
            {
                // Non-admin users get null instead of a product list.
                if (LoginUserType != UserType.ADMIN) { return null; }
                string query = "SELECT id AS Id , product_line AS Name FROM " + DispatchesTableObj + " GROUP BY Name ORDER BY Name";
                return db.Query<NameValueModel>(query);
            }
            else if (CurrFilter == ReportFilterType.City)
            {
                string whereCond = "1";
                if (LoginUserType == UserType.MARKETING_HEAD) { whereCond = DatabaseUtils.equalsString(DatabaseUtils.dotMergeDispatchesTable("product_line"), LoginProductLine); }
                // Only cities of customers with dispatches appear, each once through GROUP BY
                // Name, with nulls excluded.
                string query = "SELECT " + DatabaseUtils.dotMergeCustomerTable("cust_code") + " AS Id, " + DatabaseUtils.dotMergeCustomerTable("city") + " AS Name FROM " + OrderTable.CustomerTable + ", " + DispatchesTableObj + " WHERE " + whereCond + " AND " + DatabaseUtils.equalsOnly(DatabaseUtils.dotMergeCustomerTable("cust_code"), DatabaseUtils.dotMergeDispatchesTable("cust_code")) + " AND " + DatabaseUtils.notIsNullColumn(DatabaseUtils.dotMergeCustomerTable("city")) + " GROUP BY Name ORDER BY Name";
                return db.Query<NameValueModel>(query);
            }
            else if (CurrFilter == ReportFilterType.SalesPerson2)
            {
                string whereCond = "1";
                if (LoginUserType == UserType.MARKETING_HEAD) { whereCond = DatabaseUtils.equalsString(DatabaseUtils.dotMergeDispatchesTable("product_line"), LoginProductLine); }
                // Id is the code that PrepareSummaryData matches against sales_pers_2.
                string query = "SELECT " + DatabaseUtils.dotMergeSalesPerTable("sales_pers") + " AS Id, " + DatabaseUtils.dotMergeSalesPerTable("sp_name") + " AS Name FROM " + OrderTable.SalesPerTable + ", " + DispatchesTableObj + " WHERE " + whereCond + " AND " + DatabaseUtils.equalsOnly(DatabaseUtils.dotMergeSalesPerTable("sales_pers"), DatabaseUtils.dotMergeDispatchesTable("sales_pers_2")) + " AND " + DatabaseUtils.notIsNullColumn(DatabaseUtils.dotMergeSalesPerTable("sp_name")) + " GROUP BY Name ORDER BY Name";
                return db.Query<NameValueModel>(query);
            }
            // Any filter other than the three above returns null.
            return null;
        }

        /// <summary>
        /// Checks three cases in order: customer rows for a given SummaryModel when isCustomer is
        /// true and summaryModel is non-null, one row per customer for the Customer filter, and
        /// otherwise one row per sales person.
        /// </summary>
        public static IEnumerable<SummaryModel> PrepareSummaryData(DatabaseClass db, UserType LoginUserType, ReportFilterType CurrFilter, string LoginProductLine, NameValueModel ComboSelectedItem, bool isCustomer, SummaryModel summaryModel)
        {
            string AndPred = "1";
            if (isCustomer && summaryModel != null)
            {
                AndPred = DatabaseUtils.equalsString(DatabaseUtils.dotMergeDispatchesTable("sales_pers"), summaryModel.SalesPerson);
                if (LoginUserType == UserType.MARKETING_HEAD)
                {
                    AndPred = DatabaseUtils.AndExpression(AndPred, DatabaseUtils.equalsString(DatabaseUtils.dotMergeDispatchesTable("product_line"), LoginProductLine));
                }
                else if (LoginUserType != UserType.ADMIN)
                {
                    // For roles other than ADMIN and MARKETING_HEAD, the sales_pers equality above
                    // is replaced. The codes of every SalesPerson whose group_code equals
                    // summaryModel.SalesPerson become the list for the column matching the login
                    // role, and other roles keep the equality.
                    var allCodes = (from x in db.GetItems<SalesPerson>(x => x.sales_pers != null && x.group_code == summaryModel.SalesPerson) select x.sales_pers);
                    if (LoginUserType == UserType.SALES_PERSON)
                    {
                        AndPred = DatabaseUtils.dotMergeDispatchesTable("sales_pers") + DatabaseUtils.columnInValues(allCodes.ToList());
                    }
                    else if (LoginUserType == UserType.SALES_PERSON1)
                    {
                        AndPred = DatabaseUtils.dotMergeDispatchesTable("sales_pers_1") + DatabaseUtils.columnInValues(allCodes.ToList());
                    }
                    else if (LoginUserType == UserType.SALES_PERSON2)
                    {
                        AndPred = DatabaseUtils.dotMergeDispatchesTable("sales_pers_2") + DatabaseUtils.columnInValues(allCodes.ToList());
                    }
                    else if (LoginUserType == UserType.CUSTOMER)
                    {
                        // A CUSTOMER login uses the cust_code of every Customer in
                        // summaryModel.CustomerCode's group.
                        allCodes = (from x in db.GetItems<Customer>(x => x.cust_code != null && x.group_code == summaryModel.CustomerCode) select x.cust_code);
                        AndPred = DatabaseUtils.dotMergeDispatchesTable("cust_code") + DatabaseUtils.columnInValues(allCodes.ToList());
                    }
                }
                // The filter stored in the row is ANDed on, so the customer list stays within that
                // product line, sales_pers_2 code or city.
                if (summaryModel.FilterType == ReportFilterType.Product)
                {
                    AndPred = DatabaseUtils.AndExpression(AndPred, DatabaseUtils.equalsString(DatabaseUtils.dotMergeDispatchesTable("product_line"), summaryModel.ProductLine));
                }
                else if (summaryModel.FilterType == ReportFilterType.SalesPerson2)
                {
                    AndPred = DatabaseUtils.AndExpression(AndPred, DatabaseUtils.equalsString(DatabaseUtils.dotMergeDispatchesTable("sales_pers_2"), summaryModel.SalesPerson2));
                }
                else if (summaryModel.FilterType == ReportFilterType.City)
                {
                    AndPred = DatabaseUtils.AndExpression(AndPred, DatabaseUtils.equalsString(DatabaseUtils.dotMergeCustomerTable("city"), summaryModel.City));
                }

                // One summed row per customer, joined on cust_code so Name can read cust_name.
                string query = GetSelectQuery(true) + " FROM " + DispatchesTableObj + ", " + OrderTable.CustomerTable + " WHERE " + AndPred + " AND " + DatabaseUtils.equalsOnly(DatabaseUtils.dotMergeDispatchesTable("cust_code"), DatabaseUtils.dotMergeCustomerTable("cust_code")) + " GROUP BY CustomerCode ORDER BY Name";
                return db.Query<SummaryModel>(query);
            }
            else if (CurrFilter == ReportFilterType.Customer)
            {
                AndPred = "1";
                if (LoginUserType == UserType.MARKETING_HEAD)
                {
                    AndPred = DatabaseUtils.equalsString(DatabaseUtils.dotMergeDispatchesTable("product_line"), LoginProductLine);
                }

                string query = GetSelectQuery(true) + " FROM " + DispatchesTableObj + ", " + OrderTable.CustomerTable + " WHERE " + AndPred + " AND " + DatabaseUtils.equalsOnly(DatabaseUtils.dotMergeDispatchesTable("cust_code"), DatabaseUtils.dotMergeCustomerTable("cust_code")) + " GROUP BY CustomerCode ORDER BY Name";
                return db.Query<SummaryModel>(query);
            }
            else
            {
                AndPred = "1";
                // The product line from a Product choice overrides a MARKETING_HEAD's own line.
                // ComboSelectedItem must be non-null here and for City and SalesPerson2.
                if (CurrFilter == ReportFilterType.Product)
                {
                    AndPred = DatabaseUtils.equalsString(DatabaseUtils.dotMergeDispatchesTable("product_line"), ComboSelectedItem.Name);
                }
                else if (LoginUserType == UserType.MARKETING_HEAD)
                {
                    AndPred = DatabaseUtils.equalsString(DatabaseUtils.dotMergeDispatchesTable("product_line"), LoginProductLine);
                }
                if (CurrFilter == ReportFilterType.City || CurrFilter == ReportFilterType.SalesPerson2)
                {
                    // City matches the item's Name text, and SalesPerson2 matches its Id code,
                    // mirroring how GetDropdownData builds those lists.
                    if (CurrFilter == ReportFilterType.City)
                    {
                        AndPred = AndPred + " AND " + DatabaseUtils.equalsString(DatabaseUtils.dotMergeCustomerTable("city"), ComboSelectedItem.Name);
                    }
                    else
                    {
                        AndPred = AndPred + " AND " + DatabaseUtils.equalsString(DatabaseUtils.dotMergeDispatchesTable("sales_pers_2"), ComboSelectedItem.Id);
                    }
                }

                // SalesPerTable is joined because GetSelectQuery(false) reads sp_name. Dispatches
                // whose sales_pers has no match drop out, and GROUP BY SalesPerson gives one row
                // per code.
                string query = GetSelectQuery(false) + " FROM " + DispatchesTableObj + ", " + OrderTable.CustomerTable + ", " + OrderTable.SalesPerTable + " WHERE " + AndPred + " AND " + DatabaseUtils.equalsOnly(DatabaseUtils.dotMergeDispatchesTable("sales_pers"), DatabaseUtils.dotMergeSalesPerTable("sales_pers")) + " AND " + DatabaseUtils.equalsOnly(DatabaseUtils.dotMergeDispatchesTable("cust_code"), DatabaseUtils.dotMergeCustomerTable("cust_code")) + " GROUP BY SalesPerson ORDER BY Name";
                return db.Query<SummaryModel>(query);
            }
        }
    }
}

/*
 * Builds raw SQL text for report dropdowns and summary rows over the order, customer and sales
 * person tables, and runs it through DatabaseClass. GetDropdownData lists the choices for a
 * filter, and PrepareSummaryData turns the filter, the login role and an optional selected summary
 * row into one grouped query built on GetSelectQuery's column list. Marketing heads are limited to
 * their own product line. Conditions start as the literal 1, true for every row in SQL, so later
 * clauses can be joined on with AND.
 */
using System.Collections.Generic;
using System.Linq;
using Mileren.Enums;
using Mileren.Models;

namespace Mileren.Database.Tables
{
    public class OrderTable
    {
        /// <summary>
        /// Table names come from nameof, so the FROM clauses use the model type names OrderModel,
        /// Customer and SalesPerson as they are.
        /// </summary>
        public static string OrderTableObj = nameof(OrderModel);
        public static string CustomerTable = nameof(Customer);
        public static string SalesPerTable = nameof(SalesPerson);

        /// <summary>
        /// Returns only the SELECT list, with no FROM. Name comes from the customer table when
        /// IsWithCustomerName is true, otherwise from the sales person table, so the caller's FROM
        /// must include that table.
        /// </summary>
        static string GetSelectQuery(bool IsWithCustomerName)
        {
            // Callers group by the CustomerCode or SalesPerson alias and order by Name, so these
            // aliases must match that GROUP BY and ORDER BY text.
            var query = "SELECT "+DatabaseUtils.dotMergeOrderTable("product_line")+" AS ProductLine, "+
                DatabaseUtils.dotMergeOrderTable("sales_pers")+" AS SalesPerson, "+
                DatabaseUtils.dotMergeOrderTable("sales_pers_1")+" AS SalesPerson1, "+
                DatabaseUtils.dotMergeOrderTable("sales_pers_2")+" AS SalesPerson2, "+
                DatabaseUtils.dotMergeOrderTable("cust_code")+" AS CustomerCode, "+
                DatabaseUtils.sum(DatabaseUtils.RoundToZero(DatabaseUtils.dotMergeOrderTable("pend_qty")))+" AS OrdQty, "+
                DatabaseUtils.count(DatabaseUtils.dotMergeOrderTable("cust_code"))+" AS OrdNo, ";
            if(IsWithCustomerName) {
                query += DatabaseUtils.dotMergeCustomerTable("cust_name")+" AS Name ";
            } else {
                query += DatabaseUtils.dotMergeSalesPerTable("sp_name")+" AS Name ";
            }
            return query;
        }

        /// <summary>
        /// Returns the choices for the given filter as Id/Name pairs, or null when this filter has
        /// no list for this user.
        /// </summary>
        public static IEnumerable<NameValueModel> GetDropdownData(DatabaseClass db, UserType LoginUserType, ReportFilterType CurrFilter, string LoginProductLine) {
            switch(CurrFilter) {
                case ReportFilterType.Product:
                    // Only admins get a product list; every other role gets null.
                    if(LoginUserType == UserType.ADMIN) {
                        var query = "SELECT id AS Id , product_line AS Name FROM "+OrderTableObj+" GROUP BY Name ORDER BY Name";
                        return db.Query<NameValueModel>(query);
                    }
                    return null;
                case ReportFilterType.City: {
                    // Starts true for all rows; a marketing head is limited to their own product
                    // line.
                    var condition = "1";
                    if(LoginUserType == UserType.MARKETING_HEAD)
                    {
                        condition = DatabaseUtils.equalsString(DatabaseUtils.dotMergeOrderTable("product_line"),LoginProductLine);
                    }
                    // Cities are those of customers who have orders, skipping null cities;
                    // grouping by Name lists each city once, sorted.
                    var query = "SELECT "+DatabaseUtils.dotMergeCustomerTable("cust_code")+" AS Id, "+DatabaseUtils.dotMergeCustomerTable("city")+" AS Name FROM "+CustomerTable+
                        ", "+OrderTableObj+" WHERE "+condition+" AND "+DatabaseUtils.equalsOnly(DatabaseUtils.dotMergeCustomerTable("cust_code"),DatabaseUtils.dotMergeOrderTable("cust_code"))+" AND "+DatabaseUtils.notIsNullColumn(DatabaseUtils.dotMergeCustomerTable("city"))+
                        " GROUP BY Name ORDER BY Name";
                    return db.Query<NameValueModel>(query);
                }
                case ReportFilterType.SalesPerson2: {
                    var condition = "1";
                    if(LoginUserType == UserType.MARKETING_HEAD)
                    {
                        condition = DatabaseUtils.equalsString(DatabaseUtils.dotMergeOrderTable("product_line"),LoginProductLine);
                    }
                    // Sales person 2 choices are the sales persons that appear in some order's
                    // sales_pers_2, one per name.
                    var query = "SELECT "+DatabaseUtils.dotMergeSalesPerTable("sales_pers")+" AS Id, "+DatabaseUtils.dotMergeSalesPerTable("sp_name")+" AS Name FROM "+SalesPerTable+
                        ", "+OrderTableObj+" WHERE "+condition+" AND "+DatabaseUtils.equalsOnly(DatabaseUtils.dotMergeSalesPerTable("sales_pers"),DatabaseUtils.dotMergeOrderTable("sales_pers_2"))+" AND "+DatabaseUtils.notIsNullColumn(DatabaseUtils.dotMergeSalesPerTable("sp_name"))+
                        " GROUP BY Name ORDER BY Name";
                    return db.Query<NameValueModel>(query);
                }
            }
            // Agent, Customer and any other filter have no dropdown list.
            return null;
        }

        /// <summary>
        /// Chooses one of three queries: customers under a selected summary row when isCustomer is
        /// true and summaryModel is given, all customers when the filter is Customer, and otherwise
        /// totals per sales person narrowed by the combo choice. With isCustomer true but a null
        /// summaryModel, the later branches run.
        /// </summary>
        public static IEnumerable<SummaryModel> PrepareSummaryData(DatabaseClass db, UserType LoginUserType, ReportFilterType CurrFilter, string LoginProductLine, NameValueModel ComboSelectedItem, bool isCustomer, SummaryModel summaryModel) {
            var condition = "1";
            if(isCustomer && summaryModel != null) {
                // Admin and NON_ERP logins keep this match on the row's sales person; the other
                // roles extend or replace it below.
                condition = DatabaseUtils.equalsString(DatabaseUtils.dotMergeOrderTable("sales_pers"),summaryModel.SalesPerson);
                if(LoginUserType == UserType.MARKETING_HEAD)
                {
                    condition = DatabaseUtils.AndExpression(condition, DatabaseUtils.equalsString(DatabaseUtils.dotMergeOrderTable("product_line"),LoginProductLine));
                } else if(LoginUserType != UserType.ADMIN) {
                    // Members are the sales persons whose group_code equals the selected row's
                    // SalesPerson, e.g. rows A and B grouped under S1 give the list [A, B] when S1
                    // is selected.
                    var dbGroupItems = db.GetItems<SalesPerson>(x => x.sales_pers != null && x.group_code == summaryModel.SalesPerson)
                        .Select(x => x.sales_pers);
                    if (LoginUserType == UserType.SALES_PERSON)
                    {
                        // The role decides which order column is matched against the group list:
                        // sales_pers, sales_pers_1 or sales_pers_2.
                        condition = DatabaseUtils.dotMergeOrderTable("sales_pers")+DatabaseUtils.columnInValues(dbGroupItems.ToList());
                    }
                    else if (LoginUserType == UserType.SALES_PERSON1)
                    {
                        condition = DatabaseUtils.dotMergeOrderTable("sales_pers_1")+DatabaseUtils.columnInValues(dbGroupItems.ToList());
                    }
                    else if (LoginUserType == UserType.SALES_PERSON2)
                    {
                        condition = DatabaseUtils.dotMergeOrderTable("sales_pers_2")+DatabaseUtils.columnInValues(dbGroupItems.ToList());
                    }
                    else if (LoginUserType == UserType.CUSTOMER)
                    {
                        // Customers use their own grouping, by the selected row's CustomerCode,
                        // instead of the sales person list.
                        var custGroupItems = db.GetItems<Customer>(x => x.cust_code != null && x.group_code == summaryModel.CustomerCode)
                            .Select(x => x.cust_code);
                        condition = DatabaseUtils.dotMergeOrderTable("cust_code")+DatabaseUtils.columnInValues(custGroupItems.ToList());
                    }
                }
                // The row's own filter adds one more AND on its product line, sales person 2 or
                // city; other filter types add nothing.
                if(summaryModel.FilterType == ReportFilterType.Product) {
                    condition = DatabaseUtils.AndExpression(condition, DatabaseUtils.equalsString(DatabaseUtils.dotMergeOrderTable("product_line"),summaryModel.ProductLine));
                } else if(summaryModel.FilterType == ReportFilterType.SalesPerson2) {
                    condition = DatabaseUtils.AndExpression(condition, DatabaseUtils.equalsString(DatabaseUtils.dotMergeOrderTable("sales_pers_2"),summaryModel.SalesPerson2));
                } else if(summaryModel.FilterType == ReportFilterType.City) {
                    condition = DatabaseUtils.AndExpression(condition, DatabaseUtils.equalsString(DatabaseUtils.dotMergeCustomerTable("city"),summaryModel.City));
                }
                // Orders are joined to customers on cust_code and aggregated per customer, named
                // by cust_name.
                var query = GetSelectQuery(true) + " FROM " + OrderTableObj + ", " + CustomerTable + " WHERE " + condition + " AND " + DatabaseUtils.equalsOnly(DatabaseUtils.dotMergeOrderTable("cust_code"),DatabaseUtils.dotMergeCustomerTable("cust_code")) + " GROUP BY CustomerCode ORDER BY Name";
                return db.Query<SummaryModel>(query);
            } else if(CurrFilter == ReportFilterType.Customer) {
                condition = "1";
                if (LoginUserType == UserType.MARKETING_HEAD)
                {
                    condition = DatabaseUtils.equalsString(DatabaseUtils.dotMergeOrderTable("product_line"),LoginProductLine);
                }
                var query = GetSelectQuery(true) + " FROM " + OrderTableObj + ", " + CustomerTable + " WHERE " + condition + " AND " + DatabaseUtils.equalsOnly(DatabaseUtils.dotMergeOrderTable("cust_code"),DatabaseUtils.dotMergeCustomerTable("cust_code")) + " GROUP BY CustomerCode ORDER BY Name";
                return db.Query<SummaryModel>(query);
            } else {
                condition = "1";
                // A product choice replaces the marketing head's own product line limit, since the
                // two are exclusive branches.
                if(CurrFilter == ReportFilterType.Product) {
                    condition = DatabaseUtils.equalsString(DatabaseUtils.dotMergeOrderTable("product_line"),ComboSelectedItem.Name);
                } else if(LoginUserType == UserType.MARKETING_HEAD)
                {
                    condition = DatabaseUtils.equalsString(DatabaseUtils.dotMergeOrderTable("product_line"),LoginProductLine);
                }
                // City matches the chosen Name but sales person 2 matches the chosen Id; Agent
                // adds no combo filter, and ComboSelectedItem is read only for Product, City and
                // SalesPerson2.
                if(CurrFilter == ReportFilterType.City || CurrFilter == ReportFilterType.SalesPerson2) {
                    if(CurrFilter == ReportFilterType.City) {
                        condition += " AND "+DatabaseUtils.equalsString(DatabaseUtils.dotMergeCustomerTable("city"),ComboSelectedItem.Name);
                    } else {
                        condition += " AND "+DatabaseUtils.equalsString(DatabaseUtils.dotMergeOrderTable("sales_pers_2"),ComboSelectedItem.Id);
                    }
                }
                // Joins all three tables and groups totals per order sales person, named by
                // sp_name.
                var query = GetSelectQuery(false) + " FROM " + OrderTableObj + ", " + CustomerTable + ", " + SalesPerTable + " WHERE " + condition + " AND " + DatabaseUtils.equalsOnly(DatabaseUtils.dotMergeOrderTable("sales_pers"),DatabaseUtils.dotMergeSalesPerTable("sales_pers")) + " AND " + DatabaseUtils.equalsOnly(DatabaseUtils.dotMergeOrderTable("cust_code"),DatabaseUtils.dotMergeCustomerTable("cust_code")) + " GROUP BY SalesPerson ORDER BY Name";
                return db.Query<SummaryModel>(query);
            }
        }
    }
}

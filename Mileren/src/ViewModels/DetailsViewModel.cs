using System;
using System.Collections.Generic;
using System.Linq;
using Mileren.Database;
using Mileren.Database.Tables;
using Mileren.Enums;
using Mileren.Models;
using Mileren.Other;

namespace Mileren.ViewModels
{
    /// <summary>
    /// Backs the details screens: the ageing documents, order lines or dispatch lines behind one
    /// tapped customer row (summaryModel.syncType says which report). The lines are narrowed the
    /// way the tables' customer-level queries built that row, so their amounts add up to it.
    /// </summary>
    public class DetailsViewModel : ViewModelBase
    {
        private DatabaseClass db;

        public DetailsViewModel(SummaryModel summaryModel)
        {
            db = App.GetDbInstance();
            CustomerName = summaryModel.Name;

            var args = new List<object>();
            string condition = GetCondition(summaryModel, args);
            IEnumerable<string> salesPersons = new List<string>();
            try
            {
                if (summaryModel.syncType == SyncType.AGEING)
                {
                    if (summaryModel.DueDate != null)
                    {
                        // Today's row of the receivables due holds everything due up to today.
                        condition += summaryModel.DueDate.Equals(UtilsFunctions.GetCurrentDate()) ? " AND due_date <= ?" : " AND due_date = ?";
                        args.Add(summaryModel.DueDate);
                    }
                    AgeingDetails = db.Query<Ageing>("SELECT * FROM " + AgeingTable.AgeingTableObj + " WHERE " + condition + " ORDER BY due_date, doc_no", args.ToArray()).ToList();
                    salesPersons = AgeingDetails.Select(x => x.sales_pers);
                }
                else if (summaryModel.syncType == SyncType.ORDER)
                {
                    OrderDetails = db.Query<OrderModel>("SELECT * FROM " + OrderTable.OrderTableObj + " WHERE " + condition + " ORDER BY order_date, sale_order", args.ToArray()).ToList();
                    salesPersons = OrderDetails.Select(x => x.sales_pers);
                }
                else if (summaryModel.syncType == SyncType.DISPATCHES)
                {
                    DispatchDetails = db.Query<Dispatches>("SELECT * FROM " + DispatchesTable.DispatchesTableObj + " WHERE " + condition + " ORDER BY inv_date, inv_no", args.ToArray()).ToList();
                    salesPersons = DispatchDetails.Select(x => x.sales_pers);
                }

                // The agents of the lines: the row's own agent, or all of them under the Customer filter.
                var codes = salesPersons.Where(x => x != null).Distinct().ToList();
                AgentName = string.Join(", ", db.GetItems<SalesPerson>(x => codes.Contains(x.sales_pers)).Select(x => x.sp_name).Distinct().OrderBy(x => x));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// The customer, the row's agent unless the Customer filter spans all agents, the row's
        /// product line or sales person 2 (a City row needs nothing more: the customer is in one
        /// city), and the login user's own restriction, as in the tables' PrepareSummaryData.
        /// </summary>
        private string GetCondition(SummaryModel summaryModel, List<object> args)
        {
            string condition = "cust_code = ?";
            args.Add(summaryModel.CustomerCode);
            if (summaryModel.FilterType != ReportFilterType.Customer)
            {
                condition += " AND sales_pers = ?";
                args.Add(summaryModel.SalesPerson);
            }
            if (summaryModel.FilterType == ReportFilterType.Product)
            {
                condition += " AND product_line = ?";
                args.Add(summaryModel.ProductLine);
            }
            else if (summaryModel.FilterType == ReportFilterType.SalesPerson2)
            {
                condition += " AND sales_pers_2 = ?";
                args.Add(summaryModel.SalesPerson2);
            }

            switch (AppSettings.GetUserType())
            {
                case UserType.MARKETING_HEAD:
                    condition += " AND product_line = ?";
                    args.Add(AppSettings.GetProductLine());
                    return condition;
                case UserType.SALES_PERSON:
                    condition += " AND sales_pers IN (SELECT sales_pers FROM " + OrderTable.SalesPerTable + " WHERE group_code = ?)";
                    break;
                case UserType.SALES_PERSON1:
                    condition += " AND sales_pers_1 IN (SELECT sales_pers FROM " + OrderTable.SalesPerTable + " WHERE group_code = ?)";
                    break;
                case UserType.SALES_PERSON2:
                    condition += " AND sales_pers_2 IN (SELECT sales_pers FROM " + OrderTable.SalesPerTable + " WHERE group_code = ?)";
                    break;
                case UserType.CUSTOMER:
                    condition += " AND cust_code IN (SELECT cust_code FROM " + OrderTable.CustomerTable + " WHERE group_code = ?)";
                    break;
                default:
                    return condition;
            }
            args.Add(AppSettings.GetErpCode());
            return condition;
        }

        public string AgentName { get; private set; }

        public string CustomerName { get; private set; }

        public IList<Ageing> AgeingDetails { get; private set; }

        public IList<OrderModel> OrderDetails { get; private set; }

        public IList<Dispatches> DispatchDetails { get; private set; }
    }
}

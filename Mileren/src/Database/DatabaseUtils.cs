/*
 * Builds SQL text fragments by string concatenation: column names qualified with table names,
 * comparisons, ordering, aggregates, paging and IN lists, which callers join into full queries.
 * String values pass through EscapeSqlLiteral, which doubles single quotes so that a value stays
 * inside its quoted literal. Column names and expressions are inserted exactly as given. The
 * helpers add no parentheses, so operands joined by AndExpression or OrExpression combine by SQL
 * operator precedence.
 */
using System.Collections.Generic;
using System.Text;
using Mileren.Database.Tables;
using Mileren.Other;

namespace Mileren.Database
{
  public class DatabaseUtils
  {
    /// <summary>
    /// Page size used by both LIMIT helpers.
    /// </summary>
    private static int LIMIT = 10;

    /// <summary>
    /// Doubling quotes turns O'Brien into O''Brien; null stays null, and concatenating it then
    /// gives an empty literal such as x=''.
    /// </summary>
    private static string EscapeSqlLiteral(string value)
    {
      return value?.Replace("'", "''");
    }

    public static string RoundToZero(string value)
    {
      return "round(" + value + ",0)";
    }

    /// <summary>
    /// No parentheses are added: AndExpression(OrExpression(a, b), c) gives "a OR b AND c", which
    /// SQL reads as a OR (b AND c).
    /// </summary>
    public static string AndExpression(string Exp1, string Exp2)
    {
      return Exp1 + " AND " + Exp2;
    }

    public static string OrExpression(string Exp1, string Exp2)
    {
      return Exp1 + " OR " + Exp2;
    }

    public static string dotMerge(string Table, string Column)
    {
      return Table + "." + Column;
    }

    public static string dotMergeOrderTable(string Column)
    {
      return OrderTable.OrderTableObj + "." + Column;
    }

    public static string dotMergeAgeingTable(string Column)
    {
      return AgeingTable.AgeingTableObj + "." + Column;
    }

    public static string dotMergeDispatchesTable(string Column)
    {
      return DispatchesTable.DispatchesTableObj + "." + Column;
    }

    public static string dotMergeCustomerTable(string Column)
    {
      return OrderTable.CustomerTable + "." + Column;
    }

    public static string dotMergeSalesPerTable(string Column)
    {
      return OrderTable.SalesPerTable + "." + Column;
    }

    public static string dotMergeItemMasterTable(string Column)
    {
      return "ItemMaster." + Column;
    }

    /// <summary>
    /// Excludes NULL, the empty string and the text null in the two spellings null and NULL.
    /// </summary>
    public static string notIsNullColumn(string column)
    {
      return column + " IS NOT NULL AND " + column + "!='' AND " + column + "!= 'null' AND " + column + "!= 'NULL'";
    }

    public static string checkForNotNullCondition(string str)
    {
      // Because of trim, a value made only of spaces counts as empty.
      return "trim(" + str + ") NOT IN ('', 'null') OR " + str + "!=NULL";
    }

    /// <summary>
    /// Casting to number makes text values sort numerically, so '10' comes after '9' instead of
    /// before it.
    /// </summary>
    public static string castOrderByAsc(string str)
    {
      return " ORDER BY CAST(" + str + " AS number) ASC";
    }

    public static string castOrderByDesc(string str)
    {
      return " ORDER BY CAST(" + str + " AS number) DESC";
    }

    public static string equalsOnly(string columnName1, string columnName2)
    {
      return columnName1 + "=" + columnName2;
    }

    /// <summary>
    /// Integers are inserted unquoted, so no escaping is needed.
    /// </summary>
    public static string equalsInteger(string columnName, int value)
    {
      return columnName + "=" + value;
    }

    public static string equalsString(string columnName, string value)
    {
      return columnName + "='" + EscapeSqlLiteral(value) + "'";
    }

    public static string notEqualsString(string columnName, string value)
    {
      return columnName + "!='" + EscapeSqlLiteral(value) + "'";
    }

    public static string lessThanEqualsString(string columnName, string value)
    {
      return columnName + "<='" + EscapeSqlLiteral(value) + "'";
    }

    public static string orderByDesc(string columnName)
    {
      return " ORDER BY " + columnName + " DESC";
    }

    public static string orderByAsc(string columnName)
    {
      return " ORDER BY " + columnName + " ASC";
    }

    public static string sum(string columnName)
    {
      return "sum(" + columnName + ")";
    }

    public static string count(string columnName)
    {
      return "count(" + columnName + ")";
    }

    /// <summary>
    /// Sorts newest first by the parsed date-time; the leading space lets the fragment be appended
    /// directly to a query.
    /// </summary>
    public static string sortByDateTimeCondition(string columnName)
    {
      return " ORDER  BY datetime(" + columnName + ") DESC";
    }

    public static string trim(string columnName)
    {
      return ("trim(" + columnName + ")");
    }

    public static string trimWithComma(string strValue)
    {
      return ("trim('" + EscapeSqlLiteral(strValue) + "')");
    }


    public static string likeWithComma(string str)
    {
      return " like '%" + EscapeSqlLiteral(str) + "%'";
    }

    /// <summary>
    /// The offset is the number of rows skipped: an offset of 20 gives " LIMIT 20,10", which
    /// returns rows 21 to 30.
    /// </summary>
    public static string offsetLimitSummary(int offset)
    {
      return " LIMIT " + offset + "," + LIMIT;
    }

    public static string offsetLimitDetails(int offset)
    {
      return " LIMIT " + offset + "," + LIMIT;
    }

    /// <summary>
    /// ["A", "B'C"] becomes " IN ('A','B''C')"; an empty list gives " IN ()".
    /// </summary>
    public static string columnInValues(IList<string> arrStr)
    {
      var stringBuilder = new StringBuilder("");
      var count = arrStr.Count;
      for (var i = 0; i < count; i++)
      {
        // Only the last item is written without a trailing comma.
        if (i == count - 1)
        {
          stringBuilder.Append("'" + EscapeSqlLiteral(arrStr[i]) + "'");
        }
        else
        {
          stringBuilder.Append("'" + EscapeSqlLiteral(arrStr[i]) + "',");
        }
      }

      return " IN (" + stringBuilder + ")";
    }
  }
}

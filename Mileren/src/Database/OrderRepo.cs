/*
 * Extends DatabaseClass; the constructor passes databaseName straight to the base constructor.
 */
using Mileren.Models;
using Mileren.Other;
using SQLite;

namespace Mileren.Database
{
    public class OrderRepo<T> : DatabaseClass
    {
        public OrderRepo(string databaseName)
            : base(databaseName)
        {
        }
    }
}

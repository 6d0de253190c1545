using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SQLite;
using Xamarin.Forms;

namespace Mileren.Database
{
  /// <summary>
  /// Wrapper over one SQLite connection. Each call here takes the static lock so the whole process
  /// works the database one call at a time.
  /// </summary>
  partial class DatabaseClass
  {
    public const string DB_NAME = "Mileren";
    /// <summary>
    /// The lock is static, so it is shared across all instances and all database names.
    /// </summary>
    private static readonly object locker = new object();
    // The connection is this object; typed as SQLiteConnection so calls reach the base members, not the ones hidden here.
    private SQLiteConnection connection => this;

    public int SaveItem<T>(T item)
    {
      lock (locker)
      {
        return connection.Insert(item);
      }
    }

    /// <summary>
    /// InsertAll runs inside a single transaction, so a failing row rolls the whole batch back.
    /// </summary>
    public string SaveAllItem<T>(List<T> items)
    {
      lock (locker)
      {
        var count = connection.InsertAll(items, true);
        return count.ToString();
      }
    }


    /// <summary>
    /// An empty list leaves the existing rows in place, so an empty download never wipes the table.
    /// The delete and the insert run in one transaction, so a failed insert keeps the old rows.
    /// </summary>
    public string DeleteSaveAllItem<T>(List<T> items)
    {
      lock (locker)
      {
        var count = 0;
        connection.RunInTransaction(() =>
        {
          if (items.Count > 0)
          {
            connection.DeleteAll<T>();
          }

          count = connection.InsertAll(items, true);
        });

        return count.ToString();
      }
    }

    public void ExecuteQuery(string query, object[] args)
    {
      lock (locker)
      {
        connection.Execute(query, args);
      }
    }

    public new IEnumerable<T> Query<T>(string query, params object[] args) where T : new()
    {
      lock (locker)
      {
        // Null args runs the query with no parameters.
        return args != null ? connection.Query<T>(query, args) : connection.Query<T>(query);
      }
    }

    public IEnumerable<T> GetItems<T>() where T : new()
    {
      lock (locker)
      {
        // The ToList call inside the lock runs the query before the lock is released.
        return connection.Table<T>().ToList();
      }
    }

    /// <summary>
    /// Table().Where is lazy, so the query runs only when the caller enumerates, outside the lock.
    /// Errors during enumeration are not caught here.
    /// </summary>
    public IEnumerable<T> GetItems<T>(Expression<Func<T, bool>> predicate) where T : new()
    {
      try
      {
        lock (locker)
        {
          return connection.Table<T>().Where(predicate);
        }
      }
      catch (Exception)
      {
        return null;
      }
    }

    public TableQuery<T> GetQueryable<T>(Expression<Func<T, bool>> predicate) where T : new()
    {
      try
      {
        lock (locker)
        {
          return connection.Table<T>().Where(predicate);
        }
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Deletes by primary key and returns the number of rows removed.
    /// </summary>
    public int DeleteItem<T>(int id)
    {
      lock (locker)
      {
        return connection.Delete<T>(id);
      }
    }

    public new int DeleteAll<T>()
    {
      lock (locker)
      {
        return connection.DeleteAll<T>();
      }
    }
  }
}

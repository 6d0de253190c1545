/*
 * Wraps a SQLite connection to a file in the app's local storage folder, and adds an async
 * connection to the same file. It also overrides table creation and inserts so that they catch
 * exceptions. Both the base constructor and the async connection get their path from
 * GetDatabasePath, so they reach one database file.
 */
using PCLStorage;
using SQLite;
using System;
using System.Linq;
namespace Mileren.Database
{
    public partial class DatabaseClass : SQLiteConnection
    {
        private SQLiteAsyncConnection _asyncConn;

        public DatabaseClass(string DBName) : base(GetDatabasePath(DBName))
        {
            // A second connection on the same path, used by IsTableAvailable for its async count
            // query.
            _asyncConn = new SQLiteAsyncConnection(GetDatabasePath(DBName));
        }

        public new void CreateTable<T>()
        {
            try
            {
                // Table creation runs inside a lock on locker. Any exception is caught and
                // discarded, so the call returns normally even when creation fails.
                lock (locker) { base.CreateTable<T>(); }
            }
            catch (Exception ex)
            {

            }
        }


        public new int Insert(object entity)
        {
            try
            {
                return base.Insert(entity);
            }
            catch (Exception ex)
            {

            }
            // Reached only when base.Insert throws, so a result of 0 also covers a failed insert.
            return 0;
        }

        public new int CreateTable(Type type)
        {
            try
            {
                return (int)base.CreateTable(type);
            }
            catch (Exception ex)
            {

            }
            return 0;
        }

        public async System.Threading.Tasks.Task<bool> IsTableAvailable<T>() where T : new()
        {
            try
            {
                await _asyncConn.Table<T>().CountAsync();
                return true;
            }
            catch (SQLiteException ex)
            {
                // A missing table is detected from the message text of the count query's error.
                // Any other SQLite error is rethrown to the caller.
                if (ex.Message.Contains("no such table"))
                    return false;

                throw ex;
            }
        }

        #region DatabaseMethods

        public static string GetDatabasePath(string sqliteFilename)
        {
            IFolder folder = FileSystem.Current.LocalStorage;

            return PortablePath.Combine(folder.Path, sqliteFilename);
        }

        #endregion
    }
}

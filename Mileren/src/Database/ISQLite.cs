/*
 * Contract returning a SQLite connection and a size for a named database.
 */
using SQLite;


namespace Mileren.Database 
{
    public interface ISQLite {

        SQLiteConnection GetConnection(string databaseName);

        long GetSize(string databaseName);
    }
 
}

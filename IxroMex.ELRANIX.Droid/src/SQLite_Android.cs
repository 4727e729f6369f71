/*
 * Supplies the Forms DependencyService with SQLite connections to one database file kept in the
 * app's personal folder.
 */
using System;
using System.IO;
using Environment = System.Environment;

[assembly: Xamarin.Forms.Dependency(typeof(IxroMex.ELRANIX.Droid.SQLite_Android))]

namespace IxroMex.ELRANIX.Droid
{
    public class SQLite_Android : SQLiteInterface
    {
        public SQLite_Android()
        {
        }

        public SQLite.SQLiteConnection GetConnection()
        {
            var fileName = "MySQLiteDB.db3";
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);
            // Each call opens a new connection; the true argument makes sqlite-net store DateTime
            // values as ticks.
            var conn = new SQLite.SQLiteConnection(path, true);
            return conn;
        }
    }
}

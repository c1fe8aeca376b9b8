/*
 * Supplies the Android SQLite connection to shared code, which obtains it through the
 * Xamarin.Forms DependencyService as IDatabase.
 */
using System;
using System.IO;
using TalvaNia.Droid;
using TalvaNia.Interfaces;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(Database))]
namespace TalvaNia.Droid
{
    public class Database : IDatabase
    {
        public SQLiteConnection GetConnection()
        {
            var sqliteFilename = "Zaltetix.db3";
            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var path = System.IO.Path.Combine(documentsPath, sqliteFilename);
            // Each call opens a new connection to the same file; true makes sqlite-net store
            // DateTime values as ticks.
            return new SQLite.SQLiteConnection(path, true);
        }
    }
}

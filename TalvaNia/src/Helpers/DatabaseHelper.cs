/*
 * Holds one shared SQLite connection from the platform IDatabase service for creating and dropping
 * tables and for direct queries.
 */
using TalvaNia.Interfaces;
using SQLite;
using Xamarin.Forms;

namespace TalvaNia.Helpers
{
    public static class DatabaseHelper
    {
        /// <summary>
        /// Set on first use of the class, so IDatabase must already be registered.
        /// </summary>
        static SQLiteConnection _database = DependencyService.Get<IDatabase>().GetConnection();

        public static void CreateTable<T>()
        {
            _database.CreateTable<T>();
        }

        public static void DropTable<T>()
        {
            _database.DropTable<T>();
        }

        public static SQLiteConnection GetConnection()
        {
            return _database;
        }
    }
}

/*
 * Contract for obtaining a SQLite connection; implementations decide how it is created.
 */
using SQLite;

namespace TalvaNia.Interfaces
{
    public interface IDatabase
    {
        SQLiteConnection GetConnection();
    }
}

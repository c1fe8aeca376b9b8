/*
 * Refreshes the locally stored users from the server, using the app's UUID.
 */
using TalvaNia.Models;
using System.Collections.Generic;
using System.Linq;
using TalvaNia.Helpers;

namespace TalvaNia.Services
{
    public class SyncUsersService
    {
        public List<UsuarioLoginModel> SyncUsers()
        {
            // A null response returns an empty list, not the local users, so callers then show
            // nobody.
            var RetornoUsuario = HttpClientHelper.GetData<List<UsuarioLoginModel>>("login", "SyncUsuarios", SettingsKeys.UuidApp);
            if (RetornoUsuario != null)
            { 
                var usersDB = DatabaseHelper.GetConnection().Table<UsuarioLoginModel>().ToList();
                foreach (var user in usersDB)
                {
                    // The server's Usuario field is matched against the local Codigo, together
                    // with Tipo. Only the Inativo and Badge values are copied, and local users
                    // with no match are returned unchanged.
                    var syncUser = RetornoUsuario.Where(ul => ul.Usuario == user.Codigo && ul.Tipo == user.Tipo).FirstOrDefault();
                    if (syncUser != null)
                    {
                        user.Inativo = syncUser.Inativo;
                        user.Badge = syncUser.Badge;
                        DatabaseHelper.GetConnection().Update(user);
                    }
                }
                return usersDB;
            }
            else
            {
                return new List<UsuarioLoginModel>();
            }
        }
    }
}

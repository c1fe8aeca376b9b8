/*
 * Checks two app rules in-process, without starting the phone: when the log-in command may run,
 * and which notification icon an unread count gets.
 */
using System;
using System.IO;
using TalvaNia.Services;
using TalvaNia.ViewModel;
using Xunit;

namespace TalvaNia.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// The static constructor runs before any test in the class, so the variable is set before
        /// the view model or the service first touches the settings. The folder is removed when the
        /// test process exits.
        /// </summary>
        static RulesTests()
        {
            // The app's settings go to a folder of the tests', never the home folder.
            var folder = Directory.CreateTempSubdirectory("talvania-rules").FullName;
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", folder);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(folder, true);
        }

        [Fact]
        public void LogInRunsOnlyWithUserAndPassword()
        {
            var login = new LoginViewModel();
            // CanExecute follows the current fields each time it is asked. It needs both a user
            // and a password, and clearing the user turns it off again.
            Assert.False(login.CmdLogar.CanExecute(null));
            login.Usuario = "ana@escola.example";
            Assert.False(login.CmdLogar.CanExecute(null));
            login.Senha = "ana123";
            Assert.True(login.CmdLogar.CanExecute(null));
            login.Usuario = "";
            Assert.False(login.CmdLogar.CanExecute(null));
        }

        [Fact]
        public void NotificationIconCountsUpToTen()
        {
            var service = new NotificationServices();
            // Counts 1 to 9 get their own suffix, zero gets none, and every count from 10 up
            // shares the _10 icon.
            foreach (var (unread, icon) in new[] { (0, ""), (1, "_1"), (9, "_9"), (10, "_10"), (25, "_10") })
            {
                service.QtdNotificacoes = unread;
                Assert.Equal("ic_notifications_none_white_24dp" + icon + ".png", service.GetIcone());
            }
        }
    }
}

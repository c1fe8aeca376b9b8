/*
 * Runs the app end to end through PhoneRun, one test per user job. Each test starts a phone and
 * its local portal and drives the screens with typed commands and waits for text. It then checks
 * what the screen printed, the rows saved in the app's SQLite file, the app's settings file, or
 * what the portal's web services now report. WaitFor only looks at output from the last matched
 * screen onwards, so the waits in a test follow the order in which screens appear. All tests but
 * the first get a fresh data folder; the first shares one folder between two runs to check what
 * survives a restart.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SQLite;
using TalvaNia.Models;
using Xunit;

namespace TalvaNia.Tests
{
    /// <summary>
    /// Each job as a user does it on the phone, started as the README starts it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Counts non-overlapping occurrences of the literal text. Escaping keeps brackets, dots
        /// and the like from acting as regex syntax. The tests use it to count how many account
        /// rows carry one name.
        /// </summary>
        static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

        /// <summary>
        /// Reads every saved login row straight from the app's SQLite file in the run's data
        /// folder, so a test can check what a sign-in or a deletion stored apart from what the
        /// screen shows.
        /// </summary>
        static UsuarioLoginModel[] Saved(PhoneRun phone)
        {
            // ToArray runs the query inside the using block, before the connection is disposed;
            // the table query itself would only be read later.
            using (var db = new SQLiteConnection(Path.Combine(phone.DataFolder, "Zaltetix.db3")))
                return db.Table<UsuarioLoginModel>().ToArray();
        }

        [Fact]
        public void OpeningShowsTheAccountListAndKeepsTheIds()
        {
            // The test creates the folder itself so that both runs below share one data folder and
            // one portal data file. PhoneRun deletes only folders it created, hence the finally
            // block.
            var folder = Directory.CreateTempSubdirectory("talvania-phone").FullName;
            try
            {
                using (var phone = new PhoneRun(folder: folder))
                {
                    // On a first start the only numbered item is the entry for signing in as
                    // another user, and the absence of "row:" means no account is saved.
                    var screen = phone.WaitFor("[1] (Entrar com outro usuário)");
                    Assert.DoesNotContain("row:", screen);
                    Assert.Empty(Saved(phone));
                    // The app has created its install id by the time the first screen shows.
                    Assert.NotEqual("", phone.Setting("UuidApp"));
                    // The token Firebase issued at the first start, as IPushNotification gives it.
                    Assert.Equal(File.ReadAllText(Path.Combine(phone.DataFolder, "firebase-token")), phone.Setting("NotificationId"));
                    // An account with two profiles returns to the account list after signing in;
                    // the wait is on text shown only for the student profile's row.
                    phone.SignIn("carla@escola.example", "carla123");
                    phone.WaitFor("1º ano B");

                    // The portal now counts 8 unread for the student and has the teacher profile off.
                    phone.EditPortalData(d =>
                    {
                        // The edit lands in this run's portal data file, and the second run keeps
                        // that file because the PhoneRun constructor copies the template only when
                        // the file is absent.
                        d["contas"][2]["perfis"][0]["notificacoes"] = 8;
                        d["contas"][2]["perfis"][1]["Inativo"] = 1;
                    });
                }

                // Opened again, with a new portal on the same data file: the list syncs with it.
                using (var phone = new PhoneRun(folder: folder))
                {
                    // This time the list has saved rows, so the wait is for a row rather than for
                    // the sign-in entry.
                    var list = phone.WaitFor("row:");
                    // Only one row for the account remains, since the profile marked Inativo drops
                    // out of the list; the unread count appears indented on a line of its own.
                    Assert.Equal(1, Count(list, "Carla Dias"));
                    Assert.Contains("    8\n", list);
                }
            }
            finally
            {
                // Recursive delete removes the phone data and the portal file that both runs used.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SignInWithANewAccount()
        {
            using (var phone = new PhoneRun())
            {
                // Opens the login screen from the account list.
                phone.Tap("Entrar com outro usuário");
                phone.Type("seu@exemplo.com", "ana@escola.example");
                // A typed field shows its value in brackets; with only the user filled in, LOG IN
                // is printed as disabled.
                Assert.Contains("(LOG IN) disabled", phone.WaitFor("[ana@escola.example]"));
                phone.Type("sua senha", "errada");
                // The password shows masked, and once both fields are filled the button is no
                // longer marked disabled.
                Assert.DoesNotContain("disabled", phone.WaitFor("[******]"));
                phone.Tap("(LOG IN)");
                // A wrong password brings up an alert, which must be closed with Ok before the
                // login screen and its Cancelar button show again.
                phone.WaitFor("Usuário ou senha inválidos");
                phone.Tap("(Ok)");
                Assert.Contains("(Cancelar)", phone.WaitFor("[ana@escola.example]"));
                phone.Tap("(Cancelar)");
                // Cancelar goes back to the account list, and the failed attempt saved no row.
                Assert.DoesNotContain("Login", phone.WaitFor("Entrar com outro usuário"));
                Assert.Empty(Saved(phone));

                phone.SignIn("ana@escola.example", "ana123");
                phone.WaitFor("== Zaltetix ==");
                // A successful sign-in stores exactly one row with the account's code, its type
                // and the credentials as typed.
                var ana = Assert.Single(Saved(phone));
                Assert.Equal(("1001", "aluno", "ana@escola.example", "ana123"), (ana.Codigo, ana.Tipo, ana.Usuario, ana.Senha));

                // Without the portal the sign-in says that it failed.
                phone.Send("menu");
                // A menu row is tapped by "row:" plus its indented label, so Number finds the
                // bracketed number on the row line above the label.
                phone.Tap("row:\n    Trocar de usuário");
                phone.Tap("(Sim)");
                phone.WaitFor("Entrar com outro usuário");
                // The switch was confirmed and the list is back. Killing the portal process now
                // means the next sign-in gets no reply.
                phone.StopPortal();
                phone.SignIn("ana@escola.example", "ana123");
                phone.WaitFor("Não foi possível fazer o login. Tente novamente.");
            }
        }

        [Fact]
        public void AccountWithProfilesSavesEach()
        {
            using (var phone = new PhoneRun())
            {
                phone.SignIn("carla@escola.example", "carla123");
                // One sign-in saves a row for each profile of the account, so the name appears
                // twice on the list.
                Assert.Equal(2, Count(phone.WaitFor("1º ano B"), "Carla Dias"));
                // Every saved row holds the same credentials. Assert.All would also pass on no
                // rows, but the count above has already shown two.
                Assert.All(Saved(phone), u => Assert.Equal(("carla@escola.example", "carla123"), (u.Usuario, u.Senha)));

                // A saved account signs in with a tap on its row.
                phone.Tap("row:");
                // Tapping the first row signs that profile in without typing anything, and the
                // page address on the main screen carries that profile's matuser.
                Assert.Contains("matuser=5101", phone.WaitFor("== Zaltetix =="));
            }
        }

        [Fact]
        public void DeleteASavedAccount()
        {
            using (var phone = new PhoneRun())
            {
                phone.SignIn("carla@escola.example", "carla123");
                phone.WaitFor("1º ano B");
                // Tap takes the first delete icon on the screen; the checks below show that it
                // belonged to the student profile's row.
                phone.Tap("delete_icon.png");
                // Answering Não keeps both rows on the list.
                phone.Tap("(Não)");
                Assert.Equal(2, Count(phone.WaitFor("Entrar com outro usuário"), "Carla Dias"));
                phone.Tap("delete_icon.png");
                phone.Tap("(Sim)");
                var list = phone.WaitFor("Entrar com outro usuário");
                Assert.Equal(1, Count(list, "Carla Dias"));
                Assert.DoesNotContain("1º ano B", list);
                // Only the teacher profile is left in the app's database.
                Assert.Equal("professor", Assert.Single(Saved(phone)).Tipo);
                // SyncUsuarios, called with the app's install id, lists the profiles the portal
                // holds for this phone. The deleted profile comes back marked Inativo and the kept
                // one does not.
                var synced = phone.Portal("login", "SyncUsuarios", phone.Setting("UuidApp")).AsArray();
                Assert.Equal(1, (int)synced.Single(u => (string)u["tipoUser"] == "aluno")["Inativo"]);
                Assert.Equal(0, (int)synced.Single(u => (string)u["tipoUser"] == "professor")["Inativo"]);
            }
        }

        [Fact]
        public void MainScreenShowsThePortalAndTheUnreadCount()
        {
            using (var phone = new PhoneRun())
            {
                phone.SignIn("ana@escola.example", "ana123");
                var screen = phone.WaitFor("== Zaltetix ==");
                // The icon's suffix comes from the unread count, built as
                // NotificationServices.GetIcone does and as RulesTests checks for other counts.
                Assert.Contains("toolbar: Notificações (icon ic_notifications_none_white_24dp_3.png)", screen);
                // The web view opens the portal's loading page with a session token and the
                // profile's matuser. The regex captures the token and requires the line to end
                // right after matuser.
                var token = Regex.Match(screen, "web: " + Regex.Escape(phone.PortalUrl) + @"app/carregando\.asp\?app=1&token=(\w+)&matuser=5001\n").Groups[1].Value;
                // AutenticarSession returns 1 for the captured token, which shows that the page
                // address carries a live portal session.
                Assert.Equal(1, (int)phone.Portal("login", "AutenticarSession", token));

                // The toolbar item loads the notifications route in the same web view.
                phone.Tap("toolbar: Notificações");
                phone.WaitFor("web: " + phone.PortalUrl + "zaltetix/?app=1#/notificacoes");
                // No command follows this edit, so the app has to fetch the new count on its own.
                // The wait is capped at 45 seconds, and any count of ten or more shows the _10
                // icon.
                phone.EditPortalData(d => d["contas"][0]["perfis"][0]["notificacoes"] = 14);
                phone.WaitFor("ic_notifications_none_white_24dp_10.png", 45);
            }
        }

        [Fact]
        public void SideMenuFollowsTheUserType()
        {
            using (var phone = new PhoneRun())
            {
                phone.SignIn("ana@escola.example", "ana123");
                phone.WaitFor("== Zaltetix ==");
                phone.Send("menu");
                var menu = phone.WaitFor("== Menu ==");
                // The menu header shows the user's photo from the portal, then the mask image over
                // it, then the user's name.
                Assert.Contains("image: https://www.cloud-host.example/portal/images/ana.jpg\nimage: TalvaNia.Images.maskFoto.png\nAna Souza\n", menu);
                // Each menu row prints as "row:" followed by an indented label. The regex collects
                // the labels in screen order, so the assertion checks both the items and their
                // order for this student account.
                var items = Regex.Matches(menu, @"row:\n    (.+)\n").Select(m => m.Groups[1].Value);
                Assert.Equal(new[] { "Inicio", "Minhas informações", "Notas", "Frequência", "Horários", "Fale Conosco",
                    "Emissão de Boletos e Recibos", "Contratos", "Comunicados", "Trocar de usuário", "Sair" }, items);

                // A menu item opens its route in the main screen's web view.
                phone.Tap("row:\n    Frequência");
                Assert.Contains("web: " + phone.PortalUrl + "zaltetix/?app=1#/frequencia", phone.WaitFor("== Zaltetix =="));
                phone.Send("menu");
                phone.Tap("row:\n    Trocar de usuário");
                // Answering Não to the switch question leaves the menu open.
                phone.Tap("(Não)");
                phone.WaitFor("== Menu ==");
                phone.Tap("row:\n    Trocar de usuário");
                phone.Tap("(Sim)");

                // A second account gets a menu with its own items instead of the student's list.
                phone.SignIn("bruno@escola.example", "bruno123");
                phone.WaitFor("== Zaltetix ==");
                phone.Send("menu");
                menu = phone.WaitFor("Bruno Lima");
                Assert.Contains("Diário de Classe", menu);
                Assert.Contains("Lançar Notas", menu);
                Assert.DoesNotContain("Turmas", menu);
                Assert.DoesNotContain("Fale Conosco", menu);

                // Sair asks its own question, then opens Login.
                phone.Tap("row:\n    Sair");
                phone.WaitFor("Você tem certeza que deseja sair?");
                phone.Tap("(Sim)");
                // The login screen is recognised by the placeholder of its user field.
                phone.WaitFor("(seu@exemplo.com)");
            }
        }

        [Fact]
        public void LinksFollowTheirRules()
        {
            using (var phone = new PhoneRun())
            {
                phone.SignIn("ana@escola.example", "ana123");
                phone.WaitFor("== Zaltetix ==");
                // The link command hands the app an address as if a page had opened it. An address
                // outside the portal goes to the external browser.
                phone.Send("link https://www.example.com/noticia");
                phone.WaitFor("Browser: https://www.example.com/noticia");
                // A video file address goes to the external browser as well.
                phone.Send("link https://escola.flexnuvem.com/aula.mp4");
                phone.WaitFor("Browser: https://escola.flexnuvem.com/aula.mp4");
                phone.Send("link https://escola.flexnuvem.com/plano.docx");
                // A .docx address opens the Visualizador screen, whose web view loads an online
                // document viewer with the file's address percent-encoded as src.
                Assert.Contains("web: https://view.officeapps.live.com/op/view.aspx?src=https%3A%2F%2Fescola.flexnuvem.com%2Fplano.docx", phone.WaitFor("== Visualizador =="));
                // Back closes the viewer and returns to the main screen.
                phone.Send("back");
                phone.WaitFor("== Zaltetix ==");
                // A course address opens the app's own online-courses route instead of leaving the
                // app.
                phone.Send("link https://escola.flexnuvem.com/curso/instructure/1");
                phone.WaitFor("zaltetix/?app=1#/cursosonlineapp");
                // A video player address loads inside the web view itself.
                phone.Send("link https://player.vimeo.com/video/7");
                phone.WaitFor("web: https://player.vimeo.com/video/7");
                phone.Send("link https://escola.flexnuvem.com/carregandoPerfilInicio");
                // This address reloads the start page with a new session token, which is captured
                // for the SairApp call.
                var token = Regex.Match(phone.WaitFor("app/carregando.asp?app=1&token="), @"token=(\w+)").Groups[1].Value;
                // The page's logout link, also after the portal has ended the session.
                phone.Portal("login", "SairApp", null, token);
                phone.Send("link https://escola.flexnuvem.com/logout?sair=1");
                // The user's details and the menu each get the portal's error.
                phone.WaitFor("Sessão expirada");
                // Each alert needs its own Ok, and only after both does the account list appear.
                phone.Tap("(Ok)");
                phone.Tap("(Ok)");
                phone.WaitFor("Entrar com outro usuário");
            }
        }

        [Fact]
        public void BackFromTheBackgroundChecksTheSession()
        {
            using (var phone = new PhoneRun())
            {
                phone.SignIn("ana@escola.example", "ana123");
                // The first session's token is kept so the portal can end that session later,
                // while the app is away.
                var token = Regex.Match(phone.WaitFor("== Zaltetix =="), @"token=(\w+)").Groups[1].Value;
                phone.Send("home");
                phone.WaitFor("(home screen)");
                // On reopening, the app shows its loading screen and validates the stored session
                // with the portal. Because the session is still valid, it returns to the main
                // screen.
                phone.Send("open");
                phone.WaitFor("Carregando...");
                phone.WaitFor("Validando login...");
                phone.WaitFor("== Zaltetix ==");

                phone.Send("home");
                phone.WaitFor("(home screen)");
                // SairApp ends the session while the app is in the background, so the check on
                // reopening fails and the account list is shown instead.
                phone.Portal("login", "SairApp", null, token);
                phone.Send("open");
                phone.WaitFor("Validando login...");
                phone.WaitFor("Entrar com outro usuário");

                // Without the portal the check can't tell, and the main screen stays.
                phone.Tap("row:");
                // Tapping the saved row signs in again with a new session.
                phone.WaitFor("== Zaltetix ==");
                phone.Send("home");
                phone.WaitFor("(home screen)");
                phone.StopPortal();
                phone.Send("open");
                phone.WaitFor("Validando login...");
                phone.WaitFor("== Zaltetix ==");
            }
        }

        [Fact]
        public void PushMessagesShowANotification()
        {
            using (var phone = new PhoneRun())
            {
                phone.SignIn("ana@escola.example", "ana123");
                phone.WaitFor("== Zaltetix ==");
                // Push takes a title and a body separated by a bar. The notification line repeats
                // them as sent and names its icon.
                phone.Send("push Aviso | Prova amanhã");
                phone.WaitFor("notification: Aviso | Prova amanhã (icon icon2)");
                phone.Send("pushdata Nota | Nota lançada");
                // The screen showing the second notification no longer lists the first.
                Assert.DoesNotContain("Aviso", phone.WaitFor("notification: Nota | Nota lançada (icon icon2)"));
                phone.Send("home");
                phone.WaitFor("(home screen)");

                // A tapped message with data: the app opens again, and the sign-in opens the notifications.
                phone.Tap("notification: Nota");
                phone.Tap("row:");
                // After the sign-in, the tapped notification is gone from the screen.
                Assert.DoesNotContain("notification:", phone.WaitFor("web: " + phone.PortalUrl + "app/?app=1#/notificacoes"));

                // Without data the sign-in shows the start page.
                phone.Send("push Aviso | Prova amanhã");
                phone.Send("home");
                phone.WaitFor("(home screen)");
                phone.Tap("notification: Aviso");
                phone.Tap("row:");
                // Only the loading page's address prefix is matched, because its token changes
                // with every sign-in.
                phone.WaitFor("web: " + phone.PortalUrl + "app/carregando.asp");
            }
        }

        [Fact]
        public void VersionPopupForAnOlderBuild()
        {
            // The edit is applied before the program starts, so the very first version check
            // already sees the raised latest version.
            using (var phone = new PhoneRun(d => d["versoes"]["ultima"] = 20))
            {
                var popup = phone.WaitFor("Há uma nova versão do aplicativo.");
                Assert.Contains("(Fechar)", popup);
                phone.Tap("(Atualizar)");
                // Atualizar sends the store page to the external browser.
                phone.WaitFor("Browser: https://play.google.com/store/apps/details?id=com.talvania.app");
                phone.Tap("(Fechar)");
                // After Fechar, the account list has no version text left.
                Assert.DoesNotContain("versão", phone.WaitFor("Entrar com outro usuário"));

                // Below the oldest supported build the popup can't be closed.
                phone.EditPortalData(d => d["versoes"]["minima"] = 20);
                // Going to the login screen and cancelling brings the list back, which runs the
                // check again and this time reads the raised minimum.
                phone.Tap("Entrar com outro usuário");
                phone.Tap("(Cancelar)");
                popup = phone.WaitFor("Esta versão não é mais suportada.");
                Assert.DoesNotContain("(Fechar)", popup);
            }
        }
    }
}

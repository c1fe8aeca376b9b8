/*
 * Backs the manual login form. The Usuario and Senha properties write straight into one LoginModel
 * and re-evaluate whether the login command is allowed. CmdLogar hands that model to
 * LoginServices.Logar on a background task while IsLogando is true, and CmdFechar closes the modal
 * page.
 */
using Xamarin.Forms;
using System.Threading.Tasks;
using TalvaNia.Models;
using TalvaNia.Helpers;
using TalvaNia.Abstracts;
using TalvaNia.Services;

namespace TalvaNia.ViewModel
{
    class LoginViewModel : ViewModelAbstract
    {
        private LoginModel _login;
        public Command CmdLogar { get; set; }
        public Command CmdFechar { get; set; }
        private bool _isLogando;

        public bool IsLogando
        {
            get { return _isLogando; }
            set { 
                SetProperty(ref _isLogando, value); 
                // IsHiddenInputs always mirrors the inverse of IsLogando, so the inputs hide while
                // a login is running.
                IsHiddenInputs = !value; }
        }

        public bool IsHiddenInputs { 
            get { return _isHiddenInputs; } 
            set { SetProperty(ref _isHiddenInputs, value); } 
        }

        public string Usuario
        {
            get { return _login.Usuario; }
            set
            {
                _login.Usuario = value;
                OnPropertyChanged("Usuario");
                // Without ChangeCanExecute the button would keep the enabled state it had when the
                // fields were first read.
                CmdLogar.ChangeCanExecute();
            }
        }

        public string Senha
        {
            get { return _login.Senha; }
            set
            {
                _login.Senha = value;
                OnPropertyChanged("Senha");
                CmdLogar.ChangeCanExecute();
            }
        }

        public LoginViewModel()
        {
            _login = new LoginModel();
            CmdLogar = new Command(LogarCommand, LogarCanCommand);
            CmdFechar = new Command(SairCommand);
        }

        public bool LogarCanCommand()
        {
            if (!string.IsNullOrEmpty(Usuario) && !string.IsNullOrEmpty(Senha))
            {
                return true;
            }
            return false;
        }

        public void LogarCommand()
        {
            IsLogando = true;
            // The same _login instance is passed on, so Logar stores the push token on the model
            // that the form is bound to. Because Logar does its work synchronously, IsLogando goes
            // back to false only after the server calls finish.
            new Task(()=>{
                var service = new LoginServices();
                service.Logar(_login);
                IsLogando = false;
            }).Start();
            
        }

        /// <summary>
        /// The initial value is true. IsHiddenInputs1 shares this field but raises no change
        /// notification.
        /// </summary>
        private bool _isHiddenInputs = true;
        public bool IsHiddenInputs1
        {
            get { return _isHiddenInputs; }
            set { _isHiddenInputs = value; }
        }
        public void SairCommand()
        {
            NavigationHelper.Navigation().PopModalAsync();
        }
    }
}

/*
 * An Image that acts as a button: the constructor attaches a tap gesture recognizer, and each tap
 * runs the bindable TappedCommand with the bindable TappedCommandParameters as its argument. The
 * command runs only when it is set and its CanExecute returns true for that same parameter.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace TalvaNia.Renders
{
    public class ImageButton : Image
    {
        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create("TappedCommand", typeof(ICommand), typeof(object), null, BindingMode.OneWay);

        public static readonly BindableProperty TappedCommandParametersProperty =
            BindableProperty.Create("TappedCommandParameters", typeof(object), typeof(object), null, BindingMode.OneWay);

        /// <summary>
        /// The property has only a getter, so the command has to be supplied through a XAML binding
        /// or SetValue on TappedCommandProperty.
        /// </summary>
        public ICommand TappedCommand {
            get
            {
                return (ICommand)GetValue(TappedCommandProperty);
            }
        }
        public object TappedCommandParameters
        {
            get
            {
                return GetValue(TappedCommandParametersProperty);
            }
        }

        public ImageButton()
        {
            var tapImage = new TapGestureRecognizer();
            tapImage.Tapped += TapImage_Tapped;
            GestureRecognizers.Add(tapImage);

        }

        void TapImage_Tapped(object sender, EventArgs e){
            // The parameter passed to CanExecute and to Execute is read separately each time, so
            // both calls see the value bound at the moment of the tap.
            if (TappedCommand != null && TappedCommand.CanExecute(TappedCommandParameters)){
                TappedCommand.Execute(TappedCommandParameters);
            }
        }
    }
}

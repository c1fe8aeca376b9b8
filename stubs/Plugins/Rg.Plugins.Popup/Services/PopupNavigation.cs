// Stand-in for Rg.Plugins.Popup's PopupNavigation (no registry here serves the package): the stack
// of popups; the platform shows the top one.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly List<PopupPage> _stack = new List<PopupPage>();

        public static IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (_stack) return _stack.ToArray(); }
        }

        public static Task PushAsync(PopupPage page, bool animate = true)
        {
            lock (_stack) _stack.Add(page);
            return Animation(animate);
        }

        public static Task PopAsync(bool animate = true)
        {
            lock (_stack)
            {
                if (_stack.Count > 0)
                    _stack.RemoveAt(_stack.Count - 1);
            }
            return Animation(animate);
        }

        // The popup opens and closes with an animation: the caller goes on once the screen has shown it.
        static Task Animation(bool animate) => animate ? Task.Delay(100) : Task.CompletedTask;
    }
}

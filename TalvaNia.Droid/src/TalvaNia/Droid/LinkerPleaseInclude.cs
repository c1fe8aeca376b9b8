/*
 * None of these methods is called. Their parameters reference Android support widget types so the
 * Xamarin linker keeps those types, and Preserve keeps this class.
 */
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;

namespace TalvaNia.Droid
{
	[Preserve]
	public class LinkerPleaseInclude
	{
		public void Include(FitWindowsLinearLayout frame)
		{
		}

		public void Include(FitWindowsFrameLayout frame)
		{
		}

		public void Include(AlertDialogLayout alert)
		{

		}

        public void Include(DialogTitle alert)
        {

        }

        public void Include(ButtonBarLayout alert)
        {

		}

		public void Include(Space alert)
		{

		}
	}
}

/*
 * Shows a document from a URL, choosing how by its file extension: Office files load in the online
 * Office viewer inside PdfwebView, PDFs open in the system browser, and any other type loads in
 * the online Google viewer.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TalvaNia.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PdfViewer : ContentPage
    {
        public PdfViewer(string url)
        {
            InitializeComponent();
            // The extension keeps its dot and the checks below are case-sensitive, so a URL ending
            // in ".PDF" goes to the Google viewer branch.
            string type = Path.GetExtension(url);

            if (type == ".doc" || type == ".docx" || type == ".ppt" || type == ".pptx" || type == ".xls" || type == ".xlsx")
            {
                PdfwebView.Source = "https://view.officeapps.live.com/op/view.aspx?src=" + Uri.EscapeDataString(url);
            }
            else if (type == ".pdf")
            {
                AbrePDFAsync(url);
            }
            else
            {
                PdfwebView.Source = "https://docs.google.com/a/company.example/viewer?url=" + Uri.EscapeDataString(url);
            }
        }
        async Task AbrePDFAsync(string url)
        {
            await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }
    }
}

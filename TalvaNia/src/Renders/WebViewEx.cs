/*
 * WebView that adds a bindable Cookies property holding a list of CookieModel.
 */
using TalvaNia.Models;
using System.Collections.Generic;
using Xamarin.Forms;

namespace TalvaNia.Renders
{
    public class WebViewEx : WebView
    { 
        /// <summary>
        /// The default is null, so Cookies stays null until a binding or SetValue gives it a list.
        /// </summary>
        public static readonly BindableProperty CookiesProperty = BindableProperty.Create(
             propertyName: "Cookies",
             returnType: typeof(List<CookieModel>),
             declaringType: typeof(WebViewEx),
             defaultValue: default(List<CookieModel>));

        public List<CookieModel> Cookies { get => (List<CookieModel>)GetValue(CookiesProperty); }
    }
}

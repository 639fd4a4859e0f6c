/*
 * Application object that sets the UI culture to pt-BR and swaps the default cyan Material Design
 * palette for green once the dispatcher runs. It exposes the single App instance and its view
 * model statically. The view model is looked up lazily from the "appVm" application resource and
 * then cached. Startup sets AdmMode on both the app and that view model. MainWindow supplies
 * SetNextView, so that delegate is null until the main window loads.
 */
using Sharp.Domain.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace Sharp.Ui
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public enum View { Home, Cpu, Formula, Params, Textos, Atividade, Total, Relatorio}
        protected static App _app;
        protected AppViewModel _vm;
        public static Action<View> SetNextView { get; set; }
        public static string DefaultThemeUri { get; } = "pack://application:,,,/MaterialDesignColors;component/Themes/Recommended/Primary/MaterialDesignColor.Cyan.xaml";
        public static App CurrApp => _app;
        protected bool _isAdmMode;
        public bool IsInAdmMode => _isAdmMode;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Only a single argument equal to "adm" turns the mode on; no arguments, or any other
            // arguments, leave it false.
            if (e.Args.Length == 1 && e.Args[0] == "adm")
            {
                _isAdmMode = true;
                CurrApp.ViewModel.AdmMode = true;
            }
        }


        public App()
    {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt-BR");
            // Without this override, WPF bindings format numbers and dates as en-US whatever the
            // thread culture is. Changing the default metadata makes every element inherit pt-BR.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
            _app = this;

            // This is queued on the dispatcher so it runs after the XAML-declared application
            // resources are loaded. At construction time the merged dictionaries are still empty.
            Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var d = Application.Current.Resources.MergedDictionaries;
                var oldUri = new Uri(DefaultThemeUri);
                // This needs a merged dictionary whose Source equals DefaultThemeUri exactly;
                // First throws if none matches.
                var old = d.First(e => e.Source == oldUri);
                d.Remove(old);
                // At runtime, we can load a different theme by just creating a new ResourceDictionary...

                string color = "pack://application:,,,/MaterialDesignColors;component/Themes/Recommended/Primary/MaterialDesignColor.Green.xaml";

               var uri = new Uri(color);
                var dict = new ResourceDictionary() { Source = uri };
                // The new palette's PrimaryHueMidBrush is exposed under the CaptionBrush key, so
                // lookups of that key follow the green theme. Add throws if the dictionary already
                // defines that key.
                dict.Add("CaptionBrush", dict["PrimaryHueMidBrush"]);
                d.Add(dict);
            }));                    
    }

        #region ViewModel
        /// <summary>
        /// Acesso estático ao view model
        /// </summary>
        public static AppViewModel Vm => CurrApp.ViewModel;
                    
        /// <summary>
        /// O próprio view model.
        /// </summary>
        public AppViewModel ViewModel
        {
            get
            {
                // The as cast gives null when the resource is missing or of another type; _vm then
                // stays null and the lookup repeats on the next access.
                if(_vm == null)
                {
                    _vm = this.Resources["appVm"] as AppViewModel;
                }
                return _vm;
            }
        }
        #endregion
    }
}

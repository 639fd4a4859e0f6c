/*
 * Holds the state of one dialog: title, text, an optional object to edit, progress limits, and the
 * buttons, icon and answer as WPF MessageBox enums. Only Text, CurrentProgress and Result raise
 * PropertyChanged, so a shown dialog follows only those when they change.
 */
using System.Windows;

namespace Sharp.Infra.ViewModelHelpers
{
    /// <summary>
    /// A message, question, form or progress shown by the UI's message box.
    /// </summary>
    public class DialogViewModel : ViewModelBase
    {
        private string _text;
        private int _currentProgress;
        private MessageBoxResult _result;

        public string Title { get; set; }
        public string Text { get => _text; set { _text = value; OnPropertyChanged(); } }
        public object ObjectToEdit { get; set; }
        public int MaxProgress { get; set; }
        public int CurrentProgress { get => _currentProgress; set { _currentProgress = value; OnPropertyChanged(); } }
        public MessageBoxButton ResultOptions { get; set; }
        public MessageBoxImage Type { get; set; }
        public MessageBoxResult Result { get => _result; set { _result = value; OnPropertyChanged(); } }
    }
}

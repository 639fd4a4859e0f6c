/*
 * Modal dialog window built either from plain strings or from a DialogViewModel, which it keeps in
 * sync in both directions while open. Changes to the view model's Text, Result and CurrentProgress
 * are pushed onto the window through its dispatcher. Setting Result on the window, from a button
 * or from the view model, writes the value back and closes the window. An object to edit becomes
 * form controls in stkPanel, and a progress bar is added there when MaxProgress is positive. Show
 * is redirected to ShowDialog, so callers read Result once Show returns.
 */
using MaterialDesignThemes.Wpf;
using Sharp.Domain.ViewModels;
using Sharp.Infra.Common;
using Sharp.Infra.View;
using Sharp.Infra.ViewModelHelpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Sharp.Ui
{
  /// <summary>
  /// Interaction logic for CustomMessageBox.xaml
  /// </summary>
  internal partial class CustomMessageBox : Window
  {
    protected ProgressBar _progressBar;
    private MessageBoxResult _result;
    private DialogViewModel _msg;

    internal string Caption { get => textBlock_title.Text; set => textBlock_title.Text = value; }
    internal string Message { get => TextBlock_Message.Text; set => TextBlock_Message.Text = value; }
    /// <summary>
    /// Setting passes the items to AutoForm, which builds controls into stkPanel; the getter
    /// returns null.
    /// </summary>
    internal ItemUiEdit[] Form { get => null; set => AutoForm.LoadControls(this.stkPanel, value); }
    internal void LoadForm(object objToEdit)
    {
      new EditorBuilder(objToEdit, stkPanel);
    }

    /// <summary>
    /// Each setter adds a leading underscore unless the text already has one, so "Cancelar" becomes
    /// "_Cancelar" and Alt+C presses that button. A null value throws inside the extension method.
    /// </summary>
    internal string OkButtonText { get => this.Button_OK.Content as string; set => this.Button_OK.Content = value.TryAddKeyboardAccellerator(); }
    internal string CancelButtonText { get => this.Button_Cancel.Content as string; set => this.Button_Cancel.Content = value.TryAddKeyboardAccellerator(); }
    internal string YesButtonText { get => this.Button_Yes.Content as string; set => this.Button_Yes.Content = value.TryAddKeyboardAccellerator(); }
    internal string NoButtonText { get => this.Button_No.Content as string; set => this.Button_No.Content = value.TryAddKeyboardAccellerator(); }

    /// <summary>
    /// The handler is detached before _msg.Result is written, so the notification that write raises
    /// cannot re-enter Msg_PropertyChanged and set Result again. Close then ends the ShowDialog
    /// call that Show started.
    /// </summary>
    public MessageBoxResult Result { get => _result; set
      {
        _result = value;
        if(_msg != null)
        {
          _msg.PropertyChanged -= Msg_PropertyChanged;
          _msg.Result = _result;
        }
        Close();
      }
    }

    /// <summary>
    /// Every constructor calls this last, so the captions are always these Portuguese defaults with
    /// access keys, for example "_Sim" and "_Não".
    /// </summary>
    private void InitializeButtonsText()
    {
      this.OkButtonText = "Ok";
      this.CancelButtonText = "Cancelar";			
      this.YesButtonText = "Sim";
      this.NoButtonText = "Não";
    }

    internal CustomMessageBox(DialogViewModel msg)
    {
      InitializeComponent();
      _msg = msg;
      Message = msg.Text;
      Caption = msg.Title;
      Image_MessageBox.Visibility = Visibility.Hidden;

      // An ItemUiEdit array goes to AutoForm; any other object is passed to EditorBuilder together
      // with the same panel.
      if(_msg.ObjectToEdit != null)
      {
        if(_msg.ObjectToEdit is ItemUiEdit[])
        {
          Form = _msg.ObjectToEdit as ItemUiEdit[];
        }
        else
        {
          LoadForm(_msg.ObjectToEdit);
        }
      }

      // The bar is added after any form controls and only when MaxProgress is above zero. With
      // zero or less, CurrentProgress updates are ignored.
      if(_msg.MaxProgress > 0)
      {
        _progressBar = new ProgressBar
        {
          Maximum = _msg.MaxProgress
        };
        stkPanel.Children.Add(_progressBar);
      }

      DisplayButtons(msg.ResultOptions);
      // DisplayImage always makes the icon visible, which undoes the hiding above. A dialog built
      // from a view model therefore shows an icon even when Type is None.
      DisplayImage(msg.Type);
      InitializeButtonsText();
      // Subscribing last means no change notification can reach a half-built window; closing the
      // window in any way, the close button included, unsubscribes.
      msg.PropertyChanged += Msg_PropertyChanged;
      Closed += (sender, e) => msg.PropertyChanged -= Msg_PropertyChanged;
    }

    /// <summary>
    /// The string-only constructors leave _msg null, so setting Result just closes the window and
    /// nothing is written back.
    /// </summary>
    internal CustomMessageBox(string message)
    {
      InitializeComponent();
      Message = message;
      Image_MessageBox.Visibility = Visibility.Hidden;
      DisplayButtons(MessageBoxButton.OK);
      InitializeButtonsText();
    }

    internal CustomMessageBox(string message, string caption)
    {
      InitializeComponent();
      Message = message;
      Caption = caption;
      Image_MessageBox.Visibility = Visibility.Hidden;

      DisplayButtons(MessageBoxButton.OK);
      InitializeButtonsText();
    }

    internal CustomMessageBox(string message, string caption, MessageBoxButton button)
    {
      InitializeComponent();
      Message = message;
      Caption = caption;
      Image_MessageBox.Visibility = Visibility.Hidden;

      DisplayButtons(button);
      InitializeButtonsText();
    }

    internal CustomMessageBox(string message, string caption, MessageBoxImage image)
    {
      InitializeComponent();
      Message = message;
      Caption = caption;
      DisplayImage(image);
      DisplayButtons(MessageBoxButton.OK);
      InitializeButtonsText();
    }

    internal CustomMessageBox(string message, string caption, MessageBoxButton button, MessageBoxImage image)
    {
      InitializeComponent();
      Message = message;
      Caption = caption;
      Image_MessageBox.Visibility = Visibility.Hidden;
      DisplayButtons(button);
      DisplayImage(image);
      InitializeButtonsText();
    }

    /// <summary>
    /// Property changes may arrive from a worker thread, so every UI update is queued on the
    /// window's dispatcher. A CurrentProgress change is ignored when no progress bar was built,
    /// that is when MaxProgress was not above zero at construction.
    /// </summary>
    private void Msg_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if(e.PropertyName == nameof(DialogViewModel.Text))
      {
        this.Dispatcher.BeginInvoke(new Action(() => Message = this._msg.Text));         
      }
      else if(e.PropertyName == nameof(DialogViewModel.Result))
      {
        this.Dispatcher.BeginInvoke(new Action(() => Result = this._msg.Result));
      }
      else if(e.PropertyName == nameof(DialogViewModel.CurrentProgress))
      {
        if(this._progressBar != null)
          this.Dispatcher.BeginInvoke(new Action(() => this._progressBar.Value = this._msg.CurrentProgress));
      }
    }
    /// <summary>
    /// Hidden, unlike Collapsed, keeps the space of the unused buttons in the layout. The first
    /// visible button receives keyboard focus. OK, and any value not listed, fall to the default
    /// single-OK layout.
    /// </summary>
    private void DisplayButtons(MessageBoxButton button)
    {
      switch(button)
      {
        case MessageBoxButton.OKCancel:
          {
            Button_OK.Visibility = Visibility.Visible;
            Button_OK.Focus();
            Button_Cancel.Visibility = Visibility.Visible;
            Button_Yes.Visibility = Visibility.Hidden;
            Button_No.Visibility = Visibility.Hidden;
            break;
          }
        case MessageBoxButton.YesNo:
          {
            Button_Yes.Visibility = Visibility.Visible;
            Button_Yes.Focus();
            Button_No.Visibility = Visibility.Visible;
            Button_OK.Visibility = Visibility.Hidden;
            Button_Cancel.Visibility = Visibility.Hidden;
            break;
          }
        case MessageBoxButton.YesNoCancel:
          {
            Button_Yes.Visibility = Visibility.Visible;
            Button_Yes.Focus();
            Button_No.Visibility = Visibility.Visible;
            Button_Cancel.Visibility = Visibility.Visible;
            Button_OK.Visibility = Visibility.Hidden;
            break;
          }
        default:
          {
            Button_OK.Visibility = Visibility.Visible;
            Button_OK.Focus();
            Button_Yes.Visibility = Visibility.Hidden;
            Button_No.Visibility = Visibility.Hidden;
            Button_Cancel.Visibility = Visibility.Hidden;
            break;
          }
      }
    }

    /// <summary>
    /// Warning, Error and Information share values with Exclamation, Hand and Asterisk, so they use
    /// those cases. None and any other value fall to the Help icon. Every call ends with the icon
    /// visible.
    /// </summary>
    private void DisplayImage(MessageBoxImage image)
    {
      switch(image)
      {
        case MessageBoxImage.Exclamation:
          {
            this.Image_MessageBox.Kind = PackIconKind.Alert;
            break;
          }
        case MessageBoxImage.Hand:
          {
            this.Image_MessageBox.Kind = PackIconKind.Error;
            break;
          }
        case MessageBoxImage.Asterisk:
          {
            this.Image_MessageBox.Kind = PackIconKind.Help;
            break;
          }
        case MessageBoxImage.Question:
          {
            this.Image_MessageBox.Kind = PackIconKind.HelpCircle;
            break;
          }
        default:
          {
            this.Image_MessageBox.Kind = PackIconKind.Help;
            break;
          }
      }
      Image_MessageBox.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Each button handler only sets Result; the Result setter does the write-back and closes the
    /// window.
    /// </summary>
    private void Button_OK_Click(object sender, RoutedEventArgs e)
    {
      Result = MessageBoxResult.OK;
    }

    private void Button_Cancel_Click(object sender, RoutedEventArgs e)
    {
      Result = MessageBoxResult.Cancel;
    }

    private void Button_Yes_Click(object sender, RoutedEventArgs e)
    {
      Result = MessageBoxResult.Yes;
    }

    private void Button_No_Click(object sender, RoutedEventArgs e)
    {
      Result = MessageBoxResult.No;
    }

    /// <summary>
    /// The new keyword hides Window.Show rather than overriding it. The modal behaviour applies
    /// only when Show is called through a CustomMessageBox reference; a Window-typed reference
    /// still opens the dialog modeless.
    /// </summary>
    public new void Show()
    {
      this.ShowDialog();
    }

    private void Button_Maximize_Click(object sender, RoutedEventArgs e)
    {
      WindowState = WindowState.Maximized;
    }
  }
}

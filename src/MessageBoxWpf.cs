using static Miviro.SiriusConfig.Enums;
using Miviro.SiriusConfig.Properties;
using System;
using System.Media;
using System.Runtime.InteropServices;
using System.Windows;

namespace Miviro.SiriusConfig
{
    /// <summary>
    /// Interaction logic for MessageBoxWpf.xaml
    /// </summary>
    public partial class MessageBoxWpf : Window
    {
        /// <summary>
        /// Caption, Message and MessageLong default to an empty string, so bindings in the window
        /// never see null before setValues runs.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(MessageBoxWpf), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(MessageBoxWpf), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty MessageLongProperty =
            DependencyProperty.Register("MessageLong", typeof(string), typeof(MessageBoxWpf), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// YesNoVisibility drives both the Yes and No buttons, so they are always shown or hidden
        /// together.
        /// </summary>
        public static readonly DependencyProperty YesNoVisibilityProperty =
            DependencyProperty.Register("YesNoVisibility", typeof(Visibility), typeof(MessageBoxWpf), new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// YesNoToAllVisibility drives both the "Yes to all" and "No to all" buttons together.
        /// </summary>
        public static readonly DependencyProperty YesNoToAllVisibilityProperty =
            DependencyProperty.Register("YesNoToAllVisibility", typeof(Visibility), typeof(MessageBoxWpf), new UIPropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty CancelVisibilityProperty =
            DependencyProperty.Register("CancelVisibility", typeof(Visibility), typeof(MessageBoxWpf), new UIPropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Every button visibility defaults to Collapsed, so a button appears only when
        /// setButtonsVisibility turns it on.
        /// </summary>
        public static readonly DependencyProperty OkVisibilityProperty =
            DependencyProperty.Register("OkVisibility", typeof(Visibility), typeof(MessageBoxWpf), new UIPropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(WPFMessageBoxImage), typeof(MessageBoxWpf), new UIPropertyMetadata(WPFMessageBoxImage.None));



        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>The result.</value>
        public WPFMessageBoxResult Result { get; private set; }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the long message.
        /// </summary>
        /// <value>The long message.</value>
        public string MessageLong
        {
            get { return (string)GetValue(MessageLongProperty); }
            set { SetValue(MessageLongProperty, value); }
        }

        /// <summary>
        /// Gets or sets the yes no visibility.
        /// </summary>
        /// <value>The yes no visibility.</value>
        public Visibility YesNoVisibility
        {
            get { return (Visibility)GetValue(YesNoVisibilityProperty); }
            set { SetValue(YesNoVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the yes no to all visibility.
        /// </summary>
        /// <value>The yes no to all visibility.</value>
        public Visibility YesNoToAllVisibility
        {
            get { return (Visibility)GetValue(YesNoToAllVisibilityProperty); }
            set { SetValue(YesNoToAllVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the cancel visibility.
        /// </summary>
        /// <value>The cancel visibility.</value>
        public Visibility CancelVisibility
        {
            get { return (Visibility)GetValue(CancelVisibilityProperty); }
            set { SetValue(CancelVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the ok visibility.
        /// </summary>
        /// <value>The ok visibility.</value>
        public Visibility OkVisibility
        {
            get { return (Visibility)GetValue(OkVisibilityProperty); }
            set { SetValue(OkVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        public WPFMessageBoxImage Image
        {
            get { return (WPFMessageBoxImage)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }


        /// <summary>
        /// Beeps the specified type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool MessageBeep(UInt32 type);

        /// <summary>
        /// Shows the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public static WPFMessageBoxResult Show(string message)
        {
            // The short overloads all forward to the full Show with no default button and no
            // owner, so the dialog centres on the screen.
            return Show(message, string.Empty, WPFMessageBoxButtons.OK, WPFMessageBoxImage.None, WPFMessageBoxResult.None, null);
        }
        /// <summary>
        /// Shows the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <returns></returns>
        public static WPFMessageBoxResult Show(string message, string caption)
        {
            return Show(message, caption, WPFMessageBoxButtons.OK, WPFMessageBoxImage.None, WPFMessageBoxResult.None, null);
        }
        /// <summary>
        /// Shows the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="buttons">The buttons.</param>
        /// <returns></returns>
        public static WPFMessageBoxResult Show(string message, string caption, WPFMessageBoxButtons buttons)
        {
            return Show(message, caption, buttons, WPFMessageBoxImage.None, WPFMessageBoxResult.None, null);
        }
        public static WPFMessageBoxResult Show(string message, string caption, WPFMessageBoxButtons buttons, WPFMessageBoxImage image, bool longMsgAndCopyEnabled = false)
        {
            return Show(message, caption, buttons, image, WPFMessageBoxResult.None, null, longMsgAndCopyEnabled);

        }
        /// <summary>
        /// Shows the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="image">The image.</param>
        /// <returns></returns>
        public static WPFMessageBoxResult Show(string message, string caption, WPFMessageBoxButtons buttons, WPFMessageBoxImage image, WPFMessageBoxResult defaultButton)
        {
            return Show(message, caption, buttons, image, defaultButton, null
                , false);
        }

        /// <summary>
        /// Shows the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="image">The image.</param>
        /// <param name="owner">The owner.</param>
        /// <returns></returns>
        public static WPFMessageBoxResult Show(string message, string caption, WPFMessageBoxButtons buttons, WPFMessageBoxImage image, WPFMessageBoxResult defaultButton, Window owner
            , bool longMsgAndCopyEnabled = false)
        {
            // ShowActivated is set before ShowDialog so that the dialog takes focus when it opens.
            MessageBoxWpf mb = new MessageBoxWpf
            {
                ShowActivated = true
            };
            // All state, including Owner and WindowStartupLocation, must be set before ShowDialog,
            // because WPF reads the startup location only when the window is first shown.
            mb.setValues(message, caption, buttons, image, defaultButton, owner, longMsgAndCopyEnabled);
            // ShowDialog blocks until a button is clicked or the window is closed, and
            // Window_Closed guarantees that Result is no longer None by then.
            mb.ShowDialog();
            return mb.Result;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBoxWpf"/> class.
        /// </summary>
        private MessageBoxWpf()
        {
            InitializeComponent();
            // The window is its own DataContext, so the XAML bindings resolve to the dependency
            // properties declared above.
            DataContext = this;
        }

        /// <summary>
        /// Sets the values.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="image">The image.</param>
        private void setValues(
            string message
            , string caption
            , WPFMessageBoxButtons buttons
            , WPFMessageBoxImage image
            , WPFMessageBoxResult defaultButton
            , Window owner
            , bool longMsgAndCopyEnabled = false
            )
        {
            // A message longer than 2400 characters, or any message when copying is requested,
            // goes to the read-only TextBox, which scrolls and allows selection. Message then
            // stays empty.
            if (longMsgAndCopyEnabled || message.Length > 2400)
            {
                messageTextBlock.Visibility = Visibility.Collapsed;
                MessageLong = message;
                messageLongTextBox.Visibility = Visibility.Visible;
            }
            else
            {
                Message = message;
            }

            Caption = caption;
            // Button visibility must be set before the default button is chosen, because
            // setDefaultButton checks which buttons are visible.
            setButtonsVisibility(buttons);
            setDefaultButton(defaultButton);
            // A null owner keeps whatever Owner already holds. For a new window that is null, so
            // the dialog centres on the screen.
            if (owner != null)
            {
                Owner = owner;
            }

            if (Owner == null)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            Image = image;
            // The beep plays while the values are being set, before the dialog is shown.
            beep(image);
        }

        private void setDefaultButton(WPFMessageBoxResult defaultButton)
        {
            // A requested default button that is hidden, or a result with no case here such as
            // None or YesToAll, leaves no button marked as default. Enter then does nothing.
            switch (defaultButton)
            {
                case WPFMessageBoxResult.Yes:
                    if (BtnYes.Visibility == Visibility.Visible)
                    {
                        BtnYes.IsDefault = true;
                    }

                    return;
                case WPFMessageBoxResult.No:
                    if (BtnNo.Visibility == Visibility.Visible)
                    {
                        BtnNo.IsDefault = true;
                    }

                    return;
                case WPFMessageBoxResult.Ok:
                    if (BtnOK.Visibility == Visibility.Visible)
                    {
                        BtnOK.IsDefault = true;
                    }

                    return;
                case WPFMessageBoxResult.Cancel:
                    if (BtnCancel.Visibility == Visibility.Visible)
                    {
                        BtnCancel.IsDefault = true;
                    }

                    break;
            }
        }

        /// <summary>
        /// Sets the buttons visibility.
        /// </summary>
        /// <param name="buttons">The buttons.</param>
        private void setButtonsVisibility(WPFMessageBoxButtons buttons)
        {
            // Any value not listed here hides every button. The dialog can then be closed only by
            // the window's close button, and the result becomes Cancel.
            switch (buttons)
            {
                case WPFMessageBoxButtons.YesNo:
                    OkVisibility = Visibility.Collapsed;
                    YesNoVisibility = Visibility.Visible;
                    CancelVisibility = Visibility.Collapsed;
                    YesNoToAllVisibility = Visibility.Collapsed;
                    break;
                case WPFMessageBoxButtons.YesNoCancel:
                    OkVisibility = Visibility.Collapsed;
                    YesNoVisibility = Visibility.Visible;
                    CancelVisibility = Visibility.Visible;
                    YesNoToAllVisibility = Visibility.Collapsed;
                    break;
                case WPFMessageBoxButtons.OKCancel:
                    OkVisibility = Visibility.Visible;
                    YesNoVisibility = Visibility.Collapsed;
                    CancelVisibility = Visibility.Visible;
                    YesNoToAllVisibility = Visibility.Collapsed;
                    break;
                case WPFMessageBoxButtons.OK:
                    OkVisibility = Visibility.Visible;
                    YesNoVisibility = Visibility.Collapsed;
                    CancelVisibility = Visibility.Collapsed;
                    YesNoToAllVisibility = Visibility.Collapsed;
                    break;
                case WPFMessageBoxButtons.Cancel:
                    OkVisibility = Visibility.Collapsed;
                    YesNoVisibility = Visibility.Collapsed;
                    CancelVisibility = Visibility.Visible;
                    YesNoToAllVisibility = Visibility.Collapsed;
                    break;
                case WPFMessageBoxButtons.YesNoYesAllNoAllCancel:
                    OkVisibility = Visibility.Collapsed;
                    YesNoVisibility = Visibility.Visible;
                    CancelVisibility = Visibility.Visible;
                    YesNoToAllVisibility = Visibility.Visible;
                    break;
                default:
                    OkVisibility = Visibility.Collapsed;
                    YesNoVisibility = Visibility.Collapsed;
                    CancelVisibility = Visibility.Collapsed;
                    YesNoToAllVisibility = Visibility.Collapsed;
                    break;
            }
        }
        /// <summary>
        /// Beeps the specified image.
        /// </summary>
        /// <param name="image">The image.</param>
        private void beep(WPFMessageBoxImage image)
        {
            MessageBeepCodes beepCode;
            // Several images share a sound. Error and Hand both use MB_ICONERROR, Information uses
            // MB_ICONASTERISK, Warning uses MB_ICONEXCLAMATION, and Shield falls back to MB_OK.
            switch (image)
            {
                case WPFMessageBoxImage.None:
                    beepCode = MessageBeepCodes.MB_OK;
                    break;
                case WPFMessageBoxImage.Error:
                    beepCode = MessageBeepCodes.MB_ICONERROR;
                    break;
                case WPFMessageBoxImage.Asterisk:
                    beepCode = MessageBeepCodes.MB_ICONASTERISK;
                    break;
                case WPFMessageBoxImage.Exclamation:
                    beepCode = MessageBeepCodes.MB_ICONEXCLAMATION;
                    break;
                case WPFMessageBoxImage.Hand:
                    beepCode = MessageBeepCodes.MB_ICONERROR;
                    break;
                case WPFMessageBoxImage.Information:
                    beepCode = MessageBeepCodes.MB_ICONASTERISK;
                    break;
                case WPFMessageBoxImage.Question:
                    beepCode = MessageBeepCodes.MB_ICONQUESTION;
                    break;
                case WPFMessageBoxImage.Shield:
                    beepCode = MessageBeepCodes.MB_OK;
                    break;
                case WPFMessageBoxImage.Warning:
                    beepCode = MessageBeepCodes.MB_ICONEXCLAMATION;
                    break;
                default:
                    beepCode = MessageBeepCodes.MB_OK;
                    break;
            }
            // The return value of MessageBeep is ignored, so a failed beep never stops the dialog
            // from showing.
            MessageBeep((UInt32)beepCode);
        }

        /// <summary>
        /// Handles the Click event of the BtnYes control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            Result = WPFMessageBoxResult.Yes;
            Close();
        }

        /// <summary>
        /// Handles the Click event of the BtnNo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            Result = WPFMessageBoxResult.No;
            Close();
        }

        /// <summary>
        /// Handles the Click event of the BtnOK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            Result = WPFMessageBoxResult.Ok;
            Close();
        }

        /// <summary>
        /// Handles the Click event of the BtnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Result = WPFMessageBoxResult.Cancel;
            Close();
        }

        private void BtnYesToAll_Click(object sender, RoutedEventArgs e)
        {
            Result = WPFMessageBoxResult.YesToAll;
            Close();
        }

        private void BtnNoToAll_Click(object sender, RoutedEventArgs e)
        {
            Result = WPFMessageBoxResult.NoToAll;
            Close();
        }

        /// <summary>
        /// Handles the Closed event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing the window without pressing a button, for example with the title-bar close
            // button, reports Cancel rather than None. Because the Cancel button has IsCancel set,
            // Esc clicks it when it is visible.
            if (Result == WPFMessageBoxResult.None)
            {
                Result = WPFMessageBoxResult.Cancel;
            }
        }
    }
}

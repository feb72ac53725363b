using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static Miviro.SiriusConfig.Enums;
namespace Miviro.SiriusConfig.Config.Sirius
{
    /// <summary>
    /// Interaction logic for ServiceUC.xaml
    /// </summary>
    public partial class ServiceUC : UserControl
    {
        public static readonly DependencyProperty ConfigurationProperty =
        DependencyProperty.Register("Configuration", typeof(SiriusConfiguration),
        typeof(ServiceUC), new UIPropertyMetadata(null));

        public static readonly DependencyProperty AutoScrollProperty =
        DependencyProperty.Register("AutoScroll", typeof(bool), typeof(ServiceUC),
        new UIPropertyMetadata(false));

        public SiriusConfiguration Configuration
        {
            get => (SiriusConfiguration)GetValue(ConfigurationProperty);
            set => SetValue(ConfigurationProperty, value);
        }

        /// <summary>
        /// After the device is switched to service mode, we get
        /// really lots of messages, which is not really readable at all.
        /// For this service mode, we can enable or disable the scrolling background
        /// of the textbox, so we can have a look at the log
        /// </summary>
        public bool AutoScroll
        {
            get => (bool)GetValue(AutoScrollProperty);
            set => SetValue(AutoScrollProperty, value);
        }

        public ServiceUC()
        {
            // Assigned before InitializeComponent so bindings created from XAML already see the
            // configuration.
            Configuration = SiriusConfiguration.Instance;
            InitializeComponent();
            
            // Set the data contexts
            Main.DataContext = Configuration;
            // logBox sits inside scrollViewer and would inherit this control as context. It gets
            // Configuration explicitly, because its Log binding needs it.
            scrollViewer.DataContext = this;
            logBox.DataContext = Configuration;
        }

        private void SaveSerNumClick(object sender, RoutedEventArgs e)
        {
            Configuration.SetSerNum();
        }

        // Clear the communication log in the service window
        private void ClearLogClick(object sender, RoutedEventArgs e)
        {
            Configuration.Log = string.Empty;
        }

        // Toggle the autoscroll state of the log window
        private void logBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Per the XAML trigger, false disables the vertical scrollbar and true shows it as
            // needed. Each click on the log flips it.
            AutoScroll = !AutoScroll;
        }

        // Save the communication log in text format to a file
        private void SaveLogClick(object sender, RoutedEventArgs e)
        {
            if (Configuration != null && Configuration.Log != null)
            {
                Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog()
                {
                    CheckFileExists = false,
                    CheckPathExists = false,
                    Filter = "Textový soubor (.txt)|*.txt",
                    Title = "Uložit výpis komunikace",
                    AddExtension = true
                };
                // The dialog result is not checked. On cancel, the new dialog's FileName stays
                // empty, and nothing is written.
                sfd.ShowDialog();

                if (!string.IsNullOrEmpty(sfd.FileName))
                {
                    // Save the log to the file
                    try
                    {
                        FileStream fs = sfd.OpenFile() as FileStream;
                        // Code page 1250 is the Windows Central European encoding, which covers
                        // the Czech characters in the log.
                        using (StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding(1250)))
                        {
                            sw.Write(Configuration.Log);
                        }

                        fs.Close();
                    }
                    catch (Exception ex)
                    {
                        _ = MessageBoxWpf.Show("Nastala chyba při ukládání výpisu komunikace do souboru" +
                          (String.IsNullOrEmpty(ex.Message) ? "" : " - " + ex.Message), "Chyba", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error,
                          WPFMessageBoxResult.Ok, Window.GetWindow(this), false);
                    }
                }
            }
        }

        // Synchronize the device time
        private void synchronizeTime_Click(object sender, RoutedEventArgs e)
        {
            if (Configuration != null)
            {
                // testNum selects the operation, so each service button sets it before calling
                // Flash.
                Configuration.testNum = Tests.SetTime;
                Configuration.Flash(null);
            }
        }

        // Request pager restart
        private void RestartClick(object sender, RoutedEventArgs e)
        {
            if (Configuration != null)
            {
                Configuration.testNum = Tests.PagerRestart;
                Configuration.Flash(null);
            }
        }

        // Request pager restart to bootloader
        private void BootloaderClick(object sender, RoutedEventArgs e)
        {
            if (Configuration != null)
            {
                Configuration.testNum = Tests.InitBootloader;
                Configuration.Flash(null);
            }
        }

        // Request external relay off
        private void ACUoffClick(object sender, RoutedEventArgs e)
        {
            if (Configuration != null)
            {
                Configuration.testNum = Tests.ACUoff;
                Configuration.Flash(null);
            }
        }

        // Request erase of remote command type memory
        private void DeleteFramClick(object sender, RoutedEventArgs e)
        {
            if (Configuration != null)
            {
                Configuration.testNum = Tests.DeleteFram;
                Configuration.Flash(null);
            }
        }

        private void serialNumTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (Configuration != null)
            {
                // RequestedSerialNum is also bound two-way to NumberValue in XAML. This handler
                // writes the raw text on every text change as well.
                Configuration.RequestedSerialNum = serialNumTextBox.Text;
            }
        }
    }
}

/*
 * Exposes the shared SiriusConfiguration instance through a dependency property so the control's
 * XAML can bind to it, applies the current culture to the control, and makes the control its own
 * data context.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


namespace Miviro.SiriusConfig.Config.Sirius
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl
    {
        public static readonly DependencyProperty SiriusConfigurationProperty =
            DependencyProperty.Register("SiriusConfiguration", typeof(SiriusConfiguration),
            typeof(MainControl), new UIPropertyMetadata(null));

        public SiriusConfiguration SiriusConfiguration
        {
            get => (SiriusConfiguration)GetValue(SiriusConfigurationProperty);
            set => SetValue(SiriusConfigurationProperty, value);
        }

        public MainControl()
        {
            SiriusConfiguration = SiriusConfiguration.Instance;

            InitializeComponent();
            // WPF formats bound dates and numbers with en-US by default, so the control's language
            // is set to the current culture.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.Name);

            DataContext = this;
        }
    }
}

using System.Windows;

namespace Miviro.SiriusConfig
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            this.DataContext = this;
            // The text is taken from the compile-time constant, so it changes only when the
            // program is rebuilt.
            this.ChangesLog = global::Miviro.SiriusConfig.ChangesLog.log;
        }

        /// <summary>
        /// ChangesLog is a dependency property, so the OneWay binding in the window updates when it
        /// is set.
        /// </summary>
        public static readonly DependencyProperty ChangesLogProperty =
            DependencyProperty.Register("ChangesLog", typeof(string), typeof(About), new UIPropertyMetadata(string.Empty));


        /// <summary>
        /// Gets or sets the changes log.
        /// </summary>
        /// <value>The changes log.</value>
        public string ChangesLog
        {
            get { return (string)GetValue(ChangesLogProperty); }
            set { SetValue(ChangesLogProperty, value); }
        }
    }
}

/*
 * Window whose InfoType picks the info being shown, and a change callback sets the matching
 * InfoTitle from it. Its XAML bindings resolve against the window's own properties because the
 * window is its own DataContext.
 */
using static Miviro.SiriusConfig.Enums;
using System.Windows;

namespace Miviro.SiriusConfig
{
    /// <summary>
    /// Interaction logic for ClientInfo.xaml
    /// </summary>
    public partial class ClientInfo : Window
    {
        /// <summary>
        /// The default is Empty. WPF does not raise the change callback for the metadata default,
        /// so InfoTitle keeps its own empty default until InfoType is actually changed.
        /// </summary>
        public static readonly DependencyProperty InfoTypeProperty = DependencyProperty.Register(
           "InfoType", typeof(ClientInfoTypesEnum),
           typeof(ClientInfo), new UIPropertyMetadata(ClientInfoTypesEnum.Empty, InfoTypeChanged));

        public static readonly DependencyProperty InfoTitleProperty = DependencyProperty.Register(
           "InfoTitle", typeof(string),
           typeof(ClientInfo), new PropertyMetadata(string.Empty));
        
        public ClientInfoTypesEnum InfoType
        {
            get { return (ClientInfoTypesEnum)GetValue(InfoTypeProperty); }
            set { SetValue(InfoTypeProperty, value); }
        }

        public string InfoTitle
        {
            get { return (string)GetValue(InfoTitleProperty); }
            set { SetValue(InfoTitleProperty, value); }
        }

        public ClientInfo()
        {
            InitializeComponent();
            DataContext = this;
        }

        private static void InfoTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ClientInfo info = (ClientInfo)obj;
            // An enum value with no case here leaves InfoTitle as it was.
            switch(info.InfoType)
            {
                case ClientInfoTypesEnum.Empty:
                    info.InfoTitle = string.Empty;
                    break;
                case ClientInfoTypesEnum.FilteringDataGrid:
                    info.InfoTitle = "Nastavení filtru sloupce";
                    break;
            }
        }
    }
}

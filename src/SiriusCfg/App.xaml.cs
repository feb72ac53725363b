using System.Windows;

namespace SiriusCfg
{
    public partial class App : Application
    {
    }
}

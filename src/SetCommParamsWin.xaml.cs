using System.Windows;
using System.IO.Ports;
using System.Windows.Controls;

namespace Miviro.SiriusConfig
  {
  }

using System.Runtime.CompilerServices;
using System.IO.Compression;
using Microsoft.Win32;
using Miviro.SiriusConfig.Properties;

namespace Miviro.SiriusConfig
  {
  }

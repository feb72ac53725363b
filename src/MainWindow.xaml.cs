/*
 * Code-behind of the main window. It takes the shared SiriusConfiguration instance as Config and
 * binds MainGrid to the window itself. Menu and toolbar commands are routed to the config:
 * clearing it, loading and saving text files, download, upload, factory reset and communication
 * settings. Loading a file goes through two levels of context menu: the first lists the subfolders
 * of the configuration root, a click on one lists its .txt files, and a click on a file passes a
 * stream to Config.Load. Saving writes a timestamp-named file into a subfolder named by the serial
 * number, and the loader turns those names back into dates. Device commands share one pattern:
 * skip when there is no Config or DeviceConnected is true, ask for confirmation, reset
 * CommunicationStatus, call the config, and show any exception message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Miviro.SiriusConfig.Config.Sirius;
using static Miviro.SiriusConfig.Enums;

namespace Miviro.SiriusConfig
{
  /// <summary>
  /// Interakční logika pro MainWindow.xaml
  /// </summary>
  public partial class MainWindow: Window
  {
    /// <summary>
    /// Nastaveni aplikace
    /// </summary>
    private readonly SettingManager<LocalSettings> setting;

    /// <summary>
    /// Verze aplikace
    /// </summary>
    public static readonly DependencyProperty VersionProperty =
      DependencyProperty.Register("Version", typeof(String), typeof(MainWindow), new UIPropertyMetadata(String.Empty));
    /// <summary>
    /// Verze aplikace
    /// </summary>
    public string Version
    {
      get => (String) GetValue(VersionProperty);
      set => SetValue(VersionProperty, value);
    }

    /// <summary>
    /// Data
    /// </summary>
    public static readonly DependencyProperty ConfigProperty = DependencyProperty.Register("Config", typeof(IConfig), typeof(MainWindow), new UIPropertyMetadata(null));
    /// <summary>
    /// Data
    /// </summary>
    public IConfig Config
    {
      get => (IConfig) GetValue(ConfigProperty);
      set => SetValue(ConfigProperty, value);
    }

    /// <summary>
    /// Uzamčeno
    /// </summary>
    public static readonly DependencyProperty IsLockedProperty = DependencyProperty.Register("IsLocked", typeof(Boolean), typeof(MainWindow), new UIPropertyMetadata(true, IsLockedChanged));
    /// <summary>
    /// Uzamčeno
    /// </summary>
    public Boolean IsLocked
    {
      get => (Boolean) GetValue(IsLockedProperty);
      set => SetValue(IsLockedProperty, value);
    }

    /// <summary>
    /// Uzamčeno změnil setup comboboxu
    /// </summary>
    private static void IsLockedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      MainWindow mainWindow = d as MainWindow;

      if (mainWindow == null)
      {
        return;
      }

      // Assigning IsLockedComm its own getter's value copies the value computed from Config.Comm
      // into IsLockedCommProperty. Bindings observe that property, so this assignment is what
      // refreshes them when IsLocked changes.
      mainWindow.IsLockedComm = mainWindow.IsLockedComm;
    }

    /// <summary>
    /// Uzamčeno
    /// </summary>
    public static readonly DependencyProperty IsLockedCommProperty = DependencyProperty.Register("IsLockedComm", typeof(Boolean), typeof(MainWindow), new UIPropertyMetadata(true));
    /// <summary>
    /// Uzamčeno
    /// </summary>
    public Boolean IsLockedComm
    {
      // The getter does not read the dependency property. It reports locked when there is no
      // Config or when the port name is null or empty. Bindings see this value only after the
      // setter stores it, which IsLockedChanged, the constructor and SetCommParamsCommandExecuted
      // each do by assigning the property to itself.
      get => this.Config == null || String.IsNullOrEmpty(this.Config.Comm);

      set => SetValue(IsLockedCommProperty, value);
    }

    /// <summary>
    /// konstruktor
    /// </summary>
    public MainWindow()
    {
      // appSettingsFileName comes from a field initializer, which runs before the constructor
      // body, so it is already set here even though it is declared further down.
      this.setting = new SettingManager<LocalSettings>(this.appSettingsFileName);
      Version v = Assembly.GetEntryAssembly().GetName().Version;
      // Version.ToString includes only the components the version defines; a normal assembly
      // version gives four dot-separated numbers.
      this.Version = v.ToString();

      // InitializeComponent creates the XAML elements MainGrid, DeviceControl and loadCfgBtn, so
      // it must run before any of them is used.
      this.InitializeComponent();
      // The DataContext is set on MainGrid, so bindings inside the grid resolve against this
      // window's Version, Config, IsLocked and IsLockedComm.
      this.MainGrid.DataContext = this;

      // A port already stored in the singleton takes precedence. The default saved in Settings.xml
      // only fills an empty or null one.
      if (String.IsNullOrEmpty(SiriusConfiguration.Instance.Comm))
      {
        SiriusConfiguration.Instance.Comm = this.setting.Setting.DefaultComPort;
      }

      // Locked is the starting state; only a serial number match in the list below or the
      // IsMIVIRO setting clears it.
      this.IsLocked = true;
      // Each entry is passed to Shared.FindSerNum together with Config; the first match unlocks
      // the window and ends the loop.
      List<string> devicesList = new List<string>
      {
        "W62DXNJV",
        "0026_B728_2B22_4005.",
        "S4Y03787",
        "WD-WCAD16390770",
        "YKC3Q32956 3",
        "W772YQJ4",
        "Z9A5XPW0",
        "W61S7PHL",
        "50026B7282B22400"
      };

      // Config must be assigned before IsLockedComm is refreshed, because the getter reads
      // Config.Comm; with Config still null it would report locked.
      this.Config = SiriusConfiguration.Instance;
      this.IsLockedComm = this.IsLockedComm;
      this.Config.CommunicationStatus = CommunicationStatusEnum.Unknown;
      // The hosted MainControl is reached again later: UploadCommandExecuted and SetFactorySetting
      // find its button descriptions grid through DeviceControl.Content.
      this.DeviceControl.Content = new MainControl();

      foreach (var dev in devicesList)
      {
        if (Shared.FindSerNum(dev, false, this.Config))
        {
          this.IsLocked = false;
          break;
        }
      }

      // This application setting unlocks the window whatever the serial number check returned.
      if (Properties.Settings.Default.IsMIVIRO)
      {
        this.IsLocked = false;
      }

      // The final lock state is copied into the shared configuration once, at this point.
      SiriusConfiguration.Instance.IsLocked = this.IsLocked;
    }

    /// <summary>
    /// Nazev souboru aplikacniho nastaveni.
    /// </summary>
    private readonly string appSettingsFileName = "Settings.xml";

    /// <summary>
    /// Je možné stisknout tlačítko??
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void CmdCanExecuteCom(object sender, CanExecuteRoutedEventArgs e)
    {
      // Only null blocks the command here, so an empty port name still lets it run, whereas
      // IsLockedComm treats an empty name as locked.
      e.CanExecute = this.Config != null && this.Config.Comm != null;
    }

    /// <summary>
    /// Nová konfigurace
    /// </summary>
    void NewCfgCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (this.Config == null)
      {
        return;
      }

      this.Config.Clear();
    }

    /// <summary>
    /// Načtení konfigurace ze souboru
    /// </summary>
    void LoadFromFileCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      ContextMenu cm = new ContextMenu();
      // The root ends with a backslash, so removing it from a full directory path leaves only the
      // bare folder name.
      string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"MIVIRO\SIRIUScfg\");
      if (Directory.Exists(root))
      {
        List<string> folders = Directory.GetDirectories(root).ToList();
        folders.ForEach(x =>
          {
            var folderName = x.Replace(root, string.Empty);
            // Two folders are left out of the menu: the one holding the help PDF that
            // GenerateDeviceHelp opens, and Archiv.
            if (!folderName.Equals("SIRIUScfg") && !folderName.Equals("Archiv"))
            {
              MenuItem mi = new MenuItem
              {
                Header = x.Replace(root, string.Empty)
              };
              mi.Click += this.MenuItem_Click;
              cm.Items.Add(mi);
            }
          });
      }

      // A new ContextMenu replaces the previous one on each invocation, so folders added since the
      // last time appear. Setting IsOpen shows the menu on a left click without needing a
      // right-click.
      this.loadCfgBtn.ContextMenu = cm;
      this.loadCfgBtn.ContextMenu.IsOpen = true;
    }

    /// <summary>
    /// Click na submenu
    /// </summary>
    private void MenuItem_Click(object sender, RoutedEventArgs e)
    {
      if (sender is MenuItem mi)
      {
        // The item detaches its own handler, so it opens its file list only once; the next load
        // command builds fresh items anyway.
        mi.Click -= this.MenuItem_Click;
        ContextMenu cm = new ContextMenu();
        string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"MIVIRO\SIRIUScfg\" + mi.Header?.ToString() + @"\");
        // Saved files are named yyMMddHHmmss, and names of equal length in that format sort in
        // time order within one century, so the descending sort puts the newest first.
        List<string> files = Directory.GetFiles(root, "*.txt").OrderByDescending(x => x).ToList();
        files.ForEach(x =>
        {
          var header = x.Replace(root, string.Empty).Replace(".txt", string.Empty);
          DateTime d = DateTime.MinValue;
          // Names not in the exact format fail to parse and leave d at MinValue, so the raw file
          // name is shown as the header instead of a formatted date and time.
          DateTime.TryParseExact(header, "yyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d);
          if (d > DateTime.MinValue)
          {
            header = d.ToString("dd.MM.yyyy HH:mm:ss");
          }

          MenuItem smi = new MenuItem
          {
            Header = header,
            Tag = x
          };

          smi.Click += this.SubMenuItem_Click;
          cm.Items.Add(smi);
        });

        mi.ContextMenu = cm;
        mi.ContextMenu.IsOpen = true;
      }
    }

    /// <summary>
    /// Click na submenu
    /// </summary>
    private void SubMenuItem_Click(object sender, RoutedEventArgs e)
    {
      if (sender is MenuItem mi)
      {
        // The handler is removed before loading, so this menu item loads its file at most once.
        mi.Click -= this.SubMenuItem_Click;
        try
        {
          // The stream is not closed here: Load's parser closes it on every path.
          FileStream fs = new FileStream(mi.Tag.ToString(), FileMode.Open, FileAccess.Read);
          // A false result from Load gets the plain error message; thrown exceptions, including
          // failures to open the file, get the message with the exception text appended.
          if (!this.Config.Load(fs, FileTypes.TXT))
          {
            MessageBoxWpf.Show("Nastala chyba při načítání konfigurace ze souboru", "Chyba", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error, WPFMessageBoxResult.Ok, GetWindow(this), false);
          }
        }
        catch (Exception ex)
        {
          MessageBoxWpf.Show("Nastala chyba při načítání konfigurace ze souboru" + (string.IsNullOrEmpty(ex.Message) ? string.Empty : " - " + ex.Message), "Chyba", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error, WPFMessageBoxResult.Ok, GetWindow(this), false);
        }
      }
    }

    /// <summary>
    /// Uložení konfigurace do souboru
    /// </summary>
    void SaveToFileCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (this.Config == null)
      {
        return;
      }

      // Status is reset before the save so that the displayed communication state does not carry
      // over from an earlier device operation.
      this.Config.CommunicationStatus = CommunicationStatusEnum.Unknown;

      try
      {
        // Files are grouped in a folder named by the config's serial number; these are the folders
        // the load menu lists. CreateDirectory also creates any missing parent folders.
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"MIVIRO\SIRIUScfg\" + this.Config.SerialNum + @"\");
        if (!Directory.Exists(path))
        {
          Directory.CreateDirectory(path);
        }

        // The name has one-second resolution, and FileMode.Create overwrites an existing file, so
        // a second save within the same second replaces the first.
        path = path + DateTime.Now.ToString("yyMMddHHmmss") + ".txt";
        FileStream fs = new FileStream(path, FileMode.Create);
        bool saved = this.Config.SaveConfiguration(fs, FileTypes.TXT);
        // The stream is closed before the result message so the file is complete while the dialog
        // is shown; if SaveConfiguration throws, its writer has closed the stream already.
        fs.Close();
        if (saved)
        {
          MessageBoxWpf.Show("Konfigurace byla úspěšně uložena", "Ukládání konfigurace", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Information, WPFMessageBoxResult.Ok, GetWindow(this), false);
        }
        else
        {
          MessageBoxWpf.Show("Nastala chyba při ukládání konfigurace do souboru", "Chyba", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error, WPFMessageBoxResult.Ok, GetWindow(this), false);
        }
      }
      catch (Exception ex)
      {
        MessageBoxWpf.Show("Nastala chyba při ukládání konfigurace do souboru" + (string.IsNullOrEmpty(ex.Message) ? string.Empty : " - " + ex.Message), "Chyba", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error, WPFMessageBoxResult.Ok, GetWindow(this), false);
      }
    }

    /// <summary>
    /// Kontrola
    /// </summary>
    void VerifyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
    }

    /// <summary>
    /// Načtení konfigurace ze zařízení
    /// </summary>
    void DownloadCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      // Runs only when DeviceConnected is false; otherwise the command returns without a message.
      if (this.Config == null || this.Config.DeviceConnected)
      {
        return;
      }

      if (MessageBoxWpf.Show("Opravdu načíst konfiguraci ze zařízení?", string.Empty, WPFMessageBoxButtons.YesNo) != WPFMessageBoxResult.Yes)
      {
        return;
      }

      this.Config.CommunicationStatus = CommunicationStatusEnum.Unknown;
      try
      {
        // IsTerminalActive is cleared before every device transfer, and also before closing the
        // window and before changing the port.
        this.Config.IsTerminalActive = false;
        this.Config.Download();
      }
      catch (Exception ex)
      {
        MessageBoxWpf.Show("Nastala chyba při vyčítání konfigurace ze zařízení" + (string.IsNullOrEmpty(ex.Message) ? string.Empty : " - " + ex.Message), "Chyba", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error, WPFMessageBoxResult.Ok, GetWindow(this), false);
      }
    }

    /// <summary>
    /// Uložení konfigurace do zařízení
    /// </summary>
    void UploadCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (this.Config == null || this.Config.DeviceConnected)
      {
        return;
      }

      // Any pending edit in the button descriptions grid is committed before the confirmation
      // dialog, so values typed but not yet committed are part of the uploaded configuration. The
      // parameterless CommitEdit runs only after the row-level commit succeeds.
      if (this.DeviceControl.Content is MainControl mainControl)
      {
        var dg = mainControl.userControlSirius.buttonDescriptionsDG;
        if (dg.CommitEdit(DataGridEditingUnit.Row, true))
        {
          dg.CommitEdit();
        }
      }

      if (MessageBoxWpf.Show("Opravdu uložit konfiguraci do zařízení?", string.Empty, WPFMessageBoxButtons.YesNo) != WPFMessageBoxResult.Yes)
      {
        return;
      }

      this.Config.CommunicationStatus = CommunicationStatusEnum.Unknown;
      try
      {
        this.Config.IsTerminalActive = false;
        this.Config.Upload();
      }
      catch (Exception ex)
      {
        MessageBoxWpf.Show("Nastala chyba při ukládání konfigurace do zařízení" + (string.IsNullOrEmpty(ex.Message) ? string.Empty : " - " + ex.Message), "Chyba", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error, WPFMessageBoxResult.Ok, GetWindow(this), false);
      }
    }

    /// <summary>
    /// uvedení parametru komunikace
    /// </summary>
    void SetCommParamsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      if (this.Config == null)
      {
        return;
      }

      this.Config.CommunicationStatus = CommunicationStatusEnum.Unknown;
      // The dialog starts from the current port, baud rate and fixed baud rate; its results are
      // applied only when it returns true.
      SetCommParamsWin setCommParamsWin = new SetCommParamsWin(this.Config.Comm, this.Config.BaudRate, this.Config.FixedBaudRate);
      if (setCommParamsWin.ShowDialog() == true)
      {
        this.Config.IsTerminalActive = false;
        this.Config.Comm = setCommParamsWin.SelectedCom;
        this.Config.BaudRate = setCommParamsWin.SelectedBaudRate;
        // The chosen port becomes the stored default that the constructor uses when the singleton
        // has no port. Path records SIRIUScfg.exe in this assembly's folder, and Actualize
        // persists the settings.
        this.setting.Setting.DefaultComPort = this.Config.Comm;
        this.setting.Setting.Path = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "SIRIUScfg.exe");
        this.setting.Actualize(this.setting.Setting);
      }

      // IsLockedComm is refreshed whether or not the dialog was confirmed, since the port may have
      // changed.
      this.IsLockedComm = this.IsLockedComm;
    }

    /// <summary>
    /// Ukončení aplikace
    /// </summary>
    void ExitCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      this.Config.IsTerminalActive = false;
      // The window is closed through Application.Current.MainWindow, which is normally this
      // window.
      Application.Current.MainWindow.Close();
    }

    /// <summary>
    /// Otevřít okno s informacemi
    /// </summary>
    void AboutCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      About aboutWnd = new About();
      // Show opens the About window modelessly, so the main window stays usable while it is open.
      aboutWnd.Show();
    }

    /// <summary>
    /// Otevřít okno s nápovědou
    /// </summary>
    void HelpCommandExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      this.GenerateDeviceHelp();
    }

    /// <summary>
    /// setrvani mysi
    /// </summary>
    private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
    {
      // Arms the key tracking in Window_PreviewKeyUp; nothing in this window disarms it.
      this.setP = true;
    }

    /// <summary>
    /// setup pomoci klavesnice
    /// </summary>
    private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
    {
      // A state machine over key-up events. pscounter holds the index of the next expected key in
      // a fixed sequence of 14 keys; a matching key advances it and any other key resets it to 0.
      // A mismatching key is not rechecked as a new first key. At the last step a match returns
      // the counter to 0 with no other effect, and a non-matching key leaves it at 13.
      if (this.setP)
      {
        switch (this.pscounter)
        {
          case 0:
            if (e.Key == Key.R)
            {
              this.pscounter++;
            }
            else
            {
              this.pscounter = 0;
            }

            break;
          case 1:
            if (e.Key == Key.A)
            {
              this.pscounter++;
            }
            else
            {
              this.pscounter = 0;
            }

            break;
          case 2:
            if (e.Key == Key.D)
            {
              this.pscounter++;
            }
            else
            {
              this.pscounter = 0;
            }

            break;
          case 3:
            if (e.Key == Key.O)
            {
              this.pscounter++;
            }
            else
            {
              this.pscounter = 0;
            }

            break;
          case 4:
            if (e.Key == Key.M)
            {
              this.pscounter++;
            }
            else
            {
              this.pscounter = 0;
            }

            break;
          case 5:
            if (e.Key == Key.I)
            {
              this.pscounter++;
            }
            else
            {
              this.pscounter = 0;
            }

            break;
          case 6:
            if (e.Key == Key.S)
            {
              this.pscounter++;
            }
            else
            {
              this.pscounter = 0;
            }

            break;
          case 7:
            if (e.Key == Key.T)
            {
              this.pscounter++;
            }
            else
            {
              this.pscounter = 0;
            }

            break;
          case 8:
            if (e.Key == Key.H)
            {
              this.pscounter++;
            }
            else
            {
              this.pscounter = 0;
            }

            break;
          case 9:
            if (e.Key == Key.E)
            {
              this.pscounter++;
            }
            else
            {
              this.pscounter = 0;
            }

            break;
          case 10:
            if (e.Key == Key.B)
            {
              this.pscounter++;
            }
            else
            {
              this.pscounter = 0;
            }

            break;
          case 11:
            if (e.Key == Key.E)
            {
              this.pscounter++;
            }
            else
            {
              this.pscounter = 0;
            }

            break;
          case 12:
            if (e.Key == Key.S)
            {
              this.pscounter++;
            }
            else
            {
              this.pscounter = 0;
            }

            break;
          case 13:
            if (e.Key == Key.T)
            {
              this.pscounter = 0;
            }

            break;
          default:
            this.pscounter = 0;
            break;
        }
      }
    }

    /// <summary>
    /// P9 - setup pomoci klavesnice
    /// </summary>
    private bool setP = false;
    /// <summary>
    /// Holds the sequence position, from 0 to 13; the default branch returns any other value to 0.
    /// </summary>
    private byte pscounter = 0;

    private void Window_Closing(object sender, CancelEventArgs e)
    {
    }

    /// <summary>
    /// Metoda generující nápovědu pro zvolené zařízení
    /// </summary>
    private void GenerateDeviceHelp()
    {
      // The help PDF is looked up in a fixed subfolder of the configuration root; the load menu
      // leaves this subfolder out.
      string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"MIVIRO\SIRIUScfg\SIRIUScfg\");
      string helpFile = folder + "SIRIUS-navod k obsluze.pdf";

      if (File.Exists(helpFile))
      {
        // UseShellExecute makes the operating system open the PDF with its associated viewer. The
        // Process object is not kept or disposed here.
        new Process
        {
          StartInfo = { FileName = helpFile, UseShellExecute = true }
        }.Start();
      }
      else
      {
        // When the file is missing, the warning shows the folder it was expected in and the
        // expected file name, each on its own line.
        MessageBoxWpf.Show("Ve složce\r\n" + folder + "\r\nchybí soubor\r\nSIRIUS-navod k obsluze.pdf", "Upozornění", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning, false);
      }
    }

    /// <summary>
    /// Uses the same guard, grid commit and confirmation as UploadCommandExecuted. It then sets
    /// testNum to DeleteFram on the concrete SiriusConfiguration and calls Flash with null, which
    /// requires Config to be a SiriusConfiguration.
    /// </summary>
    void SetFactorySetting(object sender, ExecutedRoutedEventArgs e)
    {
      if (this.Config == null || this.Config.DeviceConnected)
      {
        return;
      }

      if (this.DeviceControl.Content is MainControl mainControl)
      {
        var dg = mainControl.userControlSirius.buttonDescriptionsDG;
        if (dg.CommitEdit(DataGridEditingUnit.Row, true))
        {
          dg.CommitEdit();
        }
      }

      if (MessageBoxWpf.Show("Opravdu chcete smazat kompletní konfiguraci v zařízení a převést pager do továrního nastavení?", string.Empty, WPFMessageBoxButtons.YesNo) != WPFMessageBoxResult.Yes)
      {
        return;
      }

      // Status is reset before the device is flashed, as in the other device commands.
      this.Config.CommunicationStatus = CommunicationStatusEnum.Unknown;
      try
      {
        (this.Config as Config.Sirius.SiriusConfiguration).testNum = Tests.DeleteFram;
        this.Config.Flash(null);
      }
      catch (Exception ex)
      {
        // The error text reuses the upload message, because this operation also writes to the
        // device.
        MessageBoxWpf.Show("Nastala chyba při ukládání konfigurace do zařízení" + (string.IsNullOrEmpty(ex.Message) ? string.Empty : " - " + ex.Message), "Chyba", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error, WPFMessageBoxResult.Ok, GetWindow(this), false);
      }
    }
  }
}

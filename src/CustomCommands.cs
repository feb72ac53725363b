/*
 * Declares the application's routed commands, each with a display text for menus, a command name
 * and its keyboard shortcuts. They carry no behaviour of their own, so a window must add
 * CommandBindings to run them and to decide when each is enabled.
 */
using System.Windows.Input;

namespace Miviro.SiriusConfig
{
public static class CustomCommands
{
    /// <summary>
    /// The function-key shortcuts are F2 for this command, F3 for download, F4 for load-from-file,
    /// F8 for an empty configuration and F9 for save-to-file. ExitCommand uses Alt+F4, so only the
    /// modifier separates it from plain F4.
    /// </summary>
    public static readonly RoutedUICommand UploadCommand = new RoutedUICommand(
        "Uložit konfiguraci do zařízení", "UploadCommand", typeof(CustomCommands),
        new InputGestureCollection() {
                new KeyGesture(Key.F2)
        });

    public static readonly RoutedUICommand NewCfgCommand = new RoutedUICommand(
        "Prázdná konfigurace", "NewCfgCommand", typeof(CustomCommands),
        new InputGestureCollection() {
                new KeyGesture(Key.F8)
        });

    public static readonly RoutedUICommand DownloadCommand = new RoutedUICommand(
    "Načíst konfiguraci ze zařízení", "DownloadCommand", typeof(CustomCommands),
    new InputGestureCollection() {
                new KeyGesture(Key.F3)
    });

    public static readonly RoutedUICommand SaveToFileCommand = new RoutedUICommand(
        "Uložit konfiguraci do souboru", "SaveToFileCommand", typeof(CustomCommands),
        new InputGestureCollection() {
                new KeyGesture(Key.F9)
        });

    public static readonly RoutedUICommand LoadFromFileCommand = new RoutedUICommand(
    "Načíst konfiguraci ze souboru", "LoadFromFileCommand", typeof(CustomCommands),
    new InputGestureCollection() {
                new KeyGesture(Key.F4)
    });

    /// <summary>
    /// The empty gesture collection gives this command no keyboard shortcut, so it is reached
    /// through a command source such as a menu item.
    /// </summary>
    public static readonly RoutedUICommand SetFactorySettingCommand = new RoutedUICommand(
        "Uvést zařízení do továrního nastavení", "SetFactorySettingCommand", typeof(CustomCommands),
        new InputGestureCollection() {
        });

    /// <summary>
    /// Each of the three Alt gestures triggers the same command.
    /// </summary>
    public static readonly RoutedUICommand ExitCommand = new RoutedUICommand(
        "Ukončit", "ExitCommand", typeof(CustomCommands),
        new InputGestureCollection() {
                new KeyGesture(Key.X,ModifierKeys.Alt)
                ,new KeyGesture(Key.Q,ModifierKeys.Alt)
                ,new KeyGesture(Key.F4,ModifierKeys.Alt)
        });

    /// <summary>
    /// The commands from here on use Control shortcuts, each on a different letter: O, K, F and H.
    /// </summary>
    public static readonly RoutedUICommand AboutCommand = new RoutedUICommand(
        "O programu", "AboutCommand", typeof(CustomCommands),
        new InputGestureCollection() {
                new KeyGesture(Key.O, ModifierKeys.Control)
        });

    public static readonly RoutedUICommand SetCommParamsCommand = new RoutedUICommand(
        "Nastavit komunikaci", "SetCommParamsCommand", typeof(CustomCommands),
        new InputGestureCollection() {
                new KeyGesture(Key.K, ModifierKeys.Control)
        });

    public static readonly RoutedUICommand FlashFirmwareCommand = new RoutedUICommand(
        "Zápis firmware do zařízení", "FlashFirmwareCommand", typeof(CustomCommands),
        new InputGestureCollection() {
                new KeyGesture(Key.F, ModifierKeys.Control)
        });

    public static readonly RoutedUICommand HelpCommand = new RoutedUICommand(
        "Nápověda", "HelpCommand", typeof(CustomCommands),
        new InputGestureCollection() {
                new KeyGesture(Key.H, ModifierKeys.Control)
        });
    }
}

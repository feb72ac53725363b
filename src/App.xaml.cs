/*
 * Installs application-wide implicit styles at startup so that TextBlock, Button, TextBox,
 * DataGridCell and MenuItem elements without a style of their own share one font family and size.
 * Each style is keyed by its element type and placed in a new dictionary. That dictionary is
 * merged into the application resources after the base startup has run.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Miviro.SiriusConfig
  {
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
    {
    protected override void OnStartup(StartupEventArgs e)
      {
      base.OnStartup(e);
      var dict = new ResourceDictionary();

      string fontFamily = "Tahoma";
      // WPF font sizes are in device-independent units of 1/96 inch, so 14 here is 14 × 72 / 96 =
      // 10.5 points.
      double fontSize = 14;

      var styleTextBlock = new Style(typeof(TextBlock));
      styleTextBlock.Setters.Add(new Setter(TextBlock.FontFamilyProperty, new FontFamily(fontFamily)));
      styleTextBlock.Setters.Add(new Setter(TextBlock.FontSizeProperty, fontSize));
      // Keying a Style by its Type makes it implicit, so no element has to reference it by name.
      dict.Add(typeof(TextBlock), styleTextBlock);


      var styleButton = new Style(typeof(Button));
      styleButton.Setters.Add(new Setter(Button.FontFamilyProperty, new FontFamily(fontFamily)));
      styleButton.Setters.Add(new Setter(Button.FontSizeProperty, fontSize));
      dict.Add(typeof(Button), styleButton);

      var styleTextBox = new Style(typeof(TextBox));
      styleTextBox.Setters.Add(new Setter(TextBox.FontFamilyProperty, new FontFamily(fontFamily)));
      styleTextBox.Setters.Add(new Setter(TextBox.FontSizeProperty, fontSize));
      dict.Add(typeof(TextBox), styleTextBox);

      var styleDataGridCell = new Style(typeof(DataGridCell));
      styleDataGridCell.Setters.Add(new Setter(DataGridCell.FontFamilyProperty, new FontFamily(fontFamily)));
      styleDataGridCell.Setters.Add(new Setter(DataGridCell.FontSizeProperty, fontSize));
      dict.Add(typeof(DataGridCell), styleDataGridCell);

      var styleMenuItem = new Style(typeof(MenuItem));
      styleMenuItem.Setters.Add(new Setter(MenuItem.FontFamilyProperty, new FontFamily(fontFamily)));
      styleMenuItem.Setters.Add(new Setter(MenuItem.FontSizeProperty, fontSize));
      dict.Add(typeof(MenuItem), styleMenuItem);
      
      // Merged dictionaries rank below keys placed directly in Application.Resources, so a style
      // for the same type declared in App.xaml still wins over these.
      Current.Resources.MergedDictionaries.Add(dict);

      }
    }
  }

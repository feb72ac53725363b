namespace Miviro.SiriusConfig
{
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Behavior = autoscroll na speciální control a vlastnost = nutno hlídat změnu velikosti "snapshotu"
  /// </summary>
  public static class AutoScrollBehavior
  {
    /// <summary>
    /// Automatickt scrolovani logu, zaregistrování behavior pro ScrollViewer
    /// </summary>
    public static readonly DependencyProperty AutoScrollProperty = DependencyProperty.RegisterAttached(
        "AutoScroll", typeof(bool), typeof(AutoScrollBehavior), new PropertyMetadata(false, AutoScrollPropertyChanged));

    /// <summary>
    /// Automatickt scrolovani logu, obsluha na zmeny vlastnosti behavior
    /// </summary>
    /// <param name="obj">Objekt.</param>
    /// <param name="args">Argumenty.</param>
    public static void AutoScrollPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      ScrollViewer scrollViewer = obj as ScrollViewer;
      // Only ScrollViewer targets react; on any other element the property is stored but has no
      // effect.
      if (scrollViewer != null && (bool)args.NewValue)
      {
        scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
        // Scrolls to the end right away so content that was already present is shown at the bottom
        // as soon as the behavior is turned on.
        scrollViewer.ScrollToEnd();
      }
      else if (scrollViewer != null)
      {
        // Setting false removes the handler, so the viewer stops following new content.
        scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
      }
    }

    /// <summary>
    /// Automatickt scrolovani logu obsluha - scroluje se na konec jakmile se objevi nova "strana", rozmer >0
    /// </summary>
    /// <param name="sender">Objekt.</param>
    /// <param name="e">Argument.</param>
    private static void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      // Only a change of the content height scrolls down; scrolling by the user leaves the extent
      // unchanged and is not undone. Growth of, say, 16 pixels from a new log line moves the view
      // to the bottom.
      if (e.ExtentHeightChange != 0 && sender is ScrollViewer scrollViewer)
      {
        scrollViewer.ScrollToBottom();
      }
    }

    /// <summary>
    /// Automatickt scrolovani logu. Vlastnost: vraci ovlivnovanou propertu behavioru.
    /// </summary>
    /// <param name="obj">Objekt.</param>
    public static bool GetAutoScroll(DependencyObject obj)
    {
      return (bool)obj.GetValue(AutoScrollProperty);
    }

    /// <summary>
    /// Automatickt scrolovani logu. Vlastnost vraci - nastavi ovlivnovanou propertu behavioru
    /// </summary>
    /// <param name="obj">Objekt.</param>
    /// <param name="value">Hodnota.</param>
    public static void SetAutoScroll(DependencyObject obj, bool value)
    {
      obj.SetValue(AutoScrollProperty, value);
    }
  }
}

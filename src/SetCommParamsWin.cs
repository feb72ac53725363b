/*
 * Dialog in which the user picks a serial port and a baud rate, starting from the values passed
 * in. The constructor builds a numerically ordered port list and the baud-rate list, binds the
 * window's grid to itself and preselects matching entries. The two selections are dependency
 * properties so the window's controls can bind to them. OK and Cancel set DialogResult, after
 * which the caller reads SelectedCom and SelectedBaudRate.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Miviro.SiriusConfig
  {
  public partial class SetCommParamsWin : Window
    {
    public static readonly DependencyProperty SelectedComProperty = DependencyProperty.Register("SelectedCom", typeof(string), typeof(SetCommParamsWin), new UIPropertyMetadata(null));
    public static readonly DependencyProperty SelectedBaudRateProperty = DependencyProperty.Register("SelectedBaudRate", typeof(string), typeof(SetCommParamsWin), new UIPropertyMetadata(null));

    public string SelectedCom
      {
      get { return (string)GetValue(SelectedComProperty); }
      set { SetValue(SelectedComProperty, value); }
      }

    public string SelectedBaudRate
      {
      get { return (string)GetValue(SelectedBaudRateProperty); }
      set { SetValue(SelectedBaudRateProperty, value); }
      }

    public List<string> SerialCOMPorts { get; set; }
    public List<string> SupportedBaudRates { get; set; }



    public SetCommParamsWin(string comm, string baudRate, bool fixedBaudRate)
      {
      try
        {
        // Only names starting with COM are listed; a shorter name is skipped rather than left to
        // throw, which would leave the dialog uninitialised.
        SerialCOMPorts = SerialPort.GetPortNames().Where(x => x.ToUpper().StartsWith("COM")).ToList();

        // Ports are keyed by the number after "COM" so COM10 sorts after COM2 rather than before
        // it as text. A name whose suffix is not a number is dropped, and so is a second name with
        // the same number.
        SortedDictionary<int, string> sortCom = new SortedDictionary<int, string>();
        if (SerialCOMPorts != null)
          {
          foreach (var com in SerialCOMPorts)
            {
            int num = 0;
            // For example COM12 gives 12, and a lower-case com3 gives 3 while keeping its own
            // spelling as the value.
            if (int.TryParse(com.Remove(0, 3), out num))
              {
              if (!sortCom.ContainsKey(num))
                sortCom.Add(num, com);
              }
            }
          }
        SerialCOMPorts = sortCom.Values.ToList();

        SupportedBaudRates = Enums.SupportedBaudRates;

        InitializeComponent();
        // The grid's bindings resolve against this window's properties, and MainGrid exists only
        // once InitializeComponent has run, so the DataContext is set after it.
        MainGrid.DataContext = this;
        BtnOk.IsDefault = true;

        if (SerialCOMPorts.Count > 0)
          {
          // The port passed in is kept only on an exact, case-sensitive match; otherwise the
          // lowest-numbered port is preselected.
          SelectedCom = SerialCOMPorts.FirstOrDefault(x => x == comm);
          if (SelectedCom == null)
            SelectedCom = SerialCOMPorts[0];
          }

        if (SupportedBaudRates.Count > 0)
          {
          SelectedBaudRate = SupportedBaudRates.FirstOrDefault(x => x == baudRate);
          if (SelectedBaudRate == null)
            SelectedBaudRate = SupportedBaudRates[0];
          }

        // With a fixed baud rate the combo still shows the preselected rate but cannot be changed.
        baudRateCombo.IsEnabled = !fixedBaudRate;
        }
      catch (Exception)
        {
        }
      }


    private void BtnOk_Click(object sender, RoutedEventArgs e)
      {
      // Setting DialogResult makes ShowDialog return true, telling the caller to read the
      // selections.
      DialogResult = true;
      Close();
      }



    private void BtnCancel_Click(object sender, RoutedEventArgs e)
      {
      DialogResult = false;
      Close();
      }
    }
  }

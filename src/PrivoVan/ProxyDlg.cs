/*
 * Collects a proxy host name and port. OK is enabled only after the user edits a field once the
 * window has loaded. The input is accepted only when the host resolves and the port parses.
 * Callers read ServerName, PortNr and InputDone after the dialog closes.
 */
using System;
using System.Windows;

namespace PrivoVan
{
  public partial class ProxyDlg : Window
  {
    private bool _wdwLoaded;
    public string ServerName { get; set; }
    public int PortNr { get; set; }
    public bool InputDone { get; set; }
    //
    //
    //-----------------------------------------------------------------------------------------
    public ProxyDlg(string pServerName, int pPortNr)
    {
      InitializeComponent();
      tbxServerName.Text = pServerName;
      tbxPortNr.Text = pPortNr.ToString();
      // Stays false during construction so that filling in the initial texts, which fires the
      // TextChanged handlers, does not enable OK.
      _wdwLoaded = false;
      InputDone = false;
      tbxServerName.Focus();
    }
    //
    //
    //-----------------------------------------------------------------------------------------
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      _wdwLoaded = true;
    }
    //
    //
    //-----------------------------------------------------------------------------------------
    private void TbxServerName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
      if (_wdwLoaded) btnOk.IsEnabled = true;
    }
    //
    //
    //-----------------------------------------------------------------------------------------
    private void TbxPortNr_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        if (_wdwLoaded) btnOk.IsEnabled = true;
    }
    //
    //
    //-----------------------------------------------------------------------------------------
    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
      ServerName = tbxServerName.Text.Trim();
      PortNr = Util.TextBoxToInt(tbxPortNr);
      // For an unresolvable host, the dialog stays open with the name selected for correction.
      if (!Util.HostExists(ServerName))
      {
        MsgBoxes.Warning("Hostname <" + ServerName + "> nicht auflösbar.");
        tbxServerName.Focus();
        tbxServerName.SelectAll();
        return;
      }
      // An int.MinValue from TextBoxToInt is taken as an invalid port; the handler returns and the
      // dialog stays open.
      if (PortNr == int.MinValue) return;
     
      // Set only on this path, so InputDone is true only when both checks passed.
      InputDone = true;
      Close();
    }
    //
    //
    //-----------------------------------------------------------------------------------------
    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      // Cancel leaves InputDone false; ServerName and PortNr may still hold values from an earlier
      // rejected OK.
      Close();
    }
  }
}

/*
 * Shows a dialog in which the user enters an e-mail address and asks for a purchase key. The
 * constructor swaps the dialog's body text block for one taken from resources, and closing the
 * window detaches that block again. On Buy, the address is checked and a request is sent through
 * EMail. If sending fails, the key is composed into a mailto link and handed to the default mail
 * client instead. Bought is set to true on either successful path; invalid input leaves the dialog
 * open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Calendar1.Utilities;
using PrivoVan;


//  Build:  PresentationFramework

namespace Calendar1.Windows {
  /// <summary>
  /// Interaction logic for BuyMailDlg.xaml
  /// </summary>

  public partial class BuyMailDlg {

    TextBlock  _tbl1;



    public bool Bought { get; set; }



    public BuyMailDlg () {
      InitializeComponent ();
      
      // The resource text block takes tblBody's place at the same index, so the dock panel's
      // layout order stays the same.
      _tbl1 = FindResource ("BuyMailDlg_TblBody") as TextBlock;

      // If tblBody is not a child of dcpMain (index -1), nothing is swapped and _tbl1 stays
      // outside the panel.
      int i = dcpMain.Children.IndexOf (this.tblBody);
      if (i >= 0) {
        ApplUtil.CopyTbl (tblBody, _tbl1);
        dcpMain.Children.Insert (i, _tbl1);
        dcpMain.Children.Remove (tblBody);
        }

      this.tbxEmailAdresse.Focus ();

      Bought = false;
      }



    private void btnBuyRequestToAuthor_Click (object sender, RoutedEventArgs e) {
      string  adr;
      string  absender;
      string  text;
      bool  isMailSend;
      ulong  key, key2;
      string  key2_str;
      string  subject;
      string  body;


      // The address is trimmed before it is validated. An invalid address selects the text,
      // refocuses the box and returns without closing.
      adr = this.tbxEmailAdresse.Text.Trim ();
      if (!EMail.IsAddr (adr)) {
        MsgBoxes.Info (TG.get ("BuyMailDlg_Wrn_EnterValidEMailAddress"), TG.get ("Gen_Hint"));
        this.tbxEmailAdresse.SelectAll ();
        this.tbxEmailAdresse.Focus ();
        return;
        }

      EMail.Init ("mx.freenet.de", "mailer@calendar-shop.example");

      absender = "orders@calendar-shop.example";
      // The message body carries the buyer address and a key from Coding.CreateKey. The Info text
      // is appended only when it is non-empty, and a marker line is added when the second-key box
      // is checked.
      text = "Von [" + adr + "] Key = " + Coding.CreateKey () + "  " + 
        (!String.IsNullOrEmpty (this.tbxInfo.Text) ? "\n\nInfo: \n" + this.tbxInfo.Text : String.Empty) +
        (this.cbxSecondKey.IsChecked.Value ? "\n\n[x] kostenlose Zweitausfertigung" : "");

      isMailSend = EMail.Send (absender, TG.get ("BuyMailDlg_Msg_BuyRequest"), text);


      if (isMailSend) {
        MsgBoxes.Info (TG.get ("BuyMailDlg_Msg_BuyRequestSent"), TG.get ("Gen_Info"));
        Bought = true;
        Close ();
        return;
        }

      // This point is reached only when EMail.Send returned false.
      MsgBoxes.Info (TG.get ("BuyMailDlg_Inf_PreBuyMailHint"));

      // The fallback uses a separate ulong key encoded by Coding.EncodeKey. The "#,##0" format
      // adds group separators, so 1234567 becomes "1,234,567" under an en-US culture.
      key = Coding.CreateKeyULong ();
      key2 = Coding.EncodeKey (key);
      key2_str = key2.ToString ("#,##0");

      // The checkbox picks both the subject and the body template. In each template, [Receiver]
      // becomes absender, [eMailBuyer] and [Sender] become the buyer address, and [KeyKey] becomes
      // the formatted key.
      subject = !this.cbxSecondKey.IsChecked.Value ? TG.get ("BuyMailDlg_Msg_BuyRequest") : TG.get ("BuyMailDlg_Msg_RequestFreeSecondKey");
      body = !this.cbxSecondKey.IsChecked.Value ? TG.get ("BuyMailDlg_PublicBuyMailContent").Replace ("[Receiver]", absender).
        Replace ("[eMailBuyer]", adr).Replace ("[KeyKey]", key2_str).Replace ("[Sender]", adr) :
        TG.get ("BuyMailDlg_FreeSecondKeyRequestContent").Replace ("[Receiver]", absender).Replace ("[eMailBuyer]", adr).Replace ("[KeyKey]", key2_str).Replace ("[Sender]", adr);

      // "%0a" stands for a line break inside the mailto body. Bought is set as soon as the mail
      // client is launched.
      System.Diagnostics.Process.Start ("mailto:" + absender + "?subject=" + subject + "&body=" + body +
             (!String.IsNullOrEmpty (this.tbxInfo.Text) ? "%0aInfo:%0a" + this.tbxInfo.Text : String.Empty));
      Bought = true;
      Close ();
      }



    private void Window_Loaded (object sender, RoutedEventArgs e) {
      // Fixes the minimum height at the first laid-out height, so the window cannot shrink below
      // its content.
      this.MinHeight = this.ActualHeight;
      }



    private void Window_Closed (object sender, EventArgs e) {
      // A WPF element can have only one parent. Removing _tbl1 frees the resource block from this
      // dialog's panel.
      dcpMain.Children.Remove (_tbl1);
      }
    }
  }

using System;
using System.Windows;
using PrivoVan.MsgBoxDialogs;


namespace PrivoVan {
  /// <summary>
  /// This Class gives a Number of simple Message Box methods
  /// </summary>
  public class MsgBoxes {

    /// <summary>
    /// show an Info Message Box with a Message and a Title
    /// </summary>
    public static void Info(String pMsg, String pTitle) {
      InfoMsgBox mb = new InfoMsgBox(pMsg, pTitle);
      // ShowDialog blocks until the box is closed.
      mb.ShowDialog();
    }
    /// <summary>
    /// show an Info Message Box with a Message
    /// </summary>
    public static void Info(String pMsg) {
      // The default title is the localized text for key "Gen_Info".
      Info(pMsg, Calendar1.Utilities.TG.get("Gen_Info"));
    }

    /// <summary>
    /// show an Ok Message Box with a Message and a Title
    /// </summary>
    public static void Ok(String pMsg, String pTitle) {
      OkMsgBox mb = new OkMsgBox(pMsg, pTitle);
      mb.ShowDialog();
    }
    /// <summary>
    /// show an Ok Message Box with a Message
    /// </summary>
    public static void Ok(String pMsg) {
      // Uses the same default title key as Info.
      Ok(pMsg, Calendar1.Utilities.TG.get("Gen_Info"));
    }

    /// <summary>
    /// show a Warning Message Box with a Message and a Title
    /// </summary>
    public static void Warning(String pMsg, String pTitle) {
      WarningMsgBox mb = new WarningMsgBox(pMsg, pTitle);
      mb.ShowDialog();
    }
    /// <summary>
    /// show a Warning Message Box with a Message
    /// </summary>
    public static void Warning(String pMsg) {
      // The default title is the localized text for key "Gen_Warning".
      Warning(pMsg, Calendar1.Utilities.TG.get("Gen_Warning"));
    }

    /// <summary>
    /// show a Warning Message Box with a Message, a Title and a CheckBox
    /// </summary>
    public static bool WarningWithCheck(String pMsg, String pTitle, String pCheckBoxText, bool pIsChecked) {
      WarningWithCheckMsgBox mb = new WarningWithCheckMsgBox(pMsg, pTitle, pCheckBoxText, pIsChecked);
      mb.ShowDialog();
      // Read after the dialog closes; pIsChecked only sets the starting state of the checkbox.
      return mb.IsChecked;
    }
    /// <summary>
    /// show a Warning Message Box with a Message, a Title and a CheckBox
    /// </summary>
    public static bool WarningWithCheck(String pMsg, String pTitle, String pCheckBoxText) {
      // The checkbox starts unchecked.
      return WarningWithCheck(pMsg, pTitle, pCheckBoxText, false);
    }
    /// <summary>
    /// show a Warning Message Box with a Message, a Title and a CheckBox
    /// </summary>
    public static bool WarningWithCheck(String pMsg, String pCheckBoxText) {
      // Falls back to the localized warning title with an unchecked box.
      return WarningWithCheck(pMsg, Calendar1.Utilities.TG.get("Gen_Warning"), pCheckBoxText, false);
    }


    /// <summary>
    /// show an Error Message Box with a Message and a Title
    /// </summary>
    public static void Error(String pMsg, String pTitle) {
      ErrorMsgBox mb = new ErrorMsgBox(pMsg, pTitle);
      mb.ShowDialog();
    }
    /// <summary>
    /// show an Error Message Box with a Message
    /// </summary>
    public static void Error(String pMsg) {
      // The default title is the localized text for key "Gen_Error".
      Error(pMsg, Calendar1.Utilities.TG.get("Gen_Error"));
    }

    /// <summary>
    /// show a Question Message Box with a Text and return the MessageBoxResult
    /// </summary>
    public static MessageBoxResult Question(String pQuestionText) {
      QuestionBox qb = new QuestionBox(pQuestionText);
      qb.ShowDialog();
      // Result is only read once the dialog has closed, so it reflects the user's choice.
      return qb.Result;
    }
    /// <summary>
    /// show a Question Message Box with a Text and return the MessageBoxResult
    /// </summary>
    public static MessageBoxResult Question(String pQuestionText, String pTitel) {
      QuestionBox qb = new QuestionBox(pQuestionText, pTitel);
      qb.ShowDialog();
      return qb.Result;
    }
    /// <summary>
    /// show a Question Message Box with a Text and return the MessageBoxResult
    /// </summary>
    public static MessageBoxResult Question(String pQuestionText, String pBtnText1, String pBtnText2) {
      QuestionBox qb = new QuestionBox(pQuestionText, pBtnText1, pBtnText2);
      qb.ShowDialog();
      return qb.Result;
    }
    /// <summary>
    /// show a Question Message Box with a Text and return the MessageBoxResult
    /// </summary>
    public static MessageBoxResult Question(String pQuestionText, String pTitle, String pBtnText1, String pBtnText2, String pSavePositionAs) {
      // pSavePositionAs is passed through unchanged to QuestionBox.
      QuestionBox qb = new QuestionBox(pQuestionText, pTitle, pBtnText1, pBtnText2, pSavePositionAs);
      qb.ShowDialog();
      return qb.Result;
    }




  }
}

/*
 * Shows a message with a single OK button, in fixed fonts, and plays the system asterisk sound
 * when it opens.
 */
using System.Windows;
using System.Windows.Controls;
using System.Media;
using PrivoVan;

namespace PrivoVan.MsgBoxDialogs
{
	public partial class OkMsgBox : Window
	{
		public string			Message {get; set;}

		public OkMsgBox(string pMessage, string pTitle)
		{
			InitializeComponent();
			Title = pTitle;
			Message = pMessage;
			tblMessage.FontSize = 20.0;
			tblMessage.FontStyle = System.Windows.FontStyles.Italic;
			tblMessage.FontWeight = FontWeights.Normal;
			btnOk.FontSize = 16.0;
			btnOk.FontStyle = System.Windows.FontStyles.Normal;

 			// Message is set before the data context is assigned, so markup bindings read its
 			// value when they first resolve.
 			this.DataContext = this;
			SystemSounds.Asterisk.Play();
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{ Close(); }
	}
}

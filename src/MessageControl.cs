/*
 * Wraps MessageBox.Show in three fixed dialog styles: an OK box with the exclamation icon for
 * warnings, and a Yes/No box and an OK box with the asterisk icon for information. Only the Yes/No
 * variant returns the user's choice, with Yes as the default button.
 */
namespace DLPSTM
{
    using System.Windows.Forms;

    public class MessageControl
    {
        /// <summary>Warning messages</summary>
        public void WarningMessage(string Msg, string TitleName)
        {
            MessageBox.Show(Msg, TitleName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
        }

        /// <summary>Information messages_YN</summary>
        public DialogResult InformationMessage_YN(string Msg, string TitleName)
        {
            return MessageBox.Show(Msg, TitleName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }

        /// <summary>Information messages_OK</summary>
        public void InformationMessage_OK(string Msg, string TitleName)
        {
            MessageBox.Show(Msg, TitleName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }
    }
}

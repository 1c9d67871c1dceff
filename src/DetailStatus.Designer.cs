using System.ComponentModel;
using System.Windows.Forms;

namespace DLPSTM
{
    partial class DetailStatus
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components = null;

        private System.Windows.Forms.Label stscode_label1;

        private System.Windows.Forms.Label stscondition_label2;

        private System.Windows.Forms.Label stscode_label1_1;

        private System.Windows.Forms.Label stscondition_label2_1;

        private System.Windows.Forms.PictureBox detailstatus_pictureBox1;

        private System.Windows.Forms.RichTextBox detailstatus_richTextBox1;

        private System.Windows.Forms.Button delejob_button1;

        private System.Windows.Forms.Button close_button2;

        private System.Windows.Forms.Label labelLine1;
        private System.Windows.Forms.Label prname_label1;

        public System.Windows.Forms.Timer review_timer1;
    }
}

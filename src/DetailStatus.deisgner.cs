/*
 * Builds the form's controls and wires button, timer, Load and FormClosing handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Printing;
using System.Threading;
using System.Windows.Forms;

namespace DLPSTM
{
    partial class DetailStatus
    {
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(DetailStatus));
            this.stscode_label1 = new Label();
            this.stscondition_label2 = new Label();
            this.stscode_label1_1 = new Label();
            this.stscondition_label2_1 = new Label();
            this.detailstatus_pictureBox1 = new PictureBox();
            this.detailstatus_richTextBox1 = new RichTextBox();
            this.delejob_button1 = new Button();
            this.close_button2 = new Button();
            this.labelLine1 = new Label();
            this.prname_label1 = new Label();
            this.review_timer1 = new System.Windows.Forms.Timer(this.components);
            ((ISupportInitialize)this.detailstatus_pictureBox1).BeginInit();
            base.SuspendLayout();
            this.stscode_label1.AutoSize = true;
            this.stscode_label1.Font = new Font("メイリオ", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.stscode_label1.Location = new Point(27, 51);
            this.stscode_label1.Name = "stscode_label1";
            this.stscode_label1.Size = new Size(82, 20);
            this.stscode_label1.TabIndex = 0;
            this.stscode_label1.Text = "statuscode ";
            this.stscondition_label2.AutoSize = true;
            this.stscondition_label2.Font = new Font("メイリオ", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.stscondition_label2.Location = new Point(27, 77);
            this.stscondition_label2.Name = "stscondition_label2";
            this.stscondition_label2.Size = new Size(109, 20);
            this.stscondition_label2.TabIndex = 1;
            this.stscondition_label2.Text = "printercondition";
            this.stscode_label1_1.AutoSize = true;
            this.stscode_label1_1.Font = new Font("メイリオ", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.stscode_label1_1.Location = new Point(150, 51);
            this.stscode_label1_1.Name = "stscode_label1_1";
            this.stscode_label1_1.Size = new Size(68, 20);
            this.stscode_label1_1.TabIndex = 2;
            this.stscode_label1_1.Text = "0(稼働中)";
            this.stscondition_label2_1.AutoSize = true;
            this.stscondition_label2_1.Font = new Font("メイリオ", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.stscondition_label2_1.Location = new Point(150, 77);
            this.stscondition_label2_1.Name = "stscondition_label2_1";
            this.stscondition_label2_1.Size = new Size(113, 20);
            this.stscondition_label2_1.TabIndex = 3;
            this.stscondition_label2_1.Text = "プリンター稼働中";
            this.detailstatus_pictureBox1.BackColor = Color.White;
            this.detailstatus_pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            this.detailstatus_pictureBox1.Location = new Point(31, 108);
            this.detailstatus_pictureBox1.Name = "detailstatus_pictureBox1";
            this.detailstatus_pictureBox1.Size = new Size(240, 222);
            this.detailstatus_pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.detailstatus_pictureBox1.TabIndex = 4;
            this.detailstatus_pictureBox1.TabStop = false;
            this.detailstatus_richTextBox1.Location = new Point(301, 108);
            this.detailstatus_richTextBox1.Name = "detailstatus_richTextBox1";
            this.detailstatus_richTextBox1.ReadOnly = true;
            this.detailstatus_richTextBox1.Size = new Size(311, 222);
            this.detailstatus_richTextBox1.TabIndex = 5;
            this.detailstatus_richTextBox1.Text = "";

            this.delejob_button1.Location = new Point(111, 346);
            this.delejob_button1.Name = "delejob_button1";
            this.delejob_button1.Size = new Size(146, 42);
            this.delejob_button1.TabIndex = 6;
            this.delejob_button1.Text = "deletejob";
            this.delejob_button1.UseVisualStyleBackColor = true;
            this.delejob_button1.Click += new EventHandler(this.Delejob_button1_Click);
            this.close_button2.Location = new Point(417, 346);
            this.close_button2.Name = "close_button2";
            this.close_button2.Size = new Size(146, 42);
            this.close_button2.TabIndex = 7;
            this.close_button2.Text = "close";
            this.close_button2.UseVisualStyleBackColor = true;
            this.close_button2.Click += new EventHandler(this.Close_button2_Click);
            this.labelLine1.BorderStyle = BorderStyle.Fixed3D;
            this.labelLine1.Location = new Point(21, 39);
            this.labelLine1.Name = "labelLine1";
            this.labelLine1.Size = new Size(604, 2);
            this.labelLine1.TabIndex = 8;
            this.prname_label1.AutoSize = true;
            this.prname_label1.Location = new Point(28, 15);
            this.prname_label1.Name = "prname_label1";
            this.prname_label1.Size = new Size(82, 18);
            this.prname_label1.TabIndex = 9;
            this.prname_label1.Text = "PrinterName";
            this.review_timer1.Tick += new EventHandler(this.Review_timer1_Tick);
            base.AutoScaleDimensions = new SizeF(7f, 18f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.BackColor = SystemColors.Control;
            base.ClientSize = new Size(650, 405);
            base.Controls.Add(this.prname_label1);
            base.Controls.Add(this.labelLine1);
            base.Controls.Add(this.close_button2);
            base.Controls.Add(this.delejob_button1);
            base.Controls.Add(this.detailstatus_richTextBox1);
            base.Controls.Add(this.detailstatus_pictureBox1);
            base.Controls.Add(this.stscondition_label2_1);
            base.Controls.Add(this.stscode_label1_1);
            base.Controls.Add(this.stscondition_label2);
            base.Controls.Add(this.stscode_label1);
            base.Font = new Font("メイリオ", 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
            base.FormBorderStyle = FormBorderStyle.Fixed3D;
            base.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
            base.Margin = new Padding(3, 4, 3, 4);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "DetailStatus";
            // Set before the window exists, as Load sets it: under Mono a change in Load recreates
            // the window and leaves the first one on screen, where a mouse move throws.
            base.ShowInTaskbar = false;
            this.Text = "DetailStatus";
            base.FormClosing += new FormClosingEventHandler(this.DetailStatus_FormClosing);
            base.Load += new EventHandler(this.DetailStatus_Load);
            ((ISupportInitialize)this.detailstatus_pictureBox1).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}

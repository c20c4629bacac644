/*
 * Lays out a fixed notice window, centered on its parent, showing an image, a Korean expiry
 * message, a title, a version and a date label; it handles no events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

public sealed class AboutDialog : System.Windows.Forms.Form
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;

    public AboutDialog()
    {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        label1 = new System.Windows.Forms.Label();
        label3 = new System.Windows.Forms.Label();
        label4 = new System.Windows.Forms.Label();
        label5 = new System.Windows.Forms.Label();
        pictureBox1 = new System.Windows.Forms.PictureBox();
        ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
        SuspendLayout();
        //
        // label1
        //
        label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
        label1.Location = new System.Drawing.Point(113, 6);
        label1.Name = "label1";
        label1.Size = new System.Drawing.Size(244, 70);
        label1.TabIndex = 0;
        label1.Text = "툴 기간이 만료되었습니다." + Environment.NewLine + "시스템 관리자에게 문의해 주세요.";
        //
        // label3
        //
        label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        label3.AutoSize = true;
        label3.Location = new System.Drawing.Point(160, 196);
        label3.Name = "label3";
        label3.Size = new System.Drawing.Size(146, 13);
        label3.TabIndex = 2;
        label3.Text = "TransWeb Executor";
        //
        // label4
        //
        label4.AutoSize = true;
        label4.Location = new System.Drawing.Point(4, 123);
        label4.Name = "label4";
        label4.Size = new System.Drawing.Size(281, 13);
        label4.TabIndex = 4;
        label4.Text = "v 1.1.4";
        //
        // label5
        //
        label5.AutoSize = true;
        label5.Location = new System.Drawing.Point(115, 63);
        label5.Name = "label5";
        label5.Size = new System.Drawing.Size(38, 13);
        label5.TabIndex = 6;
        label5.Text = "202x년 x월 xx일";
        //
        // pictureBox1
        //
        pictureBox1.Image = ((System.Drawing.Image)(ImageResources.GetBitmap14()));
        pictureBox1.Location = new System.Drawing.Point(7, 6);
        pictureBox1.Name = "pictureBox1";
        pictureBox1.Size = new System.Drawing.Size(80, 80);
        pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
        pictureBox1.TabIndex = 3;
        pictureBox1.TabStop = false;
        //
        // AboutDialog
        //
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(369, 215);
        Controls.Add(label5);
        Controls.Add(label4);
        Controls.Add(pictureBox1);
        Controls.Add(label3);
        Controls.Add(label1);
        Name = "TlvViewerExpiredForm";
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "알림";
        ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
        ResumeLayout(false);
        PerformLayout();

    }
}

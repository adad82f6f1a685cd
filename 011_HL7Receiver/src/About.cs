#region

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

#endregion

namespace HL7Receiver
{
    /// <summary>
    ///   Summary description for About.
    /// </summary>
    public class About : Form
    {
        /// <summary>
        ///   Required designer variable.
        /// </summary>
        private IContainer components;

        private Label label1;
        /// <summary>
        /// Tooltip that About_Load attaches to pbLogo, carrying the version text.
        /// </summary>
        private ToolTip tt;
        private Panel panel1;
        private LinkLabel linkLabel1;
        private Label label3;
        private PictureBox pbAboutText;
        private PictureBox pbLogo;
        private Label label2;

        public About()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Wraps VisitLink so an exception from launching the browser is shown as an error message
        /// instead of escaping the click handler.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                VisitLink();
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to open link that was clicked.", "HL7 Receiver error", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// LinkVisited is set before Process.Start, so the link shows as visited even when the
        /// launch then throws.
        /// </summary>
        private void VisitLink()
        {
            // Change the color of the link text by setting LinkVisited 
            // to true.
            linkLabel1.LinkVisited = true;

            //Call the Process.Start method to open the default browser 
            //with a URL:
            Process.Start("http://www.vendor.example");
        }

        private void About_Load(object sender, EventArgs e)
        {
            // The text stays "n/a" when the assembly carries no
            // AssemblyInformationalVersionAttribute.
            var str = "n/a";
            var attr =
                (AssemblyInformationalVersionAttribute)
                Attribute.GetCustomAttribute(Assembly.GetAssembly(typeof(About)),
                    typeof(AssemblyInformationalVersionAttribute));
            if (attr != null)
                str = attr.InformationalVersion;

            // The version is shown only on hover over the logo. AutoPopDelay of 20000 ms keeps it
            // up for 20 seconds.
            tt.SetToolTip(pbLogo, str);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned components are released only on the explicit Dispose path. The finalizer path,
            // with disposing false, leaves them alone.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region " Windows Form Designer generated code "

        /// <summary>
        ///   Required method for Designer support - do not modify
        ///   the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(About));
            label1 = new Label();
            tt = new ToolTip();
            panel1 = new Panel();
            linkLabel1 = new LinkLabel();
            label3 = new Label();
            pbAboutText = new PictureBox();
            pbLogo = new PictureBox();
            label2 = new Label();
            ((ISupportInitialize) (pbAboutText)).BeginInit();
            ((ISupportInitialize) (pbLogo)).BeginInit();
            SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Point, ((Byte) (204)));
            label1.ForeColor = Color.Black;
            label1.Location = new Point(78, 217);
            label1.Name = "label1";
            label1.Size = new Size(231, 19);
            label1.TabIndex = 0;
            label1.Text = "HL7 Message receiving utility\r\n";
            label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // tt
            // 
            tt.AutoPopDelay = 20000;
            tt.InitialDelay = 500;
            tt.ReshowDelay = 100;
            // 
            // panel1
            // 
            panel1.BackColor = Color.Black;
            panel1.Location = new Point(9, 310);
            panel1.Name = "panel1";
            panel1.Size = new Size(369, 1);
            panel1.TabIndex = 6;
            // 
            // linkLabel1
            // 
            linkLabel1.AutoSize = true;
            linkLabel1.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point,
                ((Byte) (204)));
            linkLabel1.LinkColor = Color.Black;
            linkLabel1.Location = new Point(135, 338);
            linkLabel1.Name = "linkLabel1";
            linkLabel1.Size = new Size(110, 16);
            linkLabel1.TabIndex = 7;
            linkLabel1.TabStop = true;
            linkLabel1.Text = "www.vendor.example";
            linkLabel1.LinkClicked += linkLabel1_LinkClicked;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((Byte) (204)));
            label3.ForeColor = Color.Black;
            label3.Location = new Point(16, 318);
            label3.Name = "label3";
            label3.Size = new Size(348, 16);
            label3.TabIndex = 5;
            label3.Text = "Copyright (c) 2008 - 2018 Sample Vendor Inc.\r\n";
            label3.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pbAboutText
            // 
            pbAboutText.Image = ((Image) (resources.GetObject("pbAboutText.Image")));
            pbAboutText.Location = new Point(167, 87);
            pbAboutText.Name = "pbAboutText";
            pbAboutText.Size = new Size(160, 40);
            pbAboutText.TabIndex = 12;
            pbAboutText.TabStop = false;
            // 
            // pbLogo
            // 
            pbLogo.Image = ((Image) (resources.GetObject("pbLogo.Image")));
            pbLogo.Location = new Point(15, 17);
            pbLogo.Name = "pbLogo";
            pbLogo.Size = new Size(148, 148);
            pbLogo.TabIndex = 11;
            pbLogo.TabStop = false;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Arial", 12, FontStyle.Bold, GraphicsUnit.Point, ((Byte) (204)));
            label2.ForeColor = Color.FromArgb(((Int32) (((Byte) (130)))), ((Int32) (((Byte) (130)))), ((Int32) (((Byte) (130))))
                );
            label2.Location = new Point(163, 130);
            label2.Name = "label2";
            label2.Size = new Size(190, 19);
            label2.TabIndex = 15;
            label2.Text = "HL7Receiver\r\n";
            label2.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // About
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(((Int32) (((Byte) (240)))), ((Int32) (((Byte) (240)))), ((Int32) (((Byte) (240))))
                );
            ClientSize = new Size(384, 362);
            Controls.Add(label2);
            Controls.Add(pbAboutText);
            Controls.Add(pbLogo);
            Controls.Add(panel1);
            Controls.Add(linkLabel1);
            Controls.Add(label3);
            Controls.Add(label1);
            Icon = ((Icon) (resources.GetObject("$this.Icon")));
            MaximumSize = new Size(400, 400);
            MinimumSize = new Size(400, 400);
            Name = "About";
            Text = "About HL7Receiver";
            Load += About_Load;
            ((ISupportInitialize) (pbAboutText)).EndInit();
            ((ISupportInitialize) (pbLogo)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #endregion
    }
}

using Zentevik.DpmConnectForMinoza.Properties;
namespace Zentevik.DpmConnectForMinoza.Forms
{
    partial class AboutBox
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblAdditionalInfoText;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.LinkLabel linkProduct;
        private System.Windows.Forms.Label lblLegalWarning;
        private System.Windows.Forms.Label lblCopyright;
        private System.Windows.Forms.Label lblOpSystem;
        private System.Windows.Forms.Label lblVersionBuild;
        private System.Windows.Forms.Panel pan;
        private System.Windows.Forms.Label lblProd;
        private System.Windows.Forms.PictureBox picProduct;
        private System.Windows.Forms.Label lblAdditionalInfo;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
            this.lblAdditionalInfoText = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.linkProduct = new System.Windows.Forms.LinkLabel();
            this.lblLegalWarning = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.lblOpSystem = new System.Windows.Forms.Label();
            this.lblVersionBuild = new System.Windows.Forms.Label();
            this.pan = new System.Windows.Forms.Panel();
            this.lblProd = new System.Windows.Forms.Label();
            this.lblAdditionalInfo = new System.Windows.Forms.Label();
            this.picProduct = new System.Windows.Forms.PictureBox();
            this.pan.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProduct)).BeginInit();
            this.SuspendLayout();
            // 
            // lblAdditionalInfoText
            // 
            resources.ApplyResources(this.lblAdditionalInfoText, "lblAdditionalInfoText");
            this.lblAdditionalInfoText.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.lblAdditionalInfoText.Name = "lblAdditionalInfoText";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.btnOK.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AboutBox_KeyDown);
            // 
            // linkProduct
            // 
            this.linkProduct.ActiveLinkColor = System.Drawing.Color.Blue;
            resources.ApplyResources(this.linkProduct, "linkProduct");
            this.linkProduct.Name = "linkProduct";
            this.linkProduct.TabStop = true;
            this.linkProduct.VisitedLinkColor = System.Drawing.Color.Blue;
            this.linkProduct.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkProduct_LinkClicked);
            // 
            // lblLegalWarning
            // 
            resources.ApplyResources(this.lblLegalWarning, "lblLegalWarning");
            this.lblLegalWarning.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.lblLegalWarning.Name = "lblLegalWarning";
            // 
            // lblCopyright
            // 
            resources.ApplyResources(this.lblCopyright, "lblCopyright");
            this.lblCopyright.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.lblCopyright.Name = "lblCopyright";
            // 
            // lblOpSystem
            // 
            resources.ApplyResources(this.lblOpSystem, "lblOpSystem");
            this.lblOpSystem.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.lblOpSystem.Name = "lblOpSystem";
            // 
            // lblVersionBuild
            // 
            resources.ApplyResources(this.lblVersionBuild, "lblVersionBuild");
            this.lblVersionBuild.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.lblVersionBuild.Name = "lblVersionBuild";
            // 
            // pan
            // 
            this.pan.BackColor = System.Drawing.Color.White;
            this.pan.Controls.Add(this.lblAdditionalInfoText);
            this.pan.Controls.Add(this.btnOK);
            this.pan.Controls.Add(this.linkProduct);
            this.pan.Controls.Add(this.lblLegalWarning);
            this.pan.Controls.Add(this.lblCopyright);
            this.pan.Controls.Add(this.lblOpSystem);
            this.pan.Controls.Add(this.lblVersionBuild);
            this.pan.Controls.Add(this.lblProd);
            this.pan.Controls.Add(this.lblAdditionalInfo);
            resources.ApplyResources(this.pan, "pan");
            this.pan.Name = "pan";
            // 
            // lblProd
            // 
            resources.ApplyResources(this.lblProd, "lblProd");
            this.lblProd.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.lblProd.Name = "lblProd";
            // 
            // lblAdditionalInfo
            // 
            resources.ApplyResources(this.lblAdditionalInfo, "lblAdditionalInfo");
            this.lblAdditionalInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblAdditionalInfo.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.lblAdditionalInfo.Name = "lblAdditionalInfo";
            // 
            // picProduct
            // 
            this.picProduct.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.picProduct, "picProduct");
            this.picProduct.Image = global::Zentevik.DpmConnectForMinoza.Properties.Resources.PictureAboutBox;
            this.picProduct.Name = "picProduct";
            this.picProduct.TabStop = false;
            // 
            // AboutBox
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.Controls.Add(this.picProduct);
            this.Controls.Add(this.pan);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AboutBox_KeyDown);
            this.pan.ResumeLayout(false);
            this.pan.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picProduct)).EndInit();
            this.ResumeLayout(false);

        }
    }
}

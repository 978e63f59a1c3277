using Zentevik.DpmConnectForMinoza.Properties;
namespace Zentevik.DpmConnectForMinoza.Forms
{
    partial class FrmSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSettings));
            this.tcSettings = new System.Windows.Forms.TabControl();
            this.tpDownloadFolder = new System.Windows.Forms.TabPage();
            this.pan = new System.Windows.Forms.Panel();
            this.picManualPathError = new System.Windows.Forms.PictureBox();
            this.lblManualPathError = new System.Windows.Forms.Label();
            this.btnManualPathBrowse = new System.Windows.Forms.Button();
            this.txtManualPath = new System.Windows.Forms.TextBox();
            this.lblDownloadManualExplanation = new System.Windows.Forms.Label();
            this.radDownloadManual = new System.Windows.Forms.RadioButton();
            this.lblDownloadAutoExplanation = new System.Windows.Forms.Label();
            this.radDownloadAuto = new System.Windows.Forms.RadioButton();
            this.lblTitle = new System.Windows.Forms.Label();
            this.tpSpeechAir = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.chkSpeechAirDeleteFilesAfterDownload = new System.Windows.Forms.CheckBox();
            this.chkSpeechAirShowSettingsPageBeforeDownload = new System.Windows.Forms.CheckBox();
            this.radSpeechAirDownloadEOLOnly = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.txtKeyword1 = new System.Windows.Forms.TextBox();
            this.radSpeechAirDownloadKeyword1Match = new System.Windows.Forms.RadioButton();
            this.radSpeechAirDownloadAllFiles = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tcSettings.SuspendLayout();
            this.tpDownloadFolder.SuspendLayout();
            this.pan.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picManualPathError)).BeginInit();
            this.tpSpeechAir.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tcSettings
            // 
            this.tcSettings.Controls.Add(this.tpDownloadFolder);
            this.tcSettings.Controls.Add(this.tpSpeechAir);
            resources.ApplyResources(this.tcSettings, "tcSettings");
            this.tcSettings.Name = "tcSettings";
            this.tcSettings.SelectedIndex = 0;
            this.tcSettings.SelectedIndexChanged += new System.EventHandler(this.tcSettings_SelectedIndexChanged);
            // 
            // tpDownloadFolder
            // 
            this.tpDownloadFolder.Controls.Add(this.pan);
            resources.ApplyResources(this.tpDownloadFolder, "tpDownloadFolder");
            this.tpDownloadFolder.Name = "tpDownloadFolder";
            this.tpDownloadFolder.UseVisualStyleBackColor = true;
            // 
            // pan
            // 
            this.pan.BackColor = System.Drawing.Color.White;
            this.pan.Controls.Add(this.picManualPathError);
            this.pan.Controls.Add(this.lblManualPathError);
            this.pan.Controls.Add(this.btnManualPathBrowse);
            this.pan.Controls.Add(this.txtManualPath);
            this.pan.Controls.Add(this.lblDownloadManualExplanation);
            this.pan.Controls.Add(this.radDownloadManual);
            this.pan.Controls.Add(this.lblDownloadAutoExplanation);
            this.pan.Controls.Add(this.radDownloadAuto);
            this.pan.Controls.Add(this.lblTitle);
            resources.ApplyResources(this.pan, "pan");
            this.pan.Name = "pan";
            // 
            // picManualPathError
            // 
            this.picManualPathError.Image = global::Zentevik.DpmConnectForMinoza.Properties.Resources.error_cross_16x16;
            resources.ApplyResources(this.picManualPathError, "picManualPathError");
            this.picManualPathError.Name = "picManualPathError";
            this.picManualPathError.TabStop = false;
            // 
            // lblManualPathError
            // 
            resources.ApplyResources(this.lblManualPathError, "lblManualPathError");
            this.lblManualPathError.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.lblManualPathError.Name = "lblManualPathError";
            // 
            // btnManualPathBrowse
            // 
            resources.ApplyResources(this.btnManualPathBrowse, "btnManualPathBrowse");
            this.btnManualPathBrowse.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnManualPathBrowse.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.btnManualPathBrowse.Name = "btnManualPathBrowse";
            this.btnManualPathBrowse.UseVisualStyleBackColor = false;
            this.btnManualPathBrowse.Click += new System.EventHandler(this.btnManualPathBrowse_Click);
            // 
            // txtManualPath
            // 
            resources.ApplyResources(this.txtManualPath, "txtManualPath");
            this.txtManualPath.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.txtManualPath.Name = "txtManualPath";
            this.txtManualPath.TextChanged += new System.EventHandler(this.txtManualPath_TextChanged);
            // 
            // lblDownloadManualExplanation
            // 
            resources.ApplyResources(this.lblDownloadManualExplanation, "lblDownloadManualExplanation");
            this.lblDownloadManualExplanation.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.lblDownloadManualExplanation.Name = "lblDownloadManualExplanation";
            // 
            // radDownloadManual
            // 
            resources.ApplyResources(this.radDownloadManual, "radDownloadManual");
            this.radDownloadManual.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.radDownloadManual.Name = "radDownloadManual";
            this.radDownloadManual.TabStop = true;
            this.radDownloadManual.UseVisualStyleBackColor = true;
            this.radDownloadManual.CheckedChanged += new System.EventHandler(this.DownloadModeChanged);
            // 
            // lblDownloadAutoExplanation
            // 
            resources.ApplyResources(this.lblDownloadAutoExplanation, "lblDownloadAutoExplanation");
            this.lblDownloadAutoExplanation.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.lblDownloadAutoExplanation.Name = "lblDownloadAutoExplanation";
            // 
            // radDownloadAuto
            // 
            resources.ApplyResources(this.radDownloadAuto, "radDownloadAuto");
            this.radDownloadAuto.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.radDownloadAuto.Name = "radDownloadAuto";
            this.radDownloadAuto.TabStop = true;
            this.radDownloadAuto.UseVisualStyleBackColor = true;
            this.radDownloadAuto.CheckedChanged += new System.EventHandler(this.DownloadModeChanged);
            // 
            // lblTitle
            // 
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.lblTitle.Name = "lblTitle";
            // 
            // tpSpeechAir
            // 
            this.tpSpeechAir.Controls.Add(this.panel1);
            resources.ApplyResources(this.tpSpeechAir, "tpSpeechAir");
            this.tpSpeechAir.Name = "tpSpeechAir";
            this.tpSpeechAir.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.chkSpeechAirDeleteFilesAfterDownload);
            this.panel1.Controls.Add(this.chkSpeechAirShowSettingsPageBeforeDownload);
            this.panel1.Controls.Add(this.radSpeechAirDownloadEOLOnly);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.txtKeyword1);
            this.panel1.Controls.Add(this.radSpeechAirDownloadKeyword1Match);
            this.panel1.Controls.Add(this.radSpeechAirDownloadAllFiles);
            this.panel1.Controls.Add(this.label4);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // chkSpeechAirDeleteFilesAfterDownload
            // 
            resources.ApplyResources(this.chkSpeechAirDeleteFilesAfterDownload, "chkSpeechAirDeleteFilesAfterDownload");
            this.chkSpeechAirDeleteFilesAfterDownload.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.chkSpeechAirDeleteFilesAfterDownload.Name = "chkSpeechAirDeleteFilesAfterDownload";
            this.chkSpeechAirDeleteFilesAfterDownload.UseVisualStyleBackColor = true;
            // 
            // chkSpeechAirShowSettingsPageBeforeDownload
            // 
            resources.ApplyResources(this.chkSpeechAirShowSettingsPageBeforeDownload, "chkSpeechAirShowSettingsPageBeforeDownload");
            this.chkSpeechAirShowSettingsPageBeforeDownload.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.chkSpeechAirShowSettingsPageBeforeDownload.Name = "chkSpeechAirShowSettingsPageBeforeDownload";
            this.chkSpeechAirShowSettingsPageBeforeDownload.UseVisualStyleBackColor = true;
            // 
            // radSpeechAirDownloadEOLOnly
            // 
            resources.ApplyResources(this.radSpeechAirDownloadEOLOnly, "radSpeechAirDownloadEOLOnly");
            this.radSpeechAirDownloadEOLOnly.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.radSpeechAirDownloadEOLOnly.Name = "radSpeechAirDownloadEOLOnly";
            this.radSpeechAirDownloadEOLOnly.TabStop = true;
            this.radSpeechAirDownloadEOLOnly.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.label1.Name = "label1";
            // 
            // txtKeyword1
            // 
            resources.ApplyResources(this.txtKeyword1, "txtKeyword1");
            this.txtKeyword1.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.txtKeyword1.Name = "txtKeyword1";
            this.txtKeyword1.TextChanged += new System.EventHandler(this.txtKeyword1_TextChanged);
            // 
            // radSpeechAirDownloadKeyword1Match
            // 
            resources.ApplyResources(this.radSpeechAirDownloadKeyword1Match, "radSpeechAirDownloadKeyword1Match");
            this.radSpeechAirDownloadKeyword1Match.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.radSpeechAirDownloadKeyword1Match.Name = "radSpeechAirDownloadKeyword1Match";
            this.radSpeechAirDownloadKeyword1Match.TabStop = true;
            this.radSpeechAirDownloadKeyword1Match.UseVisualStyleBackColor = true;
            // 
            // radSpeechAirDownloadAllFiles
            // 
            resources.ApplyResources(this.radSpeechAirDownloadAllFiles, "radSpeechAirDownloadAllFiles");
            this.radSpeechAirDownloadAllFiles.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.radSpeechAirDownloadAllFiles.Name = "radSpeechAirDownloadAllFiles";
            this.radSpeechAirDownloadAllFiles.TabStop = true;
            this.radSpeechAirDownloadAllFiles.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.label4.Name = "label4";
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnHelp.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnHelp.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = false;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.ForeColor = System.Drawing.Color.FromArgb(42, 90, 125);
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // FrmSettings
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tcSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSettings";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmSettings_KeyDown);
            this.tcSettings.ResumeLayout(false);
            this.tpDownloadFolder.ResumeLayout(false);
            this.pan.ResumeLayout(false);
            this.pan.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picManualPathError)).EndInit();
            this.tpSpeechAir.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tcSettings;
        private System.Windows.Forms.TabPage tpDownloadFolder;
        private System.Windows.Forms.Panel pan;
        private System.Windows.Forms.PictureBox picManualPathError;
        private System.Windows.Forms.Label lblManualPathError;
        private System.Windows.Forms.Button btnManualPathBrowse;
        private System.Windows.Forms.TextBox txtManualPath;
        private System.Windows.Forms.Label lblDownloadManualExplanation;
        private System.Windows.Forms.RadioButton radDownloadManual;
        private System.Windows.Forms.Label lblDownloadAutoExplanation;
        private System.Windows.Forms.RadioButton radDownloadAuto;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.TabPage tpSpeechAir;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton radSpeechAirDownloadEOLOnly;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtKeyword1;
        private System.Windows.Forms.RadioButton radSpeechAirDownloadKeyword1Match;
        private System.Windows.Forms.RadioButton radSpeechAirDownloadAllFiles;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox chkSpeechAirDeleteFilesAfterDownload;
        private System.Windows.Forms.CheckBox chkSpeechAirShowSettingsPageBeforeDownload;
    }
}

using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Security.Principal;

namespace App.Downloads
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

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
            this.pbIcon = new System.Windows.Forms.PictureBox();
            this.gbxDevPlatform = new System.Windows.Forms.GroupBox();
            this.chkLaunchEmulator = new System.Windows.Forms.CheckBox();
            this.lblTarget = new System.Windows.Forms.Label();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.cmbDevPlatform = new System.Windows.Forms.ComboBox();
            this.lblDevPlatform = new System.Windows.Forms.Label();
            this.gbxXAPSource = new System.Windows.Forms.GroupBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.lblPath = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnAssociate = new System.Windows.Forms.Button();
            this.ofdXAP = new System.Windows.Forms.OpenFileDialog();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblDetails = new System.Windows.Forms.Label();
            this.lblAuthor = new System.Windows.Forms.Label();
            this.lblProduct = new System.Windows.Forms.Label();
            this.igbxOutput = new System.Windows.Forms.GroupBox();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnHideOutput = new System.Windows.Forms.Button();
            this.cbxOutput = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).BeginInit();
            this.gbxDevPlatform.SuspendLayout();
            this.gbxXAPSource.SuspendLayout();
            this.panel1.SuspendLayout();
            this.igbxOutput.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbIcon
            // 
            this.pbIcon.BackColor = System.Drawing.Color.White;
            this.pbIcon.Image = global::XAPDeployX.Properties.Resources.Logo;
            this.pbIcon.InitialImage = null;
            this.pbIcon.Location = new System.Drawing.Point(12, 12);
            this.pbIcon.Name = "pbIcon";
            this.pbIcon.Size = new System.Drawing.Size(64, 64);
            this.pbIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbIcon.TabIndex = 1;
            this.pbIcon.TabStop = false;
            // 
            // gbxDevPlatform
            // 
            this.gbxDevPlatform.Controls.Add(this.chkLaunchEmulator);
            this.gbxDevPlatform.Controls.Add(this.lblTarget);
            this.gbxDevPlatform.Controls.Add(this.btnRefresh);
            this.gbxDevPlatform.Controls.Add(this.cmbDevPlatform);
            this.gbxDevPlatform.Controls.Add(this.lblDevPlatform);
            this.gbxDevPlatform.Location = new System.Drawing.Point(12, 92);
            this.gbxDevPlatform.Name = "gbxDevPlatform";
            this.gbxDevPlatform.Size = new System.Drawing.Size(606, 115);
            this.gbxDevPlatform.TabIndex = 3;
            this.gbxDevPlatform.TabStop = false;
            this.gbxDevPlatform.Text = "Device/Platform";
            // 
            // chkLaunchEmulator
            // 
            this.chkLaunchEmulator.AutoSize = true;
            this.chkLaunchEmulator.Location = new System.Drawing.Point(96, 77);
            this.chkLaunchEmulator.Name = "chkLaunchEmulator";
            this.chkLaunchEmulator.Size = new System.Drawing.Size(326, 21);
            this.chkLaunchEmulator.TabIndex = 4;
            this.chkLaunchEmulator.Text = "Auto-launch emulator (Emulator devices/platforms)";
            this.chkLaunchEmulator.UseVisualStyleBackColor = true;
            // 
            // lblTarget
            // 
            this.lblTarget.AutoSize = true;
            this.lblTarget.Location = new System.Drawing.Point(14, 77);
            this.lblTarget.Name = "lblTarget";
            this.lblTarget.Size = new System.Drawing.Size(61, 17);
            this.lblTarget.TabIndex = 3;
            this.lblTarget.Text = "Options:";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(476, 38);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(111, 26);
            this.btnRefresh.TabIndex = 2;
            this.btnRefresh.Text = "&Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // cmbDevPlatform
            // 
            this.cmbDevPlatform.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDevPlatform.FormattingEnabled = true;
            this.cmbDevPlatform.Location = new System.Drawing.Point(96, 40);
            this.cmbDevPlatform.Name = "cmbDevPlatform";
            this.cmbDevPlatform.Size = new System.Drawing.Size(374, 24);
            this.cmbDevPlatform.TabIndex = 1;
            // 
            // lblDevPlatform
            // 
            this.lblDevPlatform.AutoSize = true;
            this.lblDevPlatform.Location = new System.Drawing.Point(14, 43);
            this.lblDevPlatform.Name = "lblDevPlatform";
            this.lblDevPlatform.Size = new System.Drawing.Size(54, 17);
            this.lblDevPlatform.TabIndex = 0;
            this.lblDevPlatform.Text = "Device:";
            // 
            // gbxXAPSource
            // 
            this.gbxXAPSource.Controls.Add(this.btnBrowse);
            this.gbxXAPSource.Controls.Add(this.txtPath);
            this.gbxXAPSource.Controls.Add(this.lblPath);
            this.gbxXAPSource.Location = new System.Drawing.Point(12, 213);
            this.gbxXAPSource.Name = "gbxXAPSource";
            this.gbxXAPSource.Size = new System.Drawing.Size(606, 79);
            this.gbxXAPSource.TabIndex = 4;
            this.gbxXAPSource.TabStop = false;
            this.gbxXAPSource.Text = "XAP Source";
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(476, 30);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(111, 26);
            this.btnBrowse.TabIndex = 3;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // txtPath
            // 
            this.txtPath.Location = new System.Drawing.Point(96, 32);
            this.txtPath.Name = "txtPath";
            this.txtPath.Size = new System.Drawing.Size(374, 22);
            this.txtPath.TabIndex = 2;
            this.txtPath.Leave += new System.EventHandler(this.txtPath_Leave);
            // 
            // lblPath
            // 
            this.lblPath.AutoSize = true;
            this.lblPath.Location = new System.Drawing.Point(14, 37);
            this.lblPath.Name = "lblPath";
            this.lblPath.Size = new System.Drawing.Size(66, 17);
            this.lblPath.TabIndex = 1;
            this.lblPath.Text = "Path:";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(388, 298);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(111, 32);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "&Deploy";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(505, 298);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(111, 32);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "&Close";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnAssociate
            // 
            this.btnAssociate.Location = new System.Drawing.Point(10, 298);
            this.btnAssociate.Name = "btnAssociate";
            this.btnAssociate.Size = new System.Drawing.Size(182, 32);
            this.btnAssociate.TabIndex = 7;
            this.btnAssociate.Text = "&Associate";
            this.btnAssociate.UseVisualStyleBackColor = true;
            this.btnAssociate.Click += new System.EventHandler(this.btnAssociate_Click);
            // 
            // ofdXAP
            // 
            this.ofdXAP.Filter = "XAP Files (*.xap)|*.xap|All Files (*.*)|*.*";
            this.ofdXAP.Title = "Select XAP Source";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.lblProduct);
            this.panel1.Controls.Add(this.lblDetails);
            this.panel1.Controls.Add(this.lblAuthor);
            this.panel1.Location = new System.Drawing.Point(1, -2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(629, 88);
            this.panel1.TabIndex = 8;
            // 
            // lblDetails
            // 
            this.lblDetails.AutoEllipsis = true;
            this.lblDetails.BackColor = System.Drawing.Color.Transparent;
            this.lblDetails.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDetails.Location = new System.Drawing.Point(92, 43);
            this.lblDetails.Name = "lblDetails";
            this.lblDetails.Size = new System.Drawing.Size(523, 35);
            this.lblDetails.TabIndex = 12;
            // 
            // lblAuthor
            // 
            this.lblAuthor.AutoEllipsis = true;
            this.lblAuthor.BackColor = System.Drawing.Color.Transparent;
            this.lblAuthor.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAuthor.Location = new System.Drawing.Point(92, 18);
            this.lblAuthor.Name = "lblAuthor";
            this.lblAuthor.Size = new System.Drawing.Size(524, 23);
            this.lblAuthor.TabIndex = 9;
            // 
            // lblProduct
            // 
            this.lblProduct.AutoEllipsis = true;
            this.lblProduct.BackColor = System.Drawing.Color.White;
            this.lblProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblProduct.Location = new System.Drawing.Point(81, 18);
            this.lblProduct.Name = "lblProduct";
            this.lblProduct.Size = new System.Drawing.Size(534, 60);
            this.lblProduct.TabIndex = 11;
            this.lblProduct.Text = "XAPDeployX 0.6";
            this.lblProduct.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // igbxOutput
            // 
            this.igbxOutput.Controls.Add(this.btnClear);
            this.igbxOutput.Controls.Add(this.btnHideOutput);
            this.igbxOutput.Controls.Add(this.cbxOutput);
            this.igbxOutput.Location = new System.Drawing.Point(12, 92);
            this.igbxOutput.Name = "igbxOutput";
            this.igbxOutput.Size = new System.Drawing.Size(606, 200);
            this.igbxOutput.TabIndex = 9;
            this.igbxOutput.TabStop = false;
            this.igbxOutput.Text = "Output";
            this.igbxOutput.Visible = false;
            // 
            // btnClear
            // 
            this.btnClear.Location = new System.Drawing.Point(359, 11);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(111, 32);
            this.btnClear.TabIndex = 12;
            this.btnClear.Text = "&Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // btnHideOutput
            // 
            this.btnHideOutput.Location = new System.Drawing.Point(476, 11);
            this.btnHideOutput.Name = "btnHideOutput";
            this.btnHideOutput.Size = new System.Drawing.Size(111, 32);
            this.btnHideOutput.TabIndex = 11;
            this.btnHideOutput.Text = "&Back";
            this.btnHideOutput.UseVisualStyleBackColor = true;
            this.btnHideOutput.Click += new System.EventHandler(this.btnHideOutput_Click);
            // 
            // cbxOutput
            // 
            this.cbxOutput.Location = new System.Drawing.Point(17, 49);
            this.cbxOutput.Multiline = true;
            this.cbxOutput.Name = "cbxOutput";
            this.cbxOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.cbxOutput.Size = new System.Drawing.Size(570, 145);
            this.cbxOutput.TabIndex = 10;
            // 
            // form
            // 
            this.AcceptButton = this.btnOK;
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(630, 348);
            this.Controls.Add(this.igbxOutput);
            this.Controls.Add(this.btnAssociate);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.gbxXAPSource);
            this.Controls.Add(this.gbxDevPlatform);
            this.Controls.Add(this.pbIcon);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "form";
            this.Text = "XAPDeployX 0.6";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.form_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.form_DragEnter);
            ((System.ComponentModel.ISupportInitialize)(this.pbIcon)).EndInit();
            this.gbxDevPlatform.ResumeLayout(false);
            this.gbxDevPlatform.PerformLayout();
            this.gbxXAPSource.ResumeLayout(false);
            this.gbxXAPSource.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.igbxOutput.ResumeLayout(false);
            this.igbxOutput.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private PictureBox pbIcon;
        private GroupBox gbxDevPlatform;
        private ComboBox cmbDevPlatform;
        private Label lblDevPlatform;
        private Button btnRefresh;
        private GroupBox gbxXAPSource;
        private Button btnOK;
        private Button btnCancel;
        private Button btnAssociate;
        private Label lblTarget;
        private OpenFileDialog ofdXAP;
        private Panel panel1;
        private Label lblAuthor;
        private Label lblDetails;
        private Label lblProduct;
        private Button btnBrowse;
        private TextBox txtPath;
        private Label lblPath;
        private CheckBox chkLaunchEmulator;
        private GroupBox igbxOutput;
        private TextBox cbxOutput;
        private Button btnClear;
        private Button btnHideOutput;
    }
}

namespace cmInstaller
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.FormControlsToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.uxSchemaDiff = new System.Windows.Forms.Label();
            this.uxUpdates = new System.Windows.Forms.Label();
            this.uxInstallerFolder = new System.Windows.Forms.Label();
            this.uxSelectInstallerFolder = new System.Windows.Forms.FolderBrowserDialog();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.panel5 = new System.Windows.Forms.Panel();
            this.uxConfigureSystem = new System.Windows.Forms.Button();
            this.uxProgress = new System.Windows.Forms.ProgressBar();
            this.panel11 = new System.Windows.Forms.Panel();
            this.label10 = new System.Windows.Forms.Label();
            this.uxInstallerList = new System.Windows.Forms.ComboBox();
            this.label19 = new System.Windows.Forms.Label();
            this.uxUpgradeInstanceNameControls = new System.Windows.Forms.Panel();
            this.uxUpgradeInstanceList = new System.Windows.Forms.ListBox();
            this.label18 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.uxStatus = new System.Windows.Forms.Label();
            this.uxCopyFilesDescription = new System.Windows.Forms.Label();
            this.panel10 = new System.Windows.Forms.Panel();
            this.label27 = new System.Windows.Forms.Label();
            this.uxSelectNewInstance = new System.Windows.Forms.RadioButton();
            this.uxSelectUpgradeInstance = new System.Windows.Forms.RadioButton();
            this.uxExtractFiles = new System.Windows.Forms.Button();
            this.uxNewInstanceNameControls = new System.Windows.Forms.Panel();
            this.uxUseDefaultInstance = new System.Windows.Forms.CheckBox();
            this.uxNewInstance = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.panel5.SuspendLayout();
            this.panel11.SuspendLayout();
            this.uxUpgradeInstanceNameControls.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel10.SuspendLayout();
            this.uxNewInstanceNameControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxSchemaDiff
            // 
            this.uxSchemaDiff.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.uxSchemaDiff.AutoSize = true;
            this.uxSchemaDiff.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxSchemaDiff.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uxSchemaDiff.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.uxSchemaDiff.Location = new System.Drawing.Point(198, 45);
            this.uxSchemaDiff.Name = "uxSchemaDiff";
            this.uxSchemaDiff.Size = new System.Drawing.Size(118, 13);
            this.uxSchemaDiff.TabIndex = 92;
            this.uxSchemaDiff.Text = "Execute cmSchemaDiff";
            this.FormControlsToolTip.SetToolTip(this.uxSchemaDiff, "Click here to run the cmSchemaDiff from this version without fully extracting or installing Crash Magic");
            this.uxSchemaDiff.Click += new System.EventHandler(this.uxSchemaDiff_Click);
            // 
            // uxUpdates
            // 
            this.uxUpdates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.uxUpdates.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uxUpdates.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uxUpdates.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.uxUpdates.Location = new System.Drawing.Point(238, 5);
            this.uxUpdates.Name = "uxUpdates";
            this.uxUpdates.Size = new System.Drawing.Size(78, 13);
            this.uxUpdates.TabIndex = 90;
            this.uxUpdates.Text = "Latest versions";
            this.FormControlsToolTip.SetToolTip(this.uxUpdates, "Click here to select and download the current or past versions of Crash Magic");
            this.uxUpdates.Click += new System.EventHandler(this.uxVersions_Click);
            // 
            // uxInstallerFolder
            // 
            this.uxInstallerFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.uxInstallerFolder.AutoSize = true;
            this.uxInstallerFolder.Location = new System.Drawing.Point(11, 80);
            this.uxInstallerFolder.Name = "uxInstallerFolder";
            this.uxInstallerFolder.Size = new System.Drawing.Size(71, 13);
            this.uxInstallerFolder.TabIndex = 79;
            this.uxInstallerFolder.Text = "installer folder";
            this.uxInstallerFolder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.FormControlsToolTip.SetToolTip(this.uxInstallerFolder, "Click here to change the default installer packages folder");
            this.uxInstallerFolder.TextChanged += new System.EventHandler(this.uxInstallerFolder_TextChanged);
            this.uxInstallerFolder.Click += new System.EventHandler(this.uxInstallerFolder_Click);
            // 
            // uxSelectInstallerFolder
            // 
            this.uxSelectInstallerFolder.Description = "Select the folder that contains Crash Magic Online installers";
            this.uxSelectInstallerFolder.RootFolder = System.Environment.SpecialFolder.CommonApplicationData;
            this.uxSelectInstallerFolder.ShowNewFolderButton = false;
            // 
            // richTextBox1
            // 
            this.richTextBox1.Location = new System.Drawing.Point(5, 5);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.richTextBox1.Size = new System.Drawing.Size(360, 64);
            this.richTextBox1.TabIndex = 82;
            this.richTextBox1.Text = resources.GetString("richTextBox1.Text");
            // 
            // panel5
            // 
            this.panel5.BackColor = System.Drawing.Color.PaleGreen;
            this.panel5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel5.Controls.Add(this.uxConfigureSystem);
            this.panel5.Controls.Add(this.uxProgress);
            this.panel5.Controls.Add(this.panel11);
            this.panel5.Controls.Add(this.richTextBox1);
            this.panel5.Controls.Add(this.uxUpgradeInstanceNameControls);
            this.panel5.Controls.Add(this.panel3);
            this.panel5.Controls.Add(this.uxCopyFilesDescription);
            this.panel5.Controls.Add(this.panel10);
            this.panel5.Controls.Add(this.uxExtractFiles);
            this.panel5.Controls.Add(this.uxNewInstanceNameControls);
            this.panel5.Controls.Add(this.label16);
            this.panel5.Location = new System.Drawing.Point(3, 4);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(372, 558);
            this.panel5.TabIndex = 81;
            // 
            // uxConfigureSystem
            // 
            this.uxConfigureSystem.Location = new System.Drawing.Point(63, 462);
            this.uxConfigureSystem.Name = "uxConfigureSystem";
            this.uxConfigureSystem.Size = new System.Drawing.Size(238, 23);
            this.uxConfigureSystem.TabIndex = 94;
            this.uxConfigureSystem.Text = "5. Configure system for selected instance ...";
            this.uxConfigureSystem.UseVisualStyleBackColor = true;
            this.uxConfigureSystem.Click += new System.EventHandler(this.uxConfigureSystem_Click);
            // 
            // uxProgress
            // 
            this.uxProgress.Location = new System.Drawing.Point(38, 528);
            this.uxProgress.Name = "uxProgress";
            this.uxProgress.Size = new System.Drawing.Size(275, 17);
            this.uxProgress.TabIndex = 81;
            // 
            // panel11
            // 
            this.panel11.Controls.Add(this.label10);
            this.panel11.Controls.Add(this.uxInstallerFolder);
            this.panel11.Controls.Add(this.uxInstallerList);
            this.panel11.Controls.Add(this.uxSchemaDiff);
            this.panel11.Controls.Add(this.label19);
            this.panel11.Controls.Add(this.uxUpdates);
            this.panel11.Location = new System.Drawing.Point(22, 90);
            this.panel11.Name = "panel11";
            this.panel11.Size = new System.Drawing.Size(326, 100);
            this.panel11.TabIndex = 93;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(3, 5);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(126, 13);
            this.label10.TabIndex = 78;
            this.label10.Text = "1, Select install package:";
            // 
            // uxInstallerList
            // 
            this.uxInstallerList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uxInstallerList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxInstallerList.FormattingEnabled = true;
            this.uxInstallerList.Location = new System.Drawing.Point(12, 21);
            this.uxInstallerList.Name = "uxInstallerList";
            this.uxInstallerList.Size = new System.Drawing.Size(304, 21);
            this.uxInstallerList.TabIndex = 80;
            this.uxInstallerList.DropDown += new System.EventHandler(this.uxInstallerList_DropDown);
            this.uxInstallerList.SelectedValueChanged += new System.EventHandler(this.uxInstallerList_SelectedValueChanged);
            // 
            // label19
            // 
            this.label19.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(3, 64);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(169, 13);
            this.label19.TabIndex = 88;
            this.label19.Text = "Installer package source directory:";
            // 
            // uxUpgradeInstanceNameControls
            // 
            this.uxUpgradeInstanceNameControls.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.uxUpgradeInstanceNameControls.Controls.Add(this.uxUpgradeInstanceList);
            this.uxUpgradeInstanceNameControls.Controls.Add(this.label18);
            this.uxUpgradeInstanceNameControls.Location = new System.Drawing.Point(20, 255);
            this.uxUpgradeInstanceNameControls.Name = "uxUpgradeInstanceNameControls";
            this.uxUpgradeInstanceNameControls.Size = new System.Drawing.Size(325, 137);
            this.uxUpgradeInstanceNameControls.TabIndex = 87;
            this.uxUpgradeInstanceNameControls.Visible = false;
            // 
            // uxUpgradeInstanceList
            // 
            this.uxUpgradeInstanceList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.uxUpgradeInstanceList.FormattingEnabled = true;
            this.uxUpgradeInstanceList.Location = new System.Drawing.Point(15, 28);
            this.uxUpgradeInstanceList.Name = "uxUpgradeInstanceList";
            this.uxUpgradeInstanceList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.uxUpgradeInstanceList.Size = new System.Drawing.Size(192, 95);
            this.uxUpgradeInstanceList.TabIndex = 86;
            this.uxUpgradeInstanceList.SelectedValueChanged += new System.EventHandler(this.uxInstallerList_SelectedValueChanged);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(7, 8);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(160, 13);
            this.label18.TabIndex = 85;
            this.label18.Text = "3. Select instance(s) to upgrade:";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.uxStatus);
            this.panel3.Location = new System.Drawing.Point(7, 499);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(354, 23);
            this.panel3.TabIndex = 80;
            this.panel3.Paint += new System.Windows.Forms.PaintEventHandler(this.panel3_Paint);
            // 
            // uxStatus
            // 
            this.uxStatus.AutoSize = true;
            this.uxStatus.Location = new System.Drawing.Point(7, 5);
            this.uxStatus.Name = "uxStatus";
            this.uxStatus.Size = new System.Drawing.Size(38, 13);
            this.uxStatus.TabIndex = 0;
            this.uxStatus.Text = "Ready";
            // 
            // uxCopyFilesDescription
            // 
            this.uxCopyFilesDescription.Location = new System.Drawing.Point(22, 398);
            this.uxCopyFilesDescription.Name = "uxCopyFilesDescription";
            this.uxCopyFilesDescription.Size = new System.Drawing.Size(326, 34);
            this.uxCopyFilesDescription.TabIndex = 91;
            this.uxCopyFilesDescription.Text = "Upgrade existing (v4.8.8.8) instance of Crash Magic named 'cmoAlpha' to v4.8.8.9";
            this.uxCopyFilesDescription.Click += new System.EventHandler(this.uxCopyFilesDescription_Click);
            // 
            // panel10
            // 
            this.panel10.Controls.Add(this.label27);
            this.panel10.Controls.Add(this.uxSelectNewInstance);
            this.panel10.Controls.Add(this.uxSelectUpgradeInstance);
            this.panel10.Location = new System.Drawing.Point(22, 199);
            this.panel10.Name = "panel10";
            this.panel10.Size = new System.Drawing.Size(326, 50);
            this.panel10.TabIndex = 79;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(3, 5);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(104, 13);
            this.label27.TabIndex = 79;
            this.label27.Text = "2. Select install type:";
            // 
            // uxSelectNewInstance
            // 
            this.uxSelectNewInstance.AutoSize = true;
            this.uxSelectNewInstance.Checked = true;
            this.uxSelectNewInstance.Location = new System.Drawing.Point(56, 26);
            this.uxSelectNewInstance.Name = "uxSelectNewInstance";
            this.uxSelectNewInstance.Size = new System.Drawing.Size(90, 17);
            this.uxSelectNewInstance.TabIndex = 77;
            this.uxSelectNewInstance.TabStop = true;
            this.uxSelectNewInstance.Text = "New instance";
            this.uxSelectNewInstance.UseVisualStyleBackColor = true;
            this.uxSelectNewInstance.CheckedChanged += new System.EventHandler(this.InstallUpgradeChanged);
            // 
            // uxSelectUpgradeInstance
            // 
            this.uxSelectUpgradeInstance.AutoSize = true;
            this.uxSelectUpgradeInstance.Location = new System.Drawing.Point(157, 26);
            this.uxSelectUpgradeInstance.Name = "uxSelectUpgradeInstance";
            this.uxSelectUpgradeInstance.Size = new System.Drawing.Size(109, 17);
            this.uxSelectUpgradeInstance.TabIndex = 78;
            this.uxSelectUpgradeInstance.Text = "Upgrade instance";
            this.uxSelectUpgradeInstance.UseVisualStyleBackColor = true;
            this.uxSelectUpgradeInstance.CheckedChanged += new System.EventHandler(this.InstallUpgradeChanged);
            // 
            // uxExtractFiles
            // 
            this.uxExtractFiles.Location = new System.Drawing.Point(63, 433);
            this.uxExtractFiles.Name = "uxExtractFiles";
            this.uxExtractFiles.Size = new System.Drawing.Size(238, 23);
            this.uxExtractFiles.TabIndex = 89;
            this.uxExtractFiles.Text = "4. Extract and install files ...";
            this.uxExtractFiles.UseVisualStyleBackColor = true;
            this.uxExtractFiles.Click += new System.EventHandler(this.uxExtractFiles_Click);
            // 
            // uxNewInstanceNameControls
            // 
            this.uxNewInstanceNameControls.Controls.Add(this.uxUseDefaultInstance);
            this.uxNewInstanceNameControls.Controls.Add(this.uxNewInstance);
            this.uxNewInstanceNameControls.Controls.Add(this.label17);
            this.uxNewInstanceNameControls.Location = new System.Drawing.Point(22, 259);
            this.uxNewInstanceNameControls.Name = "uxNewInstanceNameControls";
            this.uxNewInstanceNameControls.Size = new System.Drawing.Size(326, 71);
            this.uxNewInstanceNameControls.TabIndex = 86;
            // 
            // uxUseDefaultInstance
            // 
            this.uxUseDefaultInstance.AutoSize = true;
            this.uxUseDefaultInstance.Checked = true;
            this.uxUseDefaultInstance.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxUseDefaultInstance.Location = new System.Drawing.Point(16, 22);
            this.uxUseDefaultInstance.Name = "uxUseDefaultInstance";
            this.uxUseDefaultInstance.Size = new System.Drawing.Size(80, 17);
            this.uxUseDefaultInstance.TabIndex = 85;
            this.uxUseDefaultInstance.Text = "Use default";
            this.uxUseDefaultInstance.UseVisualStyleBackColor = true;
            this.uxUseDefaultInstance.CheckedChanged += new System.EventHandler(this.uxUseDefaultInstance_CheckedChanged);
            // 
            // uxNewInstance
            // 
            this.uxNewInstance.Location = new System.Drawing.Point(16, 41);
            this.uxNewInstance.Name = "uxNewInstance";
            this.uxNewInstance.Size = new System.Drawing.Size(192, 20);
            this.uxNewInstance.TabIndex = 83;
            this.uxNewInstance.Visible = false;
            this.uxNewInstance.TextChanged += new System.EventHandler(this.uxNewInstance_TextChanged);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(4, 5);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(152, 13);
            this.label17.TabIndex = 84;
            this.label17.Text = "3. Specify new instance name:";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Cursor = System.Windows.Forms.Cursors.Default;
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label16.Location = new System.Drawing.Point(135, 74);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(111, 13);
            this.label16.TabIndex = 81;
            this.label16.Text = "Install - Copy Files";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(378, 565);
            this.Controls.Add(this.panel5);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "Crash Magic Installer";
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.panel5.ResumeLayout(false);
            this.panel5.PerformLayout();
            this.panel11.ResumeLayout(false);
            this.panel11.PerformLayout();
            this.uxUpgradeInstanceNameControls.ResumeLayout(false);
            this.uxUpgradeInstanceNameControls.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel10.ResumeLayout(false);
            this.panel10.PerformLayout();
            this.uxNewInstanceNameControls.ResumeLayout(false);
            this.uxNewInstanceNameControls.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.ToolTip FormControlsToolTip;
        private System.Windows.Forms.FolderBrowserDialog uxSelectInstallerFolder;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.Label uxSchemaDiff;
        private System.Windows.Forms.Label uxCopyFilesDescription;
        private System.Windows.Forms.Panel panel10;
        private System.Windows.Forms.RadioButton uxSelectNewInstance;
        private System.Windows.Forms.RadioButton uxSelectUpgradeInstance;
        private System.Windows.Forms.Label uxUpdates;
        private System.Windows.Forms.Button uxExtractFiles;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Panel uxUpgradeInstanceNameControls;
        private System.Windows.Forms.ListBox uxUpgradeInstanceList;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Panel uxNewInstanceNameControls;
        private System.Windows.Forms.CheckBox uxUseDefaultInstance;
        private System.Windows.Forms.TextBox uxNewInstance;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.ComboBox uxInstallerList;
        private System.Windows.Forms.Label uxInstallerFolder;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.ProgressBar uxProgress;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label uxStatus;
        private System.Windows.Forms.Panel panel11;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Button uxConfigureSystem;
    }
}

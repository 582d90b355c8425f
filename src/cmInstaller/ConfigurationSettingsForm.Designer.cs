namespace cmInstaller
{
    partial class ConfigurationSettingsForm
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
            this.uxInstanceName = new System.Windows.Forms.Label();
            this.uxStatusList = new System.Windows.Forms.ListBox();
            this.uxCreateUser = new System.Windows.Forms.Button();
            this.uxConfigureIis = new System.Windows.Forms.Button();
            this.uxClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uxInstanceName
            // 
            this.uxInstanceName.AutoSize = true;
            this.uxInstanceName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uxInstanceName.Location = new System.Drawing.Point(7, 9);
            this.uxInstanceName.Name = "uxInstanceName";
            this.uxInstanceName.Size = new System.Drawing.Size(55, 13);
            this.uxInstanceName.TabIndex = 0;
            this.uxInstanceName.Text = "instance";
            // 
            // uxStatusList
            // 
            this.uxStatusList.FormattingEnabled = true;
            this.uxStatusList.HorizontalScrollbar = true;
            this.uxStatusList.Location = new System.Drawing.Point(7, 30);
            this.uxStatusList.Name = "uxStatusList";
            this.uxStatusList.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.uxStatusList.Size = new System.Drawing.Size(470, 290);
            this.uxStatusList.TabIndex = 1;
            // 
            // uxCreateUser
            // 
            this.uxCreateUser.Location = new System.Drawing.Point(7, 330);
            this.uxCreateUser.Name = "uxCreateUser";
            this.uxCreateUser.Size = new System.Drawing.Size(140, 23);
            this.uxCreateUser.TabIndex = 2;
            this.uxCreateUser.Text = "Create user and group";
            this.uxCreateUser.UseVisualStyleBackColor = true;
            this.uxCreateUser.Click += new System.EventHandler(this.uxCreateUser_Click);
            // 
            // uxConfigureIis
            // 
            this.uxConfigureIis.Location = new System.Drawing.Point(153, 330);
            this.uxConfigureIis.Name = "uxConfigureIis";
            this.uxConfigureIis.Size = new System.Drawing.Size(140, 23);
            this.uxConfigureIis.TabIndex = 3;
            this.uxConfigureIis.Text = "Configure IIS";
            this.uxConfigureIis.UseVisualStyleBackColor = true;
            this.uxConfigureIis.Click += new System.EventHandler(this.uxConfigureIis_Click);
            // 
            // uxClose
            // 
            this.uxClose.Location = new System.Drawing.Point(402, 330);
            this.uxClose.Name = "uxClose";
            this.uxClose.Size = new System.Drawing.Size(75, 23);
            this.uxClose.TabIndex = 4;
            this.uxClose.Text = "Close";
            this.uxClose.UseVisualStyleBackColor = true;
            this.uxClose.Click += new System.EventHandler(this.uxClose_Click);
            // 
            // ConfigurationSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 361);
            this.Controls.Add(this.uxClose);
            this.Controls.Add(this.uxConfigureIis);
            this.Controls.Add(this.uxCreateUser);
            this.Controls.Add(this.uxStatusList);
            this.Controls.Add(this.uxInstanceName);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigurationSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Configure system";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label uxInstanceName;
        private System.Windows.Forms.ListBox uxStatusList;
        private System.Windows.Forms.Button uxCreateUser;
        private System.Windows.Forms.Button uxConfigureIis;
        private System.Windows.Forms.Button uxClose;
    }
}

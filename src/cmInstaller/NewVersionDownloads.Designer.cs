namespace cmInstaller
{
    partial class NewVersionDownloads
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
            this.uxAddVersion = new System.Windows.Forms.Button();
            this.uxDone = new System.Windows.Forms.Button();
            this.uxVersionList = new System.Windows.Forms.ListBox();
            this.uxProgressBar = new System.Windows.Forms.ProgressBar();
            this.uxCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uxAddVersion
            // 
            this.uxAddVersion.Location = new System.Drawing.Point(7, 330);
            this.uxAddVersion.Name = "uxAddVersion";
            this.uxAddVersion.Size = new System.Drawing.Size(75, 23);
            this.uxAddVersion.TabIndex = 0;
            this.uxAddVersion.Text = "Download";
            this.uxAddVersion.UseVisualStyleBackColor = true;
            this.uxAddVersion.Click += new System.EventHandler(this.uxAddVersion_Click);
            // 
            // uxDone
            // 
            this.uxDone.Location = new System.Drawing.Point(194, 330);
            this.uxDone.Name = "uxDone";
            this.uxDone.Size = new System.Drawing.Size(58, 23);
            this.uxDone.TabIndex = 1;
            this.uxDone.Text = "Done";
            this.uxDone.UseVisualStyleBackColor = true;
            this.uxDone.Click += new System.EventHandler(this.uxDone_Click);
            // 
            // uxVersionList
            // 
            this.uxVersionList.FormattingEnabled = true;
            this.uxVersionList.Location = new System.Drawing.Point(7, 12);
            this.uxVersionList.Name = "uxVersionList";
            this.uxVersionList.Size = new System.Drawing.Size(245, 290);
            this.uxVersionList.TabIndex = 2;
            // 
            // uxProgressBar
            // 
            this.uxProgressBar.Location = new System.Drawing.Point(7, 314);
            this.uxProgressBar.Name = "uxProgressBar";
            this.uxProgressBar.Size = new System.Drawing.Size(245, 10);
            this.uxProgressBar.TabIndex = 3;
            // 
            // uxCancel
            // 
            this.uxCancel.Location = new System.Drawing.Point(88, 330);
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.Size = new System.Drawing.Size(100, 23);
            this.uxCancel.TabIndex = 4;
            this.uxCancel.Text = "Cancel download";
            this.uxCancel.UseVisualStyleBackColor = true;
            this.uxCancel.Click += new System.EventHandler(this.uxCancel_Click);
            // 
            // NewVersionDownloads
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(264, 361);
            this.ControlBox = false;
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxProgressBar);
            this.Controls.Add(this.uxVersionList);
            this.Controls.Add(this.uxDone);
            this.Controls.Add(this.uxAddVersion);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(280, 400);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(280, 400);
            this.Name = "NewVersionDownloads";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Available Crash Magic  Versions";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button uxAddVersion;
        private System.Windows.Forms.Button uxDone;
        private System.Windows.Forms.ListBox uxVersionList;
        private System.Windows.Forms.ProgressBar uxProgressBar;
        private System.Windows.Forms.Button uxCancel;
    }
}

namespace VelvoMex.Windows
{
    partial class PdInput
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
            this.uxPrompt = new System.Windows.Forms.Label();
            this.uxValue = new System.Windows.Forms.TextBox();
            this.uxOk = new System.Windows.Forms.Button();
            this.uxCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // uxPrompt
            // 
            this.uxPrompt.AutoSize = true;
            this.uxPrompt.Location = new System.Drawing.Point(12, 12);
            this.uxPrompt.Name = "uxPrompt";
            this.uxPrompt.Size = new System.Drawing.Size(40, 13);
            this.uxPrompt.TabIndex = 0;
            this.uxPrompt.Text = "Prompt";
            // 
            // uxValue
            // 
            this.uxValue.Location = new System.Drawing.Point(15, 45);
            this.uxValue.Name = "uxValue";
            this.uxValue.Size = new System.Drawing.Size(309, 20);
            this.uxValue.TabIndex = 1;
            // 
            // uxOk
            // 
            this.uxOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uxOk.Location = new System.Drawing.Point(343, 12);
            this.uxOk.Name = "uxOk";
            this.uxOk.Size = new System.Drawing.Size(75, 23);
            this.uxOk.TabIndex = 2;
            this.uxOk.Text = "O&k";
            this.uxOk.UseVisualStyleBackColor = true;
            // 
            // uxCancel
            // 
            this.uxCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uxCancel.Location = new System.Drawing.Point(343, 43);
            this.uxCancel.Name = "uxCancel";
            this.uxCancel.Size = new System.Drawing.Size(75, 23);
            this.uxCancel.TabIndex = 3;
            this.uxCancel.Text = "&Cancel";
            this.uxCancel.UseVisualStyleBackColor = true;
            // 
            // PdInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(439, 90);
            this.Controls.Add(this.uxCancel);
            this.Controls.Add(this.uxOk);
            this.Controls.Add(this.uxValue);
            this.Controls.Add(this.uxPrompt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PdInput";
            this.Text = "pdInput";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label uxPrompt;
        private System.Windows.Forms.TextBox uxValue;
        private System.Windows.Forms.Button uxOk;
        private System.Windows.Forms.Button uxCancel;
    }
}

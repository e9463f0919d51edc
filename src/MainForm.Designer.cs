namespace SlimOfficeLoader
{
    partial class MainForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SlimOfficeLoader.MainForm));
            this.remotePathTextBox = new System.Windows.Forms.TextBox();
            this.localPathTextBox = new System.Windows.Forms.TextBox();
            this.remoteBrowseButton = new System.Windows.Forms.Button();
            this.localBrowseButton = new System.Windows.Forms.Button();
            this.BTNSlimOffice = new System.Windows.Forms.Button();
            this.BTNSavePath = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // remotePathTextBox
            // 
            this.remotePathTextBox.Location = new System.Drawing.Point(12, 21);
            this.remotePathTextBox.Name = "remotePathTextBox";
            this.remotePathTextBox.Size = new System.Drawing.Size(411, 20);
            this.remotePathTextBox.TabIndex = 0;
            // 
            // localPathTextBox
            // 
            this.localPathTextBox.Location = new System.Drawing.Point(12, 56);
            this.localPathTextBox.Name = "localPathTextBox";
            this.localPathTextBox.Size = new System.Drawing.Size(411, 20);
            this.localPathTextBox.TabIndex = 1;
            // 
            // remoteBrowseButton
            // 
            this.remoteBrowseButton.Location = new System.Drawing.Point(429, 21);
            this.remoteBrowseButton.Name = "remoteBrowseButton";
            this.remoteBrowseButton.Size = new System.Drawing.Size(46, 23);
            this.remoteBrowseButton.TabIndex = 3;
            this.remoteBrowseButton.Text = "...";
            this.remoteBrowseButton.UseVisualStyleBackColor = true;
            this.remoteBrowseButton.Click += new System.EventHandler(this.remoteBrowseButton_Click);
            // 
            // localBrowseButton
            // 
            this.localBrowseButton.Location = new System.Drawing.Point(429, 56);
            this.localBrowseButton.Name = "localBrowseButton";
            this.localBrowseButton.Size = new System.Drawing.Size(46, 23);
            this.localBrowseButton.TabIndex = 4;
            this.localBrowseButton.Text = "...";
            this.localBrowseButton.UseVisualStyleBackColor = true;
            this.localBrowseButton.Click += new System.EventHandler(this.localBrowseButton_Click);
            // 
            // BTNSlimOffice
            // 
            this.BTNSlimOffice.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(191)))), ((int)(((byte)(0)))));
            this.BTNSlimOffice.Location = new System.Drawing.Point(287, 172);
            this.BTNSlimOffice.Name = "BTNSlimOffice";
            this.BTNSlimOffice.Size = new System.Drawing.Size(188, 44);
            this.BTNSlimOffice.TabIndex = 5;
            this.BTNSlimOffice.Text = "Spusť SlimOffice";
            this.BTNSlimOffice.UseVisualStyleBackColor = false;
            this.BTNSlimOffice.Click += new System.EventHandler(this.BTNSlimOffice_Click);
            // 
            // BTNSavePath
            // 
            this.BTNSavePath.BackColor = System.Drawing.SystemColors.ControlDark;
            this.BTNSavePath.Location = new System.Drawing.Point(12, 82);
            this.BTNSavePath.Name = "BTNSavePath";
            this.BTNSavePath.Size = new System.Drawing.Size(411, 23);
            this.BTNSavePath.TabIndex = 6;
            this.BTNSavePath.Text = "Ulož cesty";
            this.BTNSavePath.UseVisualStyleBackColor = false;
            this.BTNSavePath.Click += new System.EventHandler(this.BTNSavePath_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 5);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(85, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Zdrojová složka:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Cílová složka:";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(487, 228);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.BTNSavePath);
            this.Controls.Add(this.BTNSlimOffice);
            this.Controls.Add(this.localBrowseButton);
            this.Controls.Add(this.remoteBrowseButton);
            this.Controls.Add(this.localPathTextBox);
            this.Controls.Add(this.remotePathTextBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "SlimOfficeLoader";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox remotePathTextBox;
        private System.Windows.Forms.TextBox localPathTextBox;
        private System.Windows.Forms.Button remoteBrowseButton;
        private System.Windows.Forms.Button localBrowseButton;
        private System.Windows.Forms.Button BTNSlimOffice;
        private System.Windows.Forms.Button BTNSavePath;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
    }
}

namespace Binding_RadioLinkTest_Form
{
    partial class RadioLinkForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RadioLinkForm));
            this.grid = new System.Windows.Forms.DataGridView();
            this.txtStatus = new System.Windows.Forms.TextBox();
            this.bpStart = new System.Windows.Forms.Button();
            this.bpStop = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.bpExport = new System.Windows.Forms.Button();
            this.textTXRX = new System.Windows.Forms.TextBox();
            this.labelTXRX = new System.Windows.Forms.Label();
            this.labelPayload = new System.Windows.Forms.Label();
            this.textPayload = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.DisplayedCells;
            this.grid.BackgroundColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.grid.Cursor = System.Windows.Forms.Cursors.Default;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grid.DefaultCellStyle = dataGridViewCellStyle2;
            this.grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.grid.Location = new System.Drawing.Point(12, 12);
            this.grid.Name = "grid";
            this.grid.ReadOnly = true;
            this.grid.RowHeadersVisible = false;
            this.grid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.grid.Size = new System.Drawing.Size(495, 400);
            this.grid.TabIndex = 0;
            // 
            // txtStatus
            // 
            this.txtStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.txtStatus.Enabled = false;
            this.txtStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtStatus.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.txtStatus.Location = new System.Drawing.Point(395, 459);
            this.txtStatus.Name = "txtStatus";
            this.txtStatus.ReadOnly = true;
            this.txtStatus.Size = new System.Drawing.Size(112, 20);
            this.txtStatus.TabIndex = 1;
            this.txtStatus.Text = "Stopped";
            this.txtStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // bpStart
            // 
            this.bpStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bpStart.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.bpStart.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.bpStart.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(242)))), ((int)(((byte)(252)))));
            this.bpStart.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bpStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.bpStart.Location = new System.Drawing.Point(14, 455);
            this.bpStart.Name = "bpStart";
            this.bpStart.Size = new System.Drawing.Size(75, 23);
            this.bpStart.TabIndex = 5;
            this.bpStart.Text = "Start";
            this.bpStart.UseVisualStyleBackColor = false;
            this.bpStart.Click += new System.EventHandler(this.bpStart_Click);
            // 
            // bpStop
            // 
            this.bpStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bpStop.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.bpStop.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(242)))), ((int)(((byte)(252)))));
            this.bpStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bpStop.Location = new System.Drawing.Point(124, 455);
            this.bpStop.Name = "bpStop";
            this.bpStop.Size = new System.Drawing.Size(75, 23);
            this.bpStop.TabIndex = 6;
            this.bpStop.Text = "Stop";
            this.bpStop.UseVisualStyleBackColor = false;
            this.bpStop.Click += new System.EventHandler(this.bpStop_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelStatus.ForeColor = System.Drawing.SystemColors.Highlight;
            this.labelStatus.Location = new System.Drawing.Point(354, 457);
            this.labelStatus.Margin = new System.Windows.Forms.Padding(3);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(40, 25);
            this.labelStatus.TabIndex = 7;
            this.labelStatus.Text = "status";
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // bpExport
            // 
            this.bpExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.bpExport.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.bpExport.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(242)))), ((int)(((byte)(252)))));
            this.bpExport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bpExport.Location = new System.Drawing.Point(240, 456);
            this.bpExport.Name = "bpExport";
            this.bpExport.Size = new System.Drawing.Size(75, 23);
            this.bpExport.TabIndex = 6;
            this.bpExport.Text = "Export";
            this.bpExport.UseVisualStyleBackColor = false;
            this.bpExport.Click += new System.EventHandler(this.bpExport_Click);
            // 
            // textTXRX
            // 
            this.textTXRX.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.textTXRX.Enabled = false;
            this.textTXRX.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textTXRX.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.textTXRX.Location = new System.Drawing.Point(395, 418);
            this.textTXRX.Name = "textTXRX";
            this.textTXRX.ReadOnly = true;
            this.textTXRX.Size = new System.Drawing.Size(112, 20);
            this.textTXRX.TabIndex = 9;
            this.textTXRX.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // labelTXRX
            // 
            this.labelTXRX.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelTXRX.ForeColor = System.Drawing.SystemColors.Highlight;
            this.labelTXRX.Location = new System.Drawing.Point(315, 416);
            this.labelTXRX.Margin = new System.Windows.Forms.Padding(3);
            this.labelTXRX.Name = "labelTXRX";
            this.labelTXRX.Size = new System.Drawing.Size(79, 25);
            this.labelTXRX.TabIndex = 10;
            this.labelTXRX.Text = "TX / RX / err";
            this.labelTXRX.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelPayload
            // 
            this.labelPayload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelPayload.ForeColor = System.Drawing.SystemColors.Highlight;
            this.labelPayload.Location = new System.Drawing.Point(11, 416);
            this.labelPayload.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.labelPayload.Name = "labelPayload";
            this.labelPayload.Size = new System.Drawing.Size(45, 25);
            this.labelPayload.TabIndex = 12;
            this.labelPayload.Text = "payload";
            this.labelPayload.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textPayload
            // 
            this.textPayload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textPayload.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textPayload.ForeColor = System.Drawing.SystemColors.WindowText;
            this.textPayload.Location = new System.Drawing.Point(59, 418);
            this.textPayload.MaxLength = 15;
            this.textPayload.Name = "textPayload";
            this.textPayload.Size = new System.Drawing.Size(107, 20);
            this.textPayload.TabIndex = 11;
            this.textPayload.Text = "123456789ABCDEF";
            this.textPayload.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // RadioLinkForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(519, 488);
            this.Controls.Add(this.labelPayload);
            this.Controls.Add(this.textPayload);
            this.Controls.Add(this.labelTXRX);
            this.Controls.Add(this.textTXRX);
            this.Controls.Add(this.bpExport);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.bpStop);
            this.Controls.Add(this.bpStart);
            this.Controls.Add(this.txtStatus);
            this.Controls.Add(this.grid);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(535, 527);
            this.Name = "RadioLinkForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Installation Management";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RadioLinkForm_FormClosing);
            this.Load += new System.EventHandler(this.RadioLinkForm_Load);
            this.Shown += new System.EventHandler(this.RadioLinkForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView grid;
        private System.Windows.Forms.TextBox txtStatus;
        private System.Windows.Forms.Button bpStart;
        private System.Windows.Forms.Button bpStop;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button bpExport;
        private System.Windows.Forms.TextBox textTXRX;
        private System.Windows.Forms.Label labelTXRX;
        private System.Windows.Forms.Label labelPayload;
        private System.Windows.Forms.TextBox textPayload;
    }
}

namespace FenriFen
{
    partial class OldRecForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OldRecForm));
            this.data_file = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.browse = new System.Windows.Forms.Button();
            this.channels = new System.Windows.Forms.DataGridView();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column6 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Locked = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.plot = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.ymin = new System.Windows.Forms.NumericUpDown();
            this.ymax = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.buCancel = new System.Windows.Forms.Button();
            this.buAutoSet = new System.Windows.Forms.Button();
            this.txtNotes = new System.Windows.Forms.RichTextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.chbYMinLock = new System.Windows.Forms.CheckBox();
            this.chbYMaxLock = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.channels)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ymin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ymax)).BeginInit();
            this.SuspendLayout();
            // 
            // data_file
            // 
            this.data_file.Location = new System.Drawing.Point(12, 28);
            this.data_file.Name = "data_file";
            this.data_file.ReadOnly = true;
            this.data_file.Size = new System.Drawing.Size(468, 20);
            this.data_file.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(85, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Select Data File:";
            // 
            // browse
            // 
            this.browse.Location = new System.Drawing.Point(486, 28);
            this.browse.Name = "browse";
            this.browse.Size = new System.Drawing.Size(75, 23);
            this.browse.TabIndex = 2;
            this.browse.Text = "Browse...";
            this.browse.UseVisualStyleBackColor = true;
            this.browse.Click += new System.EventHandler(this.browse_Click);
            // 
            // channels
            // 
            this.channels.AllowUserToAddRows = false;
            this.channels.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.channels.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.channels.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column5,
            this.Column1,
            this.Column4,
            this.Column2,
            this.Column3,
            this.Column6,
            this.Locked});
            this.channels.Location = new System.Drawing.Point(12, 159);
            this.channels.Name = "channels";
            this.channels.Size = new System.Drawing.Size(549, 276);
            this.channels.TabIndex = 3;
            this.channels.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.channels_CellEndEdit);
            // 
            // Column5
            // 
            this.Column5.HeaderText = "#";
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            this.Column5.Width = 39;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "Channel";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Width = 71;
            // 
            // Column4
            // 
            this.Column4.HeaderText = "Enabled";
            this.Column4.Name = "Column4";
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column4.Width = 71;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "Scale";
            this.Column2.Name = "Column2";
            this.Column2.Width = 59;
            // 
            // Column3
            // 
            this.Column3.HeaderText = "Offset";
            this.Column3.Name = "Column3";
            this.Column3.Width = 60;
            // 
            // Column6
            // 
            this.Column6.HeaderText = "Has Data?";
            this.Column6.Name = "Column6";
            this.Column6.ReadOnly = true;
            this.Column6.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column6.Width = 83;
            // 
            // Locked
            // 
            this.Locked.HeaderText = "Locked?";
            this.Locked.Name = "Locked";
            this.Locked.Width = 55;
            // 
            // plot
            // 
            this.plot.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.plot.Location = new System.Drawing.Point(349, 441);
            this.plot.Name = "plot";
            this.plot.Size = new System.Drawing.Size(93, 49);
            this.plot.TabIndex = 4;
            this.plot.Text = "Plot";
            this.plot.UseVisualStyleBackColor = true;
            this.plot.Click += new System.EventHandler(this.plot_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Data Files|*.idat|All Files|*.*";
            // 
            // ymin
            // 
            this.ymin.DecimalPlaces = 1;
            this.ymin.Location = new System.Drawing.Point(49, 441);
            this.ymin.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.ymin.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.ymin.Name = "ymin";
            this.ymin.Size = new System.Drawing.Size(92, 20);
            this.ymin.TabIndex = 5;
            this.ymin.Value = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            // 
            // ymax
            // 
            this.ymax.DecimalPlaces = 1;
            this.ymax.Location = new System.Drawing.Point(49, 470);
            this.ymax.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.ymax.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.ymax.Name = "ymax";
            this.ymax.Size = new System.Drawing.Size(92, 20);
            this.ymax.TabIndex = 6;
            this.ymax.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Location = new System.Drawing.Point(9, 443);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "YMin:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Location = new System.Drawing.Point(6, 472);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(37, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "YMax:";
            // 
            // buCancel
            // 
            this.buCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buCancel.Location = new System.Drawing.Point(468, 441);
            this.buCancel.Name = "buCancel";
            this.buCancel.Size = new System.Drawing.Size(93, 49);
            this.buCancel.TabIndex = 9;
            this.buCancel.Text = "Cancel";
            this.buCancel.UseVisualStyleBackColor = true;
            // 
            // buAutoSet
            // 
            this.buAutoSet.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buAutoSet.Location = new System.Drawing.Point(231, 441);
            this.buAutoSet.Name = "buAutoSet";
            this.buAutoSet.Size = new System.Drawing.Size(93, 49);
            this.buAutoSet.TabIndex = 10;
            this.buAutoSet.Text = "Auto Set";
            this.buAutoSet.UseVisualStyleBackColor = true;
            this.buAutoSet.Click += new System.EventHandler(this.buAutoSet_Click);
            // 
            // txtNotes
            // 
            this.txtNotes.Location = new System.Drawing.Point(12, 70);
            this.txtNotes.Name = "txtNotes";
            this.txtNotes.ReadOnly = true;
            this.txtNotes.Size = new System.Drawing.Size(549, 83);
            this.txtNotes.TabIndex = 11;
            this.txtNotes.Text = "";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Location = new System.Drawing.Point(12, 54);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(38, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Notes:";
            // 
            // chbYMinLock
            // 
            this.chbYMinLock.AutoSize = true;
            this.chbYMinLock.BackColor = System.Drawing.Color.Transparent;
            this.chbYMinLock.Location = new System.Drawing.Point(147, 443);
            this.chbYMinLock.Name = "chbYMinLock";
            this.chbYMinLock.Size = new System.Drawing.Size(50, 17);
            this.chbYMinLock.TabIndex = 13;
            this.chbYMinLock.Text = "Lock";
            this.chbYMinLock.UseVisualStyleBackColor = false;
            this.chbYMinLock.CheckedChanged += new System.EventHandler(this.chbYMinLock_CheckedChanged);
            // 
            // chbYMaxLock
            // 
            this.chbYMaxLock.AutoSize = true;
            this.chbYMaxLock.BackColor = System.Drawing.Color.Transparent;
            this.chbYMaxLock.Location = new System.Drawing.Point(147, 470);
            this.chbYMaxLock.Name = "chbYMaxLock";
            this.chbYMaxLock.Size = new System.Drawing.Size(50, 17);
            this.chbYMaxLock.TabIndex = 14;
            this.chbYMaxLock.Text = "Lock";
            this.chbYMaxLock.UseVisualStyleBackColor = false;
            this.chbYMaxLock.CheckedChanged += new System.EventHandler(this.chbYMaxLock_CheckedChanged);
            // 
            // OldRecForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.CancelButton = this.buCancel;
            this.ClientSize = new System.Drawing.Size(573, 507);
            this.Controls.Add(this.chbYMaxLock);
            this.Controls.Add(this.chbYMinLock);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtNotes);
            this.Controls.Add(this.buAutoSet);
            this.Controls.Add(this.buCancel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.ymax);
            this.Controls.Add(this.ymin);
            this.Controls.Add(this.plot);
            this.Controls.Add(this.channels);
            this.Controls.Add(this.browse);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.data_file);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "OldRecForm";
            this.Text = "View Records";
            this.Load += new System.EventHandler(this.OldRecForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.channels)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ymin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ymax)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox data_file;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button browse;
        private System.Windows.Forms.DataGridView channels;
        private System.Windows.Forms.Button plot;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.NumericUpDown ymin;
        private System.Windows.Forms.NumericUpDown ymax;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buCancel;
        private System.Windows.Forms.Button buAutoSet;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column3;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column6;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Locked;
        private System.Windows.Forms.RichTextBox txtNotes;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox chbYMinLock;
        private System.Windows.Forms.CheckBox chbYMaxLock;
    }
}

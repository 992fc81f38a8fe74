namespace FenriFen
{
	partial class PlotForm
	{
		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlotForm));
            this.legend = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.grid = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ymin = new System.Windows.Forms.NumericUpDown();
            this.ymax = new System.Windows.Forms.NumericUpDown();
            this.buCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.ymin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ymax)).BeginInit();
            this.SuspendLayout();
            // 
            // legend
            // 
            this.legend.AutoSize = true;
            this.legend.BackColor = System.Drawing.Color.Transparent;
            this.legend.Checked = true;
            this.legend.CheckState = System.Windows.Forms.CheckState.Checked;
            this.legend.Location = new System.Drawing.Point(101, 84);
            this.legend.Name = "legend";
            this.legend.Size = new System.Drawing.Size(92, 17);
            this.legend.TabIndex = 18;
            this.legend.Text = "Show Legend";
            this.legend.UseVisualStyleBackColor = false;
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(210, 15);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(92, 26);
            this.button1.TabIndex = 17;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // grid
            // 
            this.grid.AutoSize = true;
            this.grid.BackColor = System.Drawing.Color.Transparent;
            this.grid.Location = new System.Drawing.Point(20, 84);
            this.grid.Name = "grid";
            this.grid.Size = new System.Drawing.Size(75, 17);
            this.grid.TabIndex = 16;
            this.grid.Text = "Show Grid";
            this.grid.UseVisualStyleBackColor = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(17, 50);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(46, 13);
            this.label3.TabIndex = 15;
            this.label3.Text = "Y Max:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(17, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(43, 13);
            this.label2.TabIndex = 13;
            this.label2.Text = "Y Min:";
            // 
            // ymin
            // 
            this.ymin.Location = new System.Drawing.Point(83, 13);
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
            this.ymin.Size = new System.Drawing.Size(102, 20);
            this.ymin.TabIndex = 19;
            this.ymin.Value = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
            // 
            // ymax
            // 
            this.ymax.Location = new System.Drawing.Point(83, 48);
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
            this.ymax.Size = new System.Drawing.Size(102, 20);
            this.ymax.TabIndex = 20;
            this.ymax.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // buCancel
            // 
            this.buCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buCancel.Location = new System.Drawing.Point(210, 47);
            this.buCancel.Name = "buCancel";
            this.buCancel.Size = new System.Drawing.Size(92, 26);
            this.buCancel.TabIndex = 23;
            this.buCancel.Text = "Cancel";
            this.buCancel.UseVisualStyleBackColor = true;
            // 
            // PlotForm
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.CancelButton = this.buCancel;
            this.ClientSize = new System.Drawing.Size(323, 112);
            this.Controls.Add(this.buCancel);
            this.Controls.Add(this.ymax);
            this.Controls.Add(this.ymin);
            this.Controls.Add(this.legend);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PlotForm";
            this.Text = "Plot Options";
            ((System.ComponentModel.ISupportInitialize)(this.ymin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ymax)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		private System.Windows.Forms.CheckBox legend;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.CheckBox grid;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown ymin;
		private System.Windows.Forms.NumericUpDown ymax;
		
		
		
		private System.Windows.Forms.Button buCancel;
		private System.ComponentModel.IContainer components;
	}
}

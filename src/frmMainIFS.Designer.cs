namespace F12temp
{
    partial class frmMainIFS
    {
        private void InitializeComponent()
        {
            this.dgvMachine = new System.Windows.Forms.DataGridView();
            this.colValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dgvSpTemp = new System.Windows.Forms.DataGridView();
            this.colSpTemp1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSpTemp2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSpTemp3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSpTemp4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnCheck = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMachine)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSpTemp)).BeginInit();
            this.SuspendLayout();
            // 
            // dgvMachine
            // 
            this.dgvMachine.AllowUserToAddRows = false;
            this.dgvMachine.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colValue});
            this.dgvMachine.Location = new System.Drawing.Point(12, 12);
            this.dgvMachine.Name = "dgvMachine";
            this.dgvMachine.RowHeadersWidth = 160;
            this.dgvMachine.Size = new System.Drawing.Size(300, 500);
            this.dgvMachine.TabIndex = 0;
            // 
            // colValue
            // 
            this.colValue.HeaderText = "Value";
            this.colValue.Name = "colValue";
            // 
            // dgvSpTemp
            // 
            this.dgvSpTemp.AllowUserToAddRows = false;
            this.dgvSpTemp.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colSpTemp1,
            this.colSpTemp2,
            this.colSpTemp3,
            this.colSpTemp4});
            this.dgvSpTemp.Location = new System.Drawing.Point(324, 12);
            this.dgvSpTemp.Name = "dgvSpTemp";
            this.dgvSpTemp.RowHeadersWidth = 120;
            this.dgvSpTemp.Size = new System.Drawing.Size(440, 200);
            this.dgvSpTemp.TabIndex = 1;
            // 
            // colSpTemp1
            // 
            this.colSpTemp1.HeaderText = "1";
            this.colSpTemp1.Name = "colSpTemp1";
            this.colSpTemp1.Width = 70;
            // 
            // colSpTemp2
            // 
            this.colSpTemp2.HeaderText = "2";
            this.colSpTemp2.Name = "colSpTemp2";
            this.colSpTemp2.Width = 70;
            // 
            // colSpTemp3
            // 
            this.colSpTemp3.HeaderText = "3";
            this.colSpTemp3.Name = "colSpTemp3";
            this.colSpTemp3.Width = 70;
            // 
            // colSpTemp4
            // 
            this.colSpTemp4.HeaderText = "4";
            this.colSpTemp4.Name = "colSpTemp4";
            this.colSpTemp4.Width = 70;
            // 
            // btnCheck
            // 
            this.btnCheck.Location = new System.Drawing.Point(12, 524);
            this.btnCheck.Name = "btnCheck";
            this.btnCheck.Size = new System.Drawing.Size(100, 28);
            this.btnCheck.TabIndex = 2;
            this.btnCheck.Text = "Check";
            this.btnCheck.Click += new System.EventHandler(this.btnCheck_Click);
            // 
            // frmMainIFS
            // 
            this.ClientSize = new System.Drawing.Size(776, 564);
            this.Controls.Add(this.dgvMachine);
            this.Controls.Add(this.dgvSpTemp);
            this.Controls.Add(this.btnCheck);
            this.Name = "frmMainIFS";
            this.Text = "F12temp";
            this.Load += new System.EventHandler(this.frmMainIFS_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgvMachine)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgvSpTemp)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView dgvMachine;
        private System.Windows.Forms.DataGridViewTextBoxColumn colValue;
        private System.Windows.Forms.DataGridView dgvSpTemp;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSpTemp1;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSpTemp2;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSpTemp3;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSpTemp4;
        private System.Windows.Forms.Button btnCheck;
    }
}

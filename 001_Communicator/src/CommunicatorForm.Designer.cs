namespace Communicator
{
    partial class CommunicatorForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommunicatorForm));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.checkShowCommData = new System.Windows.Forms.CheckBox();
            this.listLog = new System.Windows.Forms.ListBox();
            this.btnTestCommunication = new System.Windows.Forms.Button();
            this.comboTestComType = new System.Windows.Forms.ComboBox();
            this.btnClearHistory = new System.Windows.Forms.Button();
            this.btnSaveAs = new System.Windows.Forms.Button();
            this.checkActivateCommLog = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.label4 = new System.Windows.Forms.Label();
            this.CloseTimer = new System.Windows.Forms.Timer(this.components);
            this.label5 = new System.Windows.Forms.Label();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(221, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "Communication server for CYTEVIO PC Suite";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 92);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(545, 12);
            this.label2.TabIndex = 3;
            this.label2.Text = "Use \"Show communication log\" only for debugging, as it slows the communication throughput.";
            // 
            // checkShowCommData
            // 
            this.checkShowCommData.AutoSize = true;
            this.checkShowCommData.Location = new System.Drawing.Point(17, 77);
            this.checkShowCommData.Name = "checkShowCommData";
            this.checkShowCommData.Size = new System.Drawing.Size(156, 16);
            this.checkShowCommData.TabIndex = 1;
            this.checkShowCommData.Text = "Show communication log";
            this.checkShowCommData.UseVisualStyleBackColor = true;
            this.checkShowCommData.CheckedChanged += new System.EventHandler(this.checkShowCommData_CheckedChanged);
            // 
            // listLog
            // 
            this.listLog.FormattingEnabled = true;
            this.listLog.HorizontalScrollbar = true;
            this.listLog.ItemHeight = 12;
            this.listLog.Location = new System.Drawing.Point(14, 145);
            this.listLog.Name = "listLog";
            this.listLog.Size = new System.Drawing.Size(1024, 196);
            this.listLog.TabIndex = 4;
            // 
            // btnTestCommunication
            // 
            this.btnTestCommunication.Location = new System.Drawing.Point(516, 11);
            this.btnTestCommunication.Name = "btnTestCommunication";
            this.btnTestCommunication.Size = new System.Drawing.Size(121, 21);
            this.btnTestCommunication.TabIndex = 5;
            this.btnTestCommunication.Text = "Test Communication";
            this.btnTestCommunication.UseVisualStyleBackColor = true;
            this.btnTestCommunication.Visible = false;
            this.btnTestCommunication.Click += new System.EventHandler(this.btnTestCommunication_Click);
            // 
            // comboTestComType
            // 
            this.comboTestComType.FormattingEnabled = true;
            this.comboTestComType.Items.AddRange(new object[] {
            "RS-232",
            "CAN Bus"});
            this.comboTestComType.Location = new System.Drawing.Point(644, 12);
            this.comboTestComType.Name = "comboTestComType";
            this.comboTestComType.Size = new System.Drawing.Size(121, 20);
            this.comboTestComType.TabIndex = 6;
            this.comboTestComType.Visible = false;
            // 
            // btnClearHistory
            // 
            this.btnClearHistory.Location = new System.Drawing.Point(17, 118);
            this.btnClearHistory.Name = "btnClearHistory";
            this.btnClearHistory.Size = new System.Drawing.Size(75, 21);
            this.btnClearHistory.TabIndex = 7;
            this.btnClearHistory.Text = "Clear History";
            this.btnClearHistory.UseVisualStyleBackColor = true;
            this.btnClearHistory.Click += new System.EventHandler(this.btnClearHistory_Click);
            // 
            // btnSaveAs
            // 
            this.btnSaveAs.Location = new System.Drawing.Point(98, 118);
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.Size = new System.Drawing.Size(75, 21);
            this.btnSaveAs.TabIndex = 8;
            this.btnSaveAs.Text = "Save As";
            this.btnSaveAs.UseVisualStyleBackColor = true;
            this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
            // 
            // checkActivateCommLog
            // 
            this.checkActivateCommLog.AutoSize = true;
            this.checkActivateCommLog.Location = new System.Drawing.Point(17, 28);
            this.checkActivateCommLog.Name = "checkActivateCommLog";
            this.checkActivateCommLog.Size = new System.Drawing.Size(180, 16);
            this.checkActivateCommLog.TabIndex = 9;
            this.checkActivateCommLog.Text = "Activate communication log";
            this.checkActivateCommLog.UseVisualStyleBackColor = true;
            this.checkActivateCommLog.CheckedChanged += new System.EventHandler(this.checkActivateCommLog_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 42);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(605, 12);
            this.label3.TabIndex = 10;
            this.label3.Text = "Activate communication log only if necessary. It reduces the communication throughput over the time.";
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "QX服务器";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(101, 48);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(100, 22);
            this.toolStripMenuItem1.Text = "显示";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(100, 22);
            this.toolStripMenuItem2.Text = "退出";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.SystemColors.Control;
            this.label4.Location = new System.Drawing.Point(997, 127);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(17, 12);
            this.label4.TabIndex = 11;
            this.label4.Text = "  ";
            this.label4.Click += new System.EventHandler(this.label4_Click);
            // 
            // CloseTimer
            // 
            this.CloseTimer.Interval = 10;
            this.CloseTimer.Tick += new System.EventHandler(this.CloseTimer_Tick);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(787, 20);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(41, 12);
            this.label5.TabIndex = 13;
            this.label5.Text = "label5";
            this.label5.Visible = false;
            // 
            // CommunicatorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1055, 353);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.checkActivateCommLog);
            this.Controls.Add(this.btnSaveAs);
            this.Controls.Add(this.btnClearHistory);
            this.Controls.Add(this.comboTestComType);
            this.Controls.Add(this.btnTestCommunication);
            this.Controls.Add(this.listLog);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkShowCommData);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1071, 391);
            this.MinimumSize = new System.Drawing.Size(804, 372);
            this.Name = "CommunicatorForm";
            this.ShowInTaskbar = false;
            this.Text = "CYTEVIO Communicator";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CommunicatorForm_FormClosing);
            this.Load += new System.EventHandler(this.CommunicatorForm_Load);
            this.SizeChanged += new System.EventHandler(this.CommunicatorForm_SizeChanged);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox checkShowCommData;
        private System.Windows.Forms.ListBox listLog;
        private System.Windows.Forms.Button btnTestCommunication;
        private System.Windows.Forms.ComboBox comboTestComType;
        private System.Windows.Forms.Button btnClearHistory;
        private System.Windows.Forms.Button btnSaveAs;
        private System.Windows.Forms.CheckBox checkActivateCommLog;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Timer CloseTimer;
        private System.Windows.Forms.Label label5;
    }
}

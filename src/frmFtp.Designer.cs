namespace ftp_img
{
    partial class frmFtp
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFtp));
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblPausarEnvio = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.lblReenviaImagem = new System.Windows.Forms.LinkLabel();
            this.rbTodos = new System.Windows.Forms.RadioButton();
            this.rbNaoEnviado = new System.Windows.Forms.RadioButton();
            this.rbEnviado = new System.Windows.Forms.RadioButton();
            this.panel3 = new System.Windows.Forms.Panel();
            this.ssStatus = new System.Windows.Forms.StatusStrip();
            this.tsslStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tspbProgresso = new System.Windows.Forms.ToolStripProgressBar();
            this.tsslNET = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslBR = new System.Windows.Forms.ToolStripStatusLabel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.gridProdutos = new System.Windows.Forms.DataGridView();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.ssStatus.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridProdutos)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblPausarEnvio);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.lblReenviaImagem);
            this.panel1.Controls.Add(this.rbTodos);
            this.panel1.Controls.Add(this.rbNaoEnviado);
            this.panel1.Controls.Add(this.rbEnviado);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(718, 32);
            this.panel1.TabIndex = 4;
            // 
            // lblPausarEnvio
            // 
            this.lblPausarEnvio.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblPausarEnvio.AutoSize = true;
            this.lblPausarEnvio.Location = new System.Drawing.Point(537, 9);
            this.lblPausarEnvio.Name = "lblPausarEnvio";
            this.lblPausarEnvio.Size = new System.Drawing.Size(69, 13);
            this.lblPausarEnvio.TabIndex = 22;
            this.lblPausarEnvio.TabStop = true;
            this.lblPausarEnvio.Text = "Pausar envio";
            this.lblPausarEnvio.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblPausarEnvio_LinkClicked);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 13);
            this.label1.TabIndex = 21;
            this.label1.Text = "Mostrar:";
            // 
            // lblReenviaImagem
            // 
            this.lblReenviaImagem.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.lblReenviaImagem.AutoSize = true;
            this.lblReenviaImagem.Enabled = false;
            this.lblReenviaImagem.Location = new System.Drawing.Point(614, 9);
            this.lblReenviaImagem.Name = "lblReenviaImagem";
            this.lblReenviaImagem.Size = new System.Drawing.Size(92, 13);
            this.lblReenviaImagem.TabIndex = 20;
            this.lblReenviaImagem.TabStop = true;
            this.lblReenviaImagem.Text = "&Reenviar imagens";
            this.lblReenviaImagem.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblReenviaImagem_LinkClicked);
            // 
            // rbTodos
            // 
            this.rbTodos.AutoSize = true;
            this.rbTodos.Checked = true;
            this.rbTodos.Location = new System.Drawing.Point(228, 7);
            this.rbTodos.Name = "rbTodos";
            this.rbTodos.Size = new System.Drawing.Size(55, 17);
            this.rbTodos.TabIndex = 19;
            this.rbTodos.TabStop = true;
            this.rbTodos.Text = "&Todos";
            this.rbTodos.UseVisualStyleBackColor = true;
            this.rbTodos.CheckedChanged += new System.EventHandler(this.rbTodos_CheckedChanged);
            // 
            // rbNaoEnviado
            // 
            this.rbNaoEnviado.AutoSize = true;
            this.rbNaoEnviado.Location = new System.Drawing.Point(136, 7);
            this.rbNaoEnviado.Name = "rbNaoEnviado";
            this.rbNaoEnviado.Size = new System.Drawing.Size(86, 17);
            this.rbNaoEnviado.TabIndex = 18;
            this.rbNaoEnviado.Text = "&Não enviado";
            this.rbNaoEnviado.UseVisualStyleBackColor = true;
            this.rbNaoEnviado.CheckedChanged += new System.EventHandler(this.rbNaoEnviado_CheckedChanged);
            // 
            // rbEnviado
            // 
            this.rbEnviado.AutoSize = true;
            this.rbEnviado.Location = new System.Drawing.Point(66, 7);
            this.rbEnviado.Name = "rbEnviado";
            this.rbEnviado.Size = new System.Drawing.Size(64, 17);
            this.rbEnviado.TabIndex = 17;
            this.rbEnviado.Text = "&Enviado";
            this.rbEnviado.UseVisualStyleBackColor = true;
            this.rbEnviado.CheckedChanged += new System.EventHandler(this.rbEnviado_CheckedChanged);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.ssStatus);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 535);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(718, 25);
            this.panel3.TabIndex = 5;
            // 
            // ssStatus
            // 
            this.ssStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslStatus,
            this.tspbProgresso,
            this.tsslNET,
            this.tsslBR});
            this.ssStatus.Location = new System.Drawing.Point(0, 3);
            this.ssStatus.Name = "ssStatus";
            this.ssStatus.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.ssStatus.ShowItemToolTips = true;
            this.ssStatus.Size = new System.Drawing.Size(718, 22);
            this.ssStatus.TabIndex = 9;
            this.ssStatus.Text = "statusStrip1";
            // 
            // tsslStatus
            // 
            this.tsslStatus.Name = "tsslStatus";
            this.tsslStatus.Size = new System.Drawing.Size(601, 17);
            this.tsslStatus.Spring = true;
            this.tsslStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tspbProgresso
            // 
            this.tspbProgresso.Name = "tspbProgresso";
            this.tspbProgresso.Size = new System.Drawing.Size(100, 16);
            // 
            // tsslNET
            // 
            this.tsslNET.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsslNET.Name = "tsslNET";
            this.tsslNET.Size = new System.Drawing.Size(0, 17);
            this.tsslNET.ToolTipText = "Servidor NET ativo (Guarda imagens SGI.NET, Mercado Livre, B2W ...)";
            // 
            // tsslBR
            // 
            this.tsslBR.Name = "tsslBR";
            this.tsslBR.Size = new System.Drawing.Size(0, 17);
            this.tsslBR.ToolTipText = "Servidor BR ativo (Guarda imagens MiviNo.com)";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.gridProdutos);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 32);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(718, 503);
            this.panel2.TabIndex = 6;
            // 
            // gridProdutos
            // 
            this.gridProdutos.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridProdutos.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridProdutos.Location = new System.Drawing.Point(0, 0);
            this.gridProdutos.Name = "gridProdutos";
            this.gridProdutos.Size = new System.Drawing.Size(718, 503);
            this.gridProdutos.TabIndex = 0;
            this.gridProdutos.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridProdutos_CellDoubleClick);
            // 
            // frmFtp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(718, 560);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel3);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmFtp";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SGI.NET 1.12 - Envio das imagens dos produtos para servidor de imagens (armazenamento em nuvem)";
            this.Load += new System.EventHandler(this.frmFtp_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ssStatus.ResumeLayout(false);
            this.ssStatus.PerformLayout();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridProdutos)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.LinkLabel lblPausarEnvio;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.LinkLabel lblReenviaImagem;
        private System.Windows.Forms.RadioButton rbTodos;
        private System.Windows.Forms.RadioButton rbNaoEnviado;
        private System.Windows.Forms.RadioButton rbEnviado;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.StatusStrip ssStatus;
        private System.Windows.Forms.ToolStripStatusLabel tsslStatus;
        private System.Windows.Forms.ToolStripProgressBar tspbProgresso;
        private System.Windows.Forms.ToolStripStatusLabel tsslNET;
        private System.Windows.Forms.ToolStripStatusLabel tsslBR;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.DataGridView gridProdutos;
    }
}

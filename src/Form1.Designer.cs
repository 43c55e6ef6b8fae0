namespace VelmeLor
{
    using System.Drawing;

    using VelmeLor.Properties;

    partial class Form1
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
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.txtResults = new System.Windows.Forms.TextBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.Pathtbx = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.BtnSelectDirectory = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.BtnStartUpload = new System.Windows.Forms.Button();
            this.BtnStop = new System.Windows.Forms.Button();
            this.ProgressBar = new System.Windows.Forms.ProgressBar();
            this.lblPercentage = new System.Windows.Forms.Label();
            this.BtnSaveConfig = new System.Windows.Forms.Button();
            this.BtnLoadConfig = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.txtPartnerId = new System.Windows.Forms.TextBox();
            this.txtToken = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.BtnAutoRun = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // txtResults
            // 
            this.txtResults.BackColor = Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(40)))), ((int)(((byte)(42)))));
            this.txtResults.ForeColor = Color.FromArgb(((int)(((byte)(147)))), ((int)(((byte)(199)))), ((int)(((byte)(99)))));
            this.txtResults.Location = new System.Drawing.Point(4, 3);
            this.txtResults.Multiline = true;
            this.txtResults.Name = "txtResults";
            this.txtResults.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtResults.Size = new System.Drawing.Size(860, 525);
            this.txtResults.TabIndex = 0;
            this.txtResults.TextChanged += new System.EventHandler(this.txtResults_TextChanged);
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(160, 12);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(243, 21);
            this.txtUser.TabIndex = 1;
            this.txtUser.Text = "escribe tu usuario";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(160, 47);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '♦';
            this.txtPassword.Size = new System.Drawing.Size(243, 21);
            this.txtPassword.TabIndex = 2;
            this.txtPassword.Text = "escribe tu contraseña";
            // 
            // Pathtbx
            // 
            this.Pathtbx.Location = new System.Drawing.Point(159, 80);
            this.Pathtbx.Name = "Pathtbx";
            this.Pathtbx.Size = new System.Drawing.Size(244, 21);
            this.Pathtbx.TabIndex = 49;
            this.Pathtbx.Text = "c:/selecciona-la-ruta-de-archivos/";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 15);
            this.label1.TabIndex = 4;
            this.label1.Text = "Usuario:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 15);
            this.label2.TabIndex = 5;
            this.label2.Text = "Contraseña:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 83);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(108, 15);
            this.label3.TabIndex = 6;
            this.label3.Text = "Carpeta de trabajo";
            // 
            // BtnSelectDirectory
            // 
            this.BtnSelectDirectory.BackColor = Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(132)))), ((int)(((byte)(198)))));
            this.BtnSelectDirectory.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BtnSelectDirectory.Location = new System.Drawing.Point(409, 78);
            this.BtnSelectDirectory.Name = "BtnSelectDirectory";
            this.BtnSelectDirectory.Size = new System.Drawing.Size(27, 23);
            this.BtnSelectDirectory.TabIndex = 10;
            this.BtnSelectDirectory.Text = "...";
            this.BtnSelectDirectory.UseVisualStyleBackColor = false;
            this.BtnSelectDirectory.Click += new System.EventHandler(this.BtnSelectDirectory_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(1, 555);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(48, 15);
            this.label9.TabIndex = 18;
            this.label9.Text = "Estado:";
            // 
            // BtnStartUpload
            // 
            this.BtnStartUpload.BackColor = Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(132)))), ((int)(((byte)(198)))));
            this.BtnStartUpload.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BtnStartUpload.Location = new System.Drawing.Point(251, 12);
            this.BtnStartUpload.Name = "BtnStartUpload";
            this.BtnStartUpload.Size = new System.Drawing.Size(203, 65);
            this.BtnStartUpload.TabIndex = 20;
            this.BtnStartUpload.Text = "Iniciar";
            this.BtnStartUpload.UseVisualStyleBackColor = false;
            this.BtnStartUpload.Click += new System.EventHandler(this.BtnStartUpload_Click);
            // 
            // BtnStop
            // 
            this.BtnStop.BackColor = Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(177)))), ((int)(((byte)(146)))));
            this.BtnStop.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BtnStop.Location = new System.Drawing.Point(460, 12);
            this.BtnStop.Name = "BtnStop";
            this.BtnStop.Size = new System.Drawing.Size(203, 63);
            this.BtnStop.TabIndex = 21;
            this.BtnStop.Text = "Detener";
            this.BtnStop.UseVisualStyleBackColor = false;
            this.BtnStop.Click += new System.EventHandler(this.BtnStop_Click);
            // 
            // ProgressBar
            // 
            this.ProgressBar.Location = new System.Drawing.Point(4, 534);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(884, 18);
            this.ProgressBar.TabIndex = 22;
            // 
            // lblPercentage
            // 
            this.lblPercentage.AutoSize = true;
            this.lblPercentage.Location = new System.Drawing.Point(836, 555);
            this.lblPercentage.Name = "lblPercentage";
            this.lblPercentage.Size = new System.Drawing.Size(52, 15);
            this.lblPercentage.TabIndex = 23;
            this.lblPercentage.Text = "0/0 00%";
            this.lblPercentage.Click += new System.EventHandler(this.lblPercentage_Click);
            // 
            // BtnSaveConfig
            // 
            this.BtnSaveConfig.BackColor = Color.FromArgb(((int)(((byte)(28)))), ((int)(((byte)(132)))), ((int)(((byte)(198)))));
            this.BtnSaveConfig.Location = new System.Drawing.Point(12, 179);
            this.BtnSaveConfig.Name = "BtnSaveConfig";
            this.BtnSaveConfig.Size = new System.Drawing.Size(144, 49);
            this.BtnSaveConfig.TabIndex = 27;
            this.BtnSaveConfig.Text = "Guardar Configuración";
            this.BtnSaveConfig.UseVisualStyleBackColor = false;
            this.BtnSaveConfig.Click += new System.EventHandler(this.BtnSaveConfig_Click);
            // 
            // BtnLoadConfig
            // 
            this.BtnLoadConfig.BackColor = Color.FromArgb(((int)(((byte)(21)))), ((int)(((byte)(177)))), ((int)(((byte)(146)))));
            this.BtnLoadConfig.Location = new System.Drawing.Point(292, 179);
            this.BtnLoadConfig.Name = "BtnLoadConfig";
            this.BtnLoadConfig.Size = new System.Drawing.Size(144, 49);
            this.BtnLoadConfig.TabIndex = 28;
            this.BtnLoadConfig.Text = "Cargar Configuración";
            this.BtnLoadConfig.UseVisualStyleBackColor = false;
            this.BtnLoadConfig.Click += new System.EventHandler(this.BtnLoadConfig_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(9, 146);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(72, 15);
            this.label7.TabIndex = 51;
            this.label7.Text = "Id del socio:";
            // 
            // txtPartnerId
            // 
            this.txtPartnerId.Location = new System.Drawing.Point(159, 143);
            this.txtPartnerId.Name = "txtPartnerId";
            this.txtPartnerId.Size = new System.Drawing.Size(244, 21);
            this.txtPartnerId.TabIndex = 53;
            this.txtPartnerId.Text = "1";
            // 
            // txtToken
            // 
            this.txtToken.Location = new System.Drawing.Point(159, 112);
            this.txtToken.Name = "txtToken";
            this.txtToken.Size = new System.Drawing.Size(244, 21);
            this.txtToken.TabIndex = 54;
            this.txtToken.Text = "123456789";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(9, 115);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(44, 15);
            this.label8.TabIndex = 55;
            this.label8.Text = "Token:";
            // 
            // BtnAutoRun
            // 
            this.BtnAutoRun.BackColor = Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(197)))), ((int)(((byte)(3)))));
            this.BtnAutoRun.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BtnAutoRun.ForeColor = Color.Black;
            this.BtnAutoRun.Location = new System.Drawing.Point(669, 12);
            this.BtnAutoRun.Name = "BtnAutoRun";
            this.BtnAutoRun.Size = new System.Drawing.Size(203, 63);
            this.BtnAutoRun.TabIndex = 56;
            this.BtnAutoRun.Text = "Iniciar automáticamente al ejecutar en segundo plano";
            this.BtnAutoRun.UseVisualStyleBackColor = false;
            this.BtnAutoRun.Click += new System.EventHandler(this.BtnAutoRun_Click);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.BtnLoadConfig);
            this.panel1.Controls.Add(this.txtUser);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.BtnSaveConfig);
            this.panel1.Controls.Add(this.txtPartnerId);
            this.panel1.Controls.Add(this.txtToken);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.txtPassword);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.Pathtbx);
            this.panel1.Controls.Add(this.BtnSelectDirectory);
            this.panel1.Location = new System.Drawing.Point(6, 82);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1098, 573);
            this.panel1.TabIndex = 58;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.ProgressBar);
            this.panel2.Controls.Add(this.txtResults);
            this.panel2.Controls.Add(this.label9);
            this.panel2.Controls.Add(this.lblPercentage);
            this.panel2.Location = new System.Drawing.Point(5, 83);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(867, 572);
            this.panel2.TabIndex = 59;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(886, 689);
            this.tabControl1.TabIndex = 60;
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(64)))), ((int)(((byte)(80)))));
            this.tabPage1.Controls.Add(this.panel2);
            this.tabPage1.Controls.Add(this.BtnAutoRun);
            this.tabPage1.Controls.Add(this.pictureBox1);
            this.tabPage1.Controls.Add(this.BtnStop);
            this.tabPage1.Controls.Add(this.BtnStartUpload);
            this.tabPage1.Location = new System.Drawing.Point(4, 24);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(878, 661);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Transmisión de datos";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.belnetor_connector_logo;
            this.pictureBox1.Location = new System.Drawing.Point(5, 6);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(240, 70);
            this.pictureBox1.TabIndex = 57;
            this.pictureBox1.TabStop = false;
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(64)))), ((int)(((byte)(80)))));
            this.tabPage2.Controls.Add(this.pictureBox2);
            this.tabPage2.Controls.Add(this.panel1);
            this.tabPage2.Location = new System.Drawing.Point(4, 24);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(878, 661);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Configuraciones";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = Resources.belnetor_connector_logo;
            this.pictureBox2.Location = new System.Drawing.Point(5, 6);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(240, 70);
            this.pictureBox2.TabIndex = 56;
            this.pictureBox2.TabStop = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(((int)(((byte)(47)))), ((int)(((byte)(64)))), ((int)(((byte)(80)))));
            this.ClientSize = new System.Drawing.Size(907, 711);
            this.Controls.Add(this.tabControl1);
            this.ForeColor = Color.White;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Belnetor Connector v1.2.4";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TextBox txtResults;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox Pathtbx;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button BtnSelectDirectory;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Button BtnStartUpload;
        private System.Windows.Forms.Button BtnStop;
        private System.Windows.Forms.ProgressBar ProgressBar;
        private System.Windows.Forms.Label lblPercentage;
        private System.Windows.Forms.Button BtnSaveConfig;
        private System.Windows.Forms.Button BtnLoadConfig;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox txtPartnerId;
        private System.Windows.Forms.TextBox txtToken;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button BtnAutoRun;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.PictureBox pictureBox2;
    }
}

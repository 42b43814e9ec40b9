namespace KapiKart
{
    partial class FrmMain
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.btnKartNoSil = new System.Windows.Forms.Button();
            this.txtKarNo = new System.Windows.Forms.TextBox();
            this.txtCOUTTIME = new System.Windows.Forms.TextBox();
            this.txtCOUT = new System.Windows.Forms.TextBox();
            this.txtCINTIME = new System.Windows.Forms.TextBox();
            this.txtCIN = new System.Windows.Forms.TextBox();
            this.txtGuestName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlOrt = new System.Windows.Forms.Panel();
            this.tbGuest = new System.Windows.Forms.TabControl();
            this.tbLog = new System.Windows.Forms.TabPage();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.tbManuel = new System.Windows.Forms.TabPage();
            this.DGVGuests = new System.Windows.Forms.DataGridView();
            this.DgOdaNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DgSiraNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DgMisafirAdi = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DgGelisTarihi = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DgAyrilisTarihi = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DgGelisSaati = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DgAyrilisSaati = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DgKartNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DgAnahtarSayisi = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txtManOdaNo = new System.Windows.Forms.TextBox();
            this.ZentatorToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.cbKnklyn = new System.Windows.Forms.CheckBox();
            this.cbRez = new System.Windows.Forms.CheckBox();
            this.btnKartSil = new System.Windows.Forms.Button();
            this.btnKartYaz = new System.Windows.Forms.Button();
            this.txtSiraNo = new System.Windows.Forms.TextBox();
            this.pnlUst = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.cbRackH = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnKartOku = new System.Windows.Forms.Button();
            this.cbKlima = new System.Windows.Forms.CheckBox();
            this.cbMaster = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbxOncelik = new System.Windows.Forms.ComboBox();
            this.cbPD = new System.Windows.Forms.CheckBox();
            this.cbDeadB = new System.Windows.Forms.CheckBox();
            this.TbPcKartyaz = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.txtOdaNo = new System.Windows.Forms.TextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.dateTimePicker2 = new System.Windows.Forms.DateTimePicker();
            this.pnlOrt.SuspendLayout();
            this.tbGuest.SuspendLayout();
            this.tbLog.SuspendLayout();
            this.tbManuel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DGVGuests)).BeginInit();
            this.pnlUst.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.TbPcKartyaz.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Location = new System.Drawing.Point(79, 31);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.Size = new System.Drawing.Size(148, 20);
            this.dateTimePicker1.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(11, 64);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Ayrılış Tarihi:";
            // 
            // btnKartNoSil
            // 
            this.btnKartNoSil.Enabled = false;
            this.btnKartNoSil.Image = ((System.Drawing.Image)(resources.GetObject("btnKartNoSil.Image")));
            this.btnKartNoSil.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnKartNoSil.Location = new System.Drawing.Point(194, 63);
            this.btnKartNoSil.Name = "btnKartNoSil";
            this.btnKartNoSil.Size = new System.Drawing.Size(116, 21);
            this.btnKartNoSil.TabIndex = 8;
            this.btnKartNoSil.Text = "Kart No sil\r\n";
            this.ZentatorToolTip.SetToolTip(this.btnKartNoSil, "Seçili olan misafirin kart numarasını sil");
            this.btnKartNoSil.UseVisualStyleBackColor = true;
            // 
            // txtKarNo
            // 
            this.txtKarNo.Location = new System.Drawing.Point(6, 63);
            this.txtKarNo.Name = "txtKarNo";
            this.txtKarNo.ReadOnly = true;
            this.txtKarNo.Size = new System.Drawing.Size(182, 20);
            this.txtKarNo.TabIndex = 7;
            // 
            // txtCOUTTIME
            // 
            this.txtCOUTTIME.Location = new System.Drawing.Point(259, 37);
            this.txtCOUTTIME.Name = "txtCOUTTIME";
            this.txtCOUTTIME.ReadOnly = true;
            this.txtCOUTTIME.Size = new System.Drawing.Size(51, 20);
            this.txtCOUTTIME.TabIndex = 6;
            // 
            // txtCOUT
            // 
            this.txtCOUT.Location = new System.Drawing.Point(158, 37);
            this.txtCOUT.Name = "txtCOUT";
            this.txtCOUT.ReadOnly = true;
            this.txtCOUT.Size = new System.Drawing.Size(95, 20);
            this.txtCOUT.TabIndex = 5;
            // 
            // txtCINTIME
            // 
            this.txtCINTIME.Location = new System.Drawing.Point(107, 37);
            this.txtCINTIME.Name = "txtCINTIME";
            this.txtCINTIME.ReadOnly = true;
            this.txtCINTIME.Size = new System.Drawing.Size(45, 20);
            this.txtCINTIME.TabIndex = 4;
            // 
            // txtCIN
            // 
            this.txtCIN.Location = new System.Drawing.Point(6, 37);
            this.txtCIN.Name = "txtCIN";
            this.txtCIN.ReadOnly = true;
            this.txtCIN.Size = new System.Drawing.Size(95, 20);
            this.txtCIN.TabIndex = 3;
            // 
            // txtGuestName
            // 
            this.txtGuestName.Location = new System.Drawing.Point(128, 11);
            this.txtGuestName.Name = "txtGuestName";
            this.txtGuestName.ReadOnly = true;
            this.txtGuestName.Size = new System.Drawing.Size(182, 20);
            this.txtGuestName.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 37);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(62, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Geliş Tarihi:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 14);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Oda No:";
            // 
            // pnlOrt
            // 
            this.pnlOrt.Controls.Add(this.tbGuest);
            this.pnlOrt.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlOrt.Location = new System.Drawing.Point(0, 129);
            this.pnlOrt.Name = "pnlOrt";
            this.pnlOrt.Size = new System.Drawing.Size(896, 253);
            this.pnlOrt.TabIndex = 3;
            // 
            // tbGuest
            // 
            this.tbGuest.Controls.Add(this.tbLog);
            this.tbGuest.Controls.Add(this.tbManuel);
            this.tbGuest.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbGuest.Location = new System.Drawing.Point(0, 0);
            this.tbGuest.Name = "tbGuest";
            this.tbGuest.SelectedIndex = 0;
            this.tbGuest.Size = new System.Drawing.Size(896, 253);
            this.tbGuest.TabIndex = 0;
            // 
            // tbLog
            // 
            this.tbLog.Controls.Add(this.txtLog);
            this.tbLog.Location = new System.Drawing.Point(4, 22);
            this.tbLog.Name = "tbLog";
            this.tbLog.Padding = new System.Windows.Forms.Padding(3);
            this.tbLog.Size = new System.Drawing.Size(888, 227);
            this.tbLog.TabIndex = 1;
            this.tbLog.Text = "Log";
            this.tbLog.UseVisualStyleBackColor = true;
            // 
            // txtLog
            // 
            this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLog.Location = new System.Drawing.Point(3, 3);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLog.Size = new System.Drawing.Size(882, 221);
            this.txtLog.TabIndex = 0;
            // 
            // tbManuel
            // 
            this.tbManuel.Controls.Add(this.DGVGuests);
            this.tbManuel.Location = new System.Drawing.Point(4, 22);
            this.tbManuel.Name = "tbManuel";
            this.tbManuel.Padding = new System.Windows.Forms.Padding(3);
            this.tbManuel.Size = new System.Drawing.Size(888, 227);
            this.tbManuel.TabIndex = 0;
            this.tbManuel.Text = "Kart Bas";
            this.tbManuel.UseVisualStyleBackColor = true;
            // 
            // DGVGuests
            // 
            this.DGVGuests.AllowUserToAddRows = false;
            this.DGVGuests.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DGVGuests.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DgOdaNo,
            this.DgSiraNo,
            this.DgMisafirAdi,
            this.DgGelisTarihi,
            this.DgAyrilisTarihi,
            this.DgGelisSaati,
            this.DgAyrilisSaati,
            this.DgKartNo,
            this.DgAnahtarSayisi});
            this.DGVGuests.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DGVGuests.Location = new System.Drawing.Point(3, 3);
            this.DGVGuests.MultiSelect = false;
            this.DGVGuests.Name = "DGVGuests";
            this.DGVGuests.ReadOnly = true;
            this.DGVGuests.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.DGVGuests.Size = new System.Drawing.Size(882, 221);
            this.DGVGuests.TabIndex = 1;
            this.DGVGuests.RowStateChanged += new System.Windows.Forms.DataGridViewRowStateChangedEventHandler(this.DGVGuests_RowStateChanged);
            // 
            // DgOdaNo
            // 
            this.DgOdaNo.HeaderText = "Oda No";
            this.DgOdaNo.Name = "DgOdaNo";
            this.DgOdaNo.ReadOnly = true;
            // 
            // DgSiraNo
            // 
            this.DgSiraNo.HeaderText = "Sıra No";
            this.DgSiraNo.Name = "DgSiraNo";
            this.DgSiraNo.ReadOnly = true;
            // 
            // DgMisafirAdi
            // 
            this.DgMisafirAdi.HeaderText = "Misafir Adı";
            this.DgMisafirAdi.Name = "DgMisafirAdi";
            this.DgMisafirAdi.ReadOnly = true;
            // 
            // DgGelisTarihi
            // 
            this.DgGelisTarihi.HeaderText = "GelisTarihi";
            this.DgGelisTarihi.Name = "DgGelisTarihi";
            this.DgGelisTarihi.ReadOnly = true;
            // 
            // DgAyrilisTarihi
            // 
            this.DgAyrilisTarihi.HeaderText = "Ayrılış Tarihi";
            this.DgAyrilisTarihi.Name = "DgAyrilisTarihi";
            this.DgAyrilisTarihi.ReadOnly = true;
            // 
            // DgGelisSaati
            // 
            this.DgGelisSaati.HeaderText = "Geliş Saati";
            this.DgGelisSaati.Name = "DgGelisSaati";
            this.DgGelisSaati.ReadOnly = true;
            // 
            // DgAyrilisSaati
            // 
            this.DgAyrilisSaati.HeaderText = "Ayrılış Saati";
            this.DgAyrilisSaati.Name = "DgAyrilisSaati";
            this.DgAyrilisSaati.ReadOnly = true;
            // 
            // DgKartNo
            // 
            this.DgKartNo.HeaderText = "Kart No";
            this.DgKartNo.Name = "DgKartNo";
            this.DgKartNo.ReadOnly = true;
            // 
            // DgAnahtarSayisi
            // 
            this.DgAnahtarSayisi.HeaderText = "Anahtar Sayısı";
            this.DgAnahtarSayisi.Name = "DgAnahtarSayisi";
            this.DgAnahtarSayisi.ReadOnly = true;
            // 
            // txtManOdaNo
            // 
            this.txtManOdaNo.Location = new System.Drawing.Point(79, 7);
            this.txtManOdaNo.Name = "txtManOdaNo";
            this.txtManOdaNo.Size = new System.Drawing.Size(60, 20);
            this.txtManOdaNo.TabIndex = 3;
            // 
            // ZentatorToolTip
            // 
            this.ZentatorToolTip.IsBalloon = true;
            this.ZentatorToolTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.ZentatorToolTip.ToolTipTitle = "Zentator KapıKart";
            // 
            // cbKnklyn
            // 
            this.cbKnklyn.AutoSize = true;
            this.cbKnklyn.Location = new System.Drawing.Point(6, 42);
            this.cbKnklyn.Name = "cbKnklyn";
            this.cbKnklyn.Size = new System.Drawing.Size(93, 17);
            this.cbKnklyn.TabIndex = 4;
            this.cbKnklyn.Text = "Konaklayanlar";
            this.ZentatorToolTip.SetToolTip(this.cbKnklyn, "Şu an otelde konaklayan misafirlerin  hepsini getirir");
            this.cbKnklyn.UseVisualStyleBackColor = true;
            this.cbKnklyn.Click += new System.EventHandler(this.cbKnklyn_CheckedChanged);
            // 
            // cbRez
            // 
            this.cbRez.AutoSize = true;
            this.cbRez.Checked = true;
            this.cbRez.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbRez.Location = new System.Drawing.Point(6, 19);
            this.cbRez.Name = "cbRez";
            this.cbRez.Size = new System.Drawing.Size(99, 17);
            this.cbRez.TabIndex = 3;
            this.cbRez.Text = "Rezervasyonlar";
            this.ZentatorToolTip.SetToolTip(this.cbRez, "Bugün gelecek olanlar");
            this.cbRez.UseVisualStyleBackColor = true;
            this.cbRez.Click += new System.EventHandler(this.cbRez_CheckedChanged);
            // 
            // btnKartSil
            // 
            this.btnKartSil.Enabled = false;
            this.btnKartSil.Image = ((System.Drawing.Image)(resources.GetObject("btnKartSil.Image")));
            this.btnKartSil.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnKartSil.Location = new System.Drawing.Point(602, 86);
            this.btnKartSil.Name = "btnKartSil";
            this.btnKartSil.Size = new System.Drawing.Size(127, 34);
            this.btnKartSil.TabIndex = 7;
            this.btnKartSil.Text = "Kart Sil\r\n\r\n";
            this.ZentatorToolTip.SetToolTip(this.btnKartSil, "Seçili olan misafirin kart bilgisini sil");
            this.btnKartSil.UseVisualStyleBackColor = true;
            this.btnKartSil.Click += new System.EventHandler(this.btnKartSil_Click);
            // 
            // btnKartYaz
            // 
            this.btnKartYaz.Image = ((System.Drawing.Image)(resources.GetObject("btnKartYaz.Image")));
            this.btnKartYaz.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnKartYaz.Location = new System.Drawing.Point(469, 46);
            this.btnKartYaz.Name = "btnKartYaz";
            this.btnKartYaz.Size = new System.Drawing.Size(127, 74);
            this.btnKartYaz.TabIndex = 5;
            this.btnKartYaz.Text = "Kart Yaz\r\n";
            this.ZentatorToolTip.SetToolTip(this.btnKartYaz, "Seçili olan misafir için kart yaz");
            this.btnKartYaz.UseVisualStyleBackColor = true;
            this.btnKartYaz.Click += new System.EventHandler(this.btnKartYaz_Click);
            // 
            // txtSiraNo
            // 
            this.txtSiraNo.Location = new System.Drawing.Point(77, 11);
            this.txtSiraNo.Name = "txtSiraNo";
            this.txtSiraNo.ReadOnly = true;
            this.txtSiraNo.Size = new System.Drawing.Size(45, 20);
            this.txtSiraNo.TabIndex = 1;
            // 
            // pnlUst
            // 
            this.pnlUst.Controls.Add(this.button1);
            this.pnlUst.Controls.Add(this.cbRackH);
            this.pnlUst.Controls.Add(this.groupBox2);
            this.pnlUst.Controls.Add(this.btnKartSil);
            this.pnlUst.Controls.Add(this.btnKartOku);
            this.pnlUst.Controls.Add(this.btnKartYaz);
            this.pnlUst.Controls.Add(this.cbKlima);
            this.pnlUst.Controls.Add(this.cbMaster);
            this.pnlUst.Controls.Add(this.groupBox1);
            this.pnlUst.Controls.Add(this.TbPcKartyaz);
            this.pnlUst.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlUst.Location = new System.Drawing.Point(0, 0);
            this.pnlUst.Name = "pnlUst";
            this.pnlUst.Size = new System.Drawing.Size(896, 129);
            this.pnlUst.TabIndex = 2;
            // 
            // button1
            // 
            this.button1.Enabled = false;
            this.button1.Location = new System.Drawing.Point(602, 22);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(127, 23);
            this.button1.TabIndex = 10;
            this.button1.Text = "Refresh Connect";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // cbRackH
            // 
            this.cbRackH.AutoSize = true;
            this.cbRackH.Location = new System.Drawing.Point(741, 22);
            this.cbRackH.Name = "cbRackH";
            this.cbRackH.Size = new System.Drawing.Size(91, 17);
            this.cbRackH.TabIndex = 9;
            this.cbRackH.Text = "Rack Halinde";
            this.cbRackH.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbKnklyn);
            this.groupBox2.Controls.Add(this.cbRez);
            this.groupBox2.Location = new System.Drawing.Point(735, 46);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(154, 74);
            this.groupBox2.TabIndex = 8;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Rezervazyon Durumu";
            // 
            // btnKartOku
            // 
            this.btnKartOku.Enabled = false;
            this.btnKartOku.Image = ((System.Drawing.Image)(resources.GetObject("btnKartOku.Image")));
            this.btnKartOku.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnKartOku.Location = new System.Drawing.Point(602, 46);
            this.btnKartOku.Name = "btnKartOku";
            this.btnKartOku.Size = new System.Drawing.Size(127, 38);
            this.btnKartOku.TabIndex = 6;
            this.btnKartOku.Text = "Kart Oku\r\n";
            this.btnKartOku.UseVisualStyleBackColor = true;
            this.btnKartOku.Click += new System.EventHandler(this.btnKartOku_Click);
            // 
            // cbKlima
            // 
            this.cbKlima.AutoSize = true;
            this.cbKlima.Location = new System.Drawing.Point(533, 22);
            this.cbKlima.Name = "cbKlima";
            this.cbKlima.Size = new System.Drawing.Size(51, 17);
            this.cbKlima.TabIndex = 4;
            this.cbKlima.Text = "Klima";
            this.cbKlima.UseVisualStyleBackColor = true;
            // 
            // cbMaster
            // 
            this.cbMaster.AutoSize = true;
            this.cbMaster.Location = new System.Drawing.Point(469, 22);
            this.cbMaster.Name = "cbMaster";
            this.cbMaster.Size = new System.Drawing.Size(58, 17);
            this.cbMaster.TabIndex = 3;
            this.cbMaster.Text = "Master";
            this.cbMaster.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.cbxOncelik);
            this.groupBox1.Controls.Add(this.cbPD);
            this.groupBox1.Controls.Add(this.cbDeadB);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox1.Location = new System.Drawing.Point(324, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(139, 129);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Seçenekler";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(45, 73);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Öncelik";
            // 
            // cbxOncelik
            // 
            this.cbxOncelik.FormattingEnabled = true;
            this.cbxOncelik.Location = new System.Drawing.Point(7, 70);
            this.cbxOncelik.Name = "cbxOncelik";
            this.cbxOncelik.Size = new System.Drawing.Size(34, 21);
            this.cbxOncelik.TabIndex = 2;
            // 
            // cbPD
            // 
            this.cbPD.AutoSize = true;
            this.cbPD.Location = new System.Drawing.Point(7, 46);
            this.cbPD.Name = "cbPD";
            this.cbPD.Size = new System.Drawing.Size(81, 17);
            this.cbPD.TabIndex = 1;
            this.cbPD.Text = "Public Door";
            this.cbPD.UseVisualStyleBackColor = true;
            // 
            // cbDeadB
            // 
            this.cbDeadB.AutoSize = true;
            this.cbDeadB.Location = new System.Drawing.Point(7, 22);
            this.cbDeadB.Name = "cbDeadB";
            this.cbDeadB.Size = new System.Drawing.Size(70, 17);
            this.cbDeadB.TabIndex = 0;
            this.cbDeadB.Text = "DeadBolt";
            this.cbDeadB.UseVisualStyleBackColor = true;
            // 
            // TbPcKartyaz
            // 
            this.TbPcKartyaz.Controls.Add(this.tabPage1);
            this.TbPcKartyaz.Controls.Add(this.tabPage2);
            this.TbPcKartyaz.Dock = System.Windows.Forms.DockStyle.Left;
            this.TbPcKartyaz.Location = new System.Drawing.Point(0, 0);
            this.TbPcKartyaz.Name = "TbPcKartyaz";
            this.TbPcKartyaz.SelectedIndex = 0;
            this.TbPcKartyaz.Size = new System.Drawing.Size(324, 129);
            this.TbPcKartyaz.TabIndex = 1;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.btnKartNoSil);
            this.tabPage1.Controls.Add(this.txtKarNo);
            this.tabPage1.Controls.Add(this.txtCOUTTIME);
            this.tabPage1.Controls.Add(this.txtCOUT);
            this.tabPage1.Controls.Add(this.txtCINTIME);
            this.tabPage1.Controls.Add(this.txtCIN);
            this.tabPage1.Controls.Add(this.txtGuestName);
            this.tabPage1.Controls.Add(this.txtSiraNo);
            this.tabPage1.Controls.Add(this.txtOdaNo);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(316, 103);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Otomatik";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // txtOdaNo
            // 
            this.txtOdaNo.Location = new System.Drawing.Point(6, 11);
            this.txtOdaNo.Name = "txtOdaNo";
            this.txtOdaNo.ReadOnly = true;
            this.txtOdaNo.Size = new System.Drawing.Size(65, 20);
            this.txtOdaNo.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.dateTimePicker2);
            this.tabPage2.Controls.Add(this.dateTimePicker1);
            this.tabPage2.Controls.Add(this.txtManOdaNo);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.label3);
            this.tabPage2.Controls.Add(this.label2);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(316, 103);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Manuel";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // dateTimePicker2
            // 
            this.dateTimePicker2.Location = new System.Drawing.Point(79, 61);
            this.dateTimePicker2.Name = "dateTimePicker2";
            this.dateTimePicker2.Size = new System.Drawing.Size(148, 20);
            this.dateTimePicker2.TabIndex = 5;
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(896, 382);
            this.Controls.Add(this.pnlOrt);
            this.Controls.Add(this.pnlUst);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Zentator Kapıkart Bas";
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.Shown += new System.EventHandler(this.FrmMain_Shown);
            this.SizeChanged += new System.EventHandler(this.FrmMain_SizeChanged);
            this.pnlOrt.ResumeLayout(false);
            this.tbGuest.ResumeLayout(false);
            this.tbLog.ResumeLayout(false);
            this.tbLog.PerformLayout();
            this.tbManuel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DGVGuests)).EndInit();
            this.pnlUst.ResumeLayout(false);
            this.pnlUst.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.TbPcKartyaz.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DateTimePicker dateTimePicker1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnKartNoSil;
        private System.Windows.Forms.ToolTip ZentatorToolTip;
        private System.Windows.Forms.TextBox txtKarNo;
        private System.Windows.Forms.TextBox txtCOUTTIME;
        private System.Windows.Forms.TextBox txtCOUT;
        private System.Windows.Forms.TextBox txtCINTIME;
        private System.Windows.Forms.TextBox txtCIN;
        private System.Windows.Forms.TextBox txtGuestName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel pnlOrt;
        private System.Windows.Forms.TabControl tbGuest;
        private System.Windows.Forms.TabPage tbLog;
        private System.Windows.Forms.TextBox txtLog;
        private System.Windows.Forms.TabPage tbManuel;
        private System.Windows.Forms.DataGridView DGVGuests;
        private System.Windows.Forms.DataGridViewTextBoxColumn DgOdaNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn DgSiraNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn DgMisafirAdi;
        private System.Windows.Forms.DataGridViewTextBoxColumn DgGelisTarihi;
        private System.Windows.Forms.DataGridViewTextBoxColumn DgAyrilisTarihi;
        private System.Windows.Forms.DataGridViewTextBoxColumn DgGelisSaati;
        private System.Windows.Forms.DataGridViewTextBoxColumn DgAyrilisSaati;
        private System.Windows.Forms.DataGridViewTextBoxColumn DgKartNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn DgAnahtarSayisi;
        private System.Windows.Forms.TextBox txtManOdaNo;
        private System.Windows.Forms.CheckBox cbKnklyn;
        private System.Windows.Forms.CheckBox cbRez;
        private System.Windows.Forms.Button btnKartSil;
        private System.Windows.Forms.Button btnKartYaz;
        private System.Windows.Forms.TextBox txtSiraNo;
        private System.Windows.Forms.Panel pnlUst;
        private System.Windows.Forms.CheckBox cbRackH;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnKartOku;
        private System.Windows.Forms.CheckBox cbKlima;
        private System.Windows.Forms.CheckBox cbMaster;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbxOncelik;
        private System.Windows.Forms.CheckBox cbPD;
        private System.Windows.Forms.CheckBox cbDeadB;
        private System.Windows.Forms.TabControl TbPcKartyaz;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TextBox txtOdaNo;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.DateTimePicker dateTimePicker2;
        private System.Windows.Forms.Button button1;
    }
}

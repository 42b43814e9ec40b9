/*
 * Login dialog whose boxes are prefilled from Credentials.txt in the current directory. Giriş (or
 * Enter) copies the four boxes into the public fields and sets confirmed before closing; Vazgeç
 * (or Escape) closes with confirmed still false, so callers check confirmed before using the
 * fields.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace KapiKart
{
    public partial class FrmLogin : Form
    {
        public bool confirmed = false;
        public string Tenant = "";
        public string user = "";
        public string password = "";
        public string deviceId = "";
        public string exeFileName = "";

        String startupPath = System.Environment.CurrentDirectory + "\\Credentials.txt";

        public FrmLogin()
        {
            InitializeComponent();

            if (File.Exists(startupPath))
            {
                // Removing \r makes CRLF and LF files split alike. The first four lines fill the
                // boxes, the fifth is skipped, and a missing line gives null, hence the ?? "".
                string[] values = File.ReadAllText(startupPath).Replace("\r", "").Split('\n');
                txtTenant.Text = values.ElementAtOrDefault(0) ?? "";
                txtUser.Text = values.ElementAtOrDefault(1) ?? "";
                txtPassword.Text = values.ElementAtOrDefault(2) ?? "";
                txtDeviceId.Text = values.ElementAtOrDefault(3) ?? "";
                exeFileName = (values.ElementAtOrDefault(5) ?? "").Replace(" ", "").Replace("@", "");
            }
        }

        private void btnGiris_Click(object sender, EventArgs e)
        {
            Tenant = txtTenant.Text;
            user = txtUser.Text;
            password = txtPassword.Text;
            deviceId = txtDeviceId.Text;
            confirmed = true;
            Close();
        }

        private void btnVazgec_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}

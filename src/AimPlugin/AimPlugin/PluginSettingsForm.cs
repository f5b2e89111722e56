namespace Zensavio
{
    using System.Windows.Forms;
    using AccCoreLib;

    // FenneLia's settings dialog, opened by AIM's plug-in preferences command: it shows the AIM account it serves.
    public class PluginSettingsForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label m_AccountLabel;
        private System.Windows.Forms.Button m_OkButton;

        public PluginSettingsForm(AccCoreLib.AccSession session)
        {
            InitializeComponent();
            try
            {
                m_AccountLabel.Text = "FenneLia serves the AIM account " + ((IAccSession)session).Identity;
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);
            }
        }

        private void InitializeComponent()
        {
            this.m_AccountLabel = new System.Windows.Forms.Label();
            this.m_OkButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_AccountLabel
            // 
            this.m_AccountLabel.Location = new System.Drawing.Point(12, 12);
            this.m_AccountLabel.Size = new System.Drawing.Size(260, 40);
            // 
            // m_OkButton
            // 
            this.m_OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_OkButton.Location = new System.Drawing.Point(197, 60);
            this.m_OkButton.Text = "OK";
            // 
            // PluginSettingsForm
            // 
            this.AcceptButton = this.m_OkButton;
            this.ClientSize = new System.Drawing.Size(284, 95);
            this.Controls.Add(this.m_AccountLabel);
            this.Controls.Add(this.m_OkButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "FenneLia Settings";
            this.ResumeLayout(false);
        }
    }
}

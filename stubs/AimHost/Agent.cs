// Stand-in for the telephone device agent, another program that isn't here: a hidden window that
// sends FenneLia GenericAgentCMD commands and prints each status it gets back, encoded and decoded
// with the plug-in's own SLAgentProxy.
namespace Zensavio
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    public class Agent : Form
    {
        private readonly SLAgentProxy m_proxy = new SLAgentProxy();
        private readonly TextWriter m_output;

        public Agent(IntPtr pluginWindow, TextWriter output)
        {
            m_output = output;
            m_proxy.AgentWindowHandle = pluginWindow.ToInt32();
            CreateHandle();
        }

        // args: the command's number (HOOK_STATE_CHANGE, VOIP_MODE_CHANGE), else arg2 and arg3 split by '|'.
        public void Send(FenneLia.GenericAgentCMD cmd, string args)
        {
            int h = 0;
            if (cmd == FenneLia.GenericAgentCMD.GAC_PING)
            {
                h = Handle.ToInt32();
            }
            else if (cmd == FenneLia.GenericAgentCMD.GAC_HOOK_STATE_CHANGE || cmd == FenneLia.GenericAgentCMD.GAC_VOIP_MODE_CHANGE)
            {
                int.TryParse(args, out h);
                args = "";
            }
            string[] arg = (args + "|").Split('|');
            m_proxy.SendMessageToAgent((int)cmd, h, arg[0], arg[1], "");
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == SLAgentProxy.WM_COPYDATA)
            {
                SLAgentProxy.COPYDATASTRUCT cds = (SLAgentProxy.COPYDATASTRUCT)m.GetLParam(typeof(SLAgentProxy.COPYDATASTRUCT));
                int status = 0;
                int arg1 = 0;
                string arg2 = "";
                string arg3 = "";
                string arg4 = "";
                m_proxy.GetMessageFromAgent(ref cds, ref status, ref arg1, ref arg2, ref arg3, ref arg4);
                m_output.WriteLine(("agent <- " + (FenneLia.GenericAgentSTATUS)status + " " + arg1 + " " + arg2 + " " + arg3 + " " + arg4).TrimEnd());
            }
            base.WndProc(ref m);
        }
    }
}

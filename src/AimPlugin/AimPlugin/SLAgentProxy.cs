namespace Zensavio
{
    using System;
    using System.Runtime.InteropServices;

    // The plug-in's link to the telephone device agent: one WM_COPYDATA message each way, whose dwData is
    // the command or status number and whose data is one Unicode string of arg1 (in digits), arg2, arg3
    // and arg4 joined by tabs, with cbData its length in bytes with the closing null.
    public class SLAgentProxy
    {
        public const int WM_COPYDATA = 0x004A;

        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        public int AgentWindowHandle { get; set; }

        public void SendMessageToAgent(int status, int arg1, string arg2, string arg3, string arg4)
        {
            string data = arg1.ToString() + "\t" + arg2 + "\t" + arg3 + "\t" + arg4;
            COPYDATASTRUCT cds;
            cds.dwData = (IntPtr)status;
            cds.cbData = (data.Length + 1) * 2;
            cds.lpData = Marshal.StringToHGlobalUni(data);
            try
            {
                SendMessage((IntPtr)AgentWindowHandle, WM_COPYDATA, IntPtr.Zero, ref cds);
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);
            }
            finally
            {
                Marshal.FreeHGlobal(cds.lpData);
            }
        }

        public void GetMessageFromAgent(ref COPYDATASTRUCT cds, ref int cmd, ref int h, ref string arg2, ref string arg3, ref string arg4)
        {
            string[] args = Marshal.PtrToStringUni(cds.lpData, cds.cbData / 2 - 1).Split('\t');
            cmd = (int)cds.dwData;
            h = int.Parse(args[0]);
            arg2 = args[1];
            arg3 = args[2];
            arg4 = args[3];
        }
    }
}

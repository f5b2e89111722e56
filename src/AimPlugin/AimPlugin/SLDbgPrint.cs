using System;
using System.Runtime.InteropServices;

namespace Zensavio
{
    class SLDbgPrint
    {

        /// <summary>
        /// Native logger; every wrapper below passes its level (0 to 4) and the same module name,
        /// so only the level separates messages.
        /// </summary>
        [DllImport("SLUtils.dll", EntryPoint = "DebugPrint")]
        private static extern void SLDebugPrint(int dbgLevel, string moduleName, string msg);


        public static void D0(string msg)
        {
            SLDebugPrint(0, "FenneLia", msg);
        }
        /// <summary>
        /// Writes a banner-framed exception report at level 0, one line per stack frame.
        /// </summary>
        public static void D0(Exception e)
        {
            D0("***********************************************************");
            D0("Exception in :" + e.TargetSite);
            D0("Error: " + e.Message);
            // Splitting on '\n' alone can leave '\r' at line ends; the Trim check skips
            // whitespace-only pieces.
            foreach (string s in e.StackTrace.Split('\n'))
            {
                if (s.Trim() != "")
                {
                    D0("[ " + s + "]");
                }
            }
            D0("***********************************************************");
        }

        public static void D1(string msg)
        {
            SLDebugPrint(1, "FenneLia", msg);
        }
        /// <summary>
        /// Same report as D0(Exception), at level 1.
        /// </summary>
        public static void D1(Exception e)
        {
            D1("***********************************************************");
            D1("Exception in :" + e.TargetSite);
            D1("Error: " + e.Message);
            foreach (string s in e.StackTrace.Split('\n'))
            {
                if (s.Trim() != "")
                {
                    D1("[ " + s + "]");
                }
            }
            D1("***********************************************************");
        }
        public static void D2(string msg)
        {
            SLDebugPrint(2, "FenneLia", msg);
        }
        public static void D3(string msg)
        {
            SLDebugPrint(3, "FenneLia", msg);
        }
        public static void D4(string msg)
        {
            SLDebugPrint(4, "FenneLia", msg);
        }
    }
}

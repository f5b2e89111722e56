// Stand-in for AIM, the host program that loads FenneLia: it builds the AccCoreLib stand-in session,
// creates the plug-in and calls Init as AIM does, plays the device agent (Agent.cs), and runs typed
// commands, one a line from standard input, on the UI thread. Usage: AimHost me1 Buddies:pal1,pal2 Work:pal3
namespace Zensavio
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using AccCoreLib;

    public class AimHost
    {
        // This machine's audio devices: the defaults first, then the TLink USB handset.
        private static readonly object[] s_inputDevices = { "Microphone (Built-in Audio)", "Microphone (TLink USB Audio)" };
        private static readonly object[] s_outputDevices = { "Speakers (Built-in Audio)", "Speakers (TLink USB Audio)" };

        public AimHost(string[] args, TextWriter agentOutput)
        {
            Session = new AccSession(args[0], s_inputDevices, s_outputDevices);
            for (int i = 1; i < args.Length; i++)
            {
                string[] group = (args[i] + ":").Split(':');
                Session.AddGroup(group[0], group[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            }
            Plugin = new FenneLia();
            Plugin.Init(Session, new AccPluginInfo());
            Agent = new Agent(Plugin.Handle, agentOutput);
        }

        public AccSession Session { get; private set; }
        public FenneLia Plugin { get; private set; }
        public Agent Agent { get; private set; }

        // One typed command: an agent command (GenericAgentCMD without GAC_) or one of AIM's.
        public void Run(string line)
        {
            string word = line.Trim().Split(' ')[0];
            string rest = line.Trim().Substring(word.Length).Trim();
            FenneLia.GenericAgentCMD cmd;
            try
            {
                switch (word)
                {
                    case "": break;
                    case "register": FenneLia.RegisterFunction(typeof(FenneLia)); break;
                    case "unregister": FenneLia.UnregisterFunction(typeof(FenneLia)); break;
                    case "signon": Session.SignOn(); break;
                    case "signoff": Session.SignOff(); break;
                    case "ring": Session.Ring(rest); break;
                    case "pickup": Session.Pickup(); break;
                    case "bye": Session.Bye(); break;
                    case "prefs":
                        if (Plugin.QueryStatus(-1, null))
                        {
                            Plugin.Exec(-1, null);
                        }
                        break;
                    case "quit":
                        Plugin.Shutdown();
                        Environment.Exit(0);
                        break;
                    default:
                        if (!Enum.TryParse("GAC_" + word, out cmd))
                        {
                            throw new ArgumentException("Unknown command " + word);
                        }
                        Agent.Send(cmd, rest);
                        break;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
            }
        }

        [STAThread]
        public static void Main(string[] args)
        {
            AimHost host = new AimHost(args.Length > 0 ? args : new[] { "me1" }, Console.Out);
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    host.Agent.BeginInvoke(new Action<string>(host.Run), line);
                }
                host.Agent.BeginInvoke(new Action<string>(host.Run), "quit");
            });
            reader.IsBackground = true;
            reader.Start();
            Application.Run();
        }

        // What Windows does for the user32 stand-in's SendMessage: the message goes to the WndProc of the
        // control that owns the handle, on its thread; a handle that no control owns gets 0.
        private delegate IntPtr WindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern void SetWindowProc(WindowProc windowProc);

        private static readonly WindowProc s_windowProc = DeliverMessage;
        private static readonly MethodInfo s_controlWndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);

        static AimHost()
        {
            SetWindowProc(s_windowProc);
        }

        private static IntPtr DeliverMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
            {
                return IntPtr.Zero;
            }
            Func<IntPtr> deliver = () =>
            {
                object[] message = { Message.Create(hWnd, msg, wParam, lParam) };
                s_controlWndProc.Invoke(control, message);
                return ((Message)message[0]).Result;
            };
            return control.InvokeRequired ? (IntPtr)control.Invoke(deliver) : deliver();
        }
    }
}

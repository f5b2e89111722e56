namespace Zensavio
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using AccCoreLib;
    using Microsoft.Win32;
    using Xunit;

    // Each test joins FenneLia as AimHost does (stand-in session, Init, agent stand-in) and types AimHost's commands.
    public class FenneLiaTests
    {
        const string Defaults = "Microphone (Built-in Audio)|Speakers (Built-in Audio)";
        const string TLink = "Microphone (TLink USB Audio)|Speakers (TLink USB Audio)";

        private readonly StringWriter m_agent = new StringWriter();
        private readonly AimHost m_host;

        public FenneLiaTests()
        {
            m_host = new AimHost(new[] { "me1", "Buddies:pal1,pal2", "Work:pal3" }, m_agent);
        }

        // What the agent got while the commands ran.
        private string[] Run(params string[] commands)
        {
            int start = m_agent.ToString().Length;
            foreach (string command in commands)
            {
                m_host.Run(command);
            }
            return m_agent.ToString().Substring(start).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private string Devices()
        {
            IAccAvManager av = (IAccAvManager)m_host.Session.GetSecondaryManager((short)AccSecondarySessionServiceId.SERVICEID_AUDIO);
            return av.get_Property(AccAvManagerProp.AMP_AUDIO_INPUT_DEVICE) + "|" + av.get_Property(AccAvManagerProp.AMP_AUDIO_OUTPUT_DEVICE);
        }

        [Fact]
        public void RegisterWritesThePluginKeyAndUnregisterRemovesIt()
        {
            string key = @"Software\America Online\AIM\Plugins\{" + typeof(FenneLia).GUID + "}";
            FenneLia.RegisterFunction(typeof(FenneLia));
            using (RegistryKey plugin = Registry.LocalMachine.OpenSubKey(key))
            {
                Assert.Equal("FenneLia", plugin.GetValue("Name"));
                Assert.StartsWith("AIM Plug-in (Installed ", (string)plugin.GetValue("Description"));
                Assert.Equal(typeof(FenneLia).Assembly.GetName().Version.ToString(), plugin.GetValue("Version"));
            }
            FenneLia.UnregisterFunction(typeof(FenneLia));
            Assert.Null(Registry.LocalMachine.OpenSubKey(key));
        }

        [Fact]
        public void SignOnAndOffReportTheClientStatus()
        {
            Assert.Equal(new[] { "agent <- GAS_CLIENT_STATUS 1 me1", "agent <- GAS_CLIENT_STATUS 0 me1" }, Run("PING", "signon", "signoff").Skip(2).Distinct());
        }

        [Fact]
        public void PingIsAnsweredWithPongAndTheClientStatus()
        {
            Assert.Equal(new[] { "agent <- GAS_PONG 0", "agent <- GAS_CLIENT_STATUS 0" }, Run("PING"));
            Run("signon");
            Assert.Equal(new[] { "agent <- GAS_PONG 1 me1", "agent <- GAS_CLIENT_STATUS 1 me1" }, Run("PING"));
        }

        [Fact]
        public void WithoutPingFor10SecondsThePluginIsDisabledUntilTheNextPing()
        {
            Run("PING", "SET_AUDIO " + TLink, "INITIATE 5551234567");
            Stopwatch silence = Stopwatch.StartNew();
            while (silence.ElapsedMilliseconds < 10500)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.Equal(Defaults, Devices());
            Assert.Empty(Run("signon"));
            Assert.Equal(new[] { "agent <- GAS_PONG 1 me1", "agent <- GAS_CLIENT_STATUS 1 me1" }, Run("PING"));
        }

        [Fact]
        public void CallsUseTheAgentsTLinkDevicesAndAnUnknownDeviceIsRefused()
        {
            Run("PING", "SET_AUDIO No Microphone|No Speakers", "INITIATE 5551234567");
            Assert.Equal(Defaults, Devices());
            Run("HANGUP", "SET_AUDIO " + TLink, "INITIATE 5551234567");
            Assert.Equal(TLink, Devices());
        }

        [Fact]
        public void InitiateCallsTheNormalisedNumberAndReportsAFailedCall()
        {
            string callee = null;
            m_host.Session.OnSecondarySessionStateChange += (session, call, state, hr) => callee = (string)call.get_Property((int)AccSessionProp.SESS_REMOTE_USER_NAME);
            Run("PING", "SET_AUDIO " + TLink, "INITIATE (555) 123-4567");
            Assert.Equal(TLink, Devices());
            Assert.Equal(new[] { "agent <- GAS_CALL_IN_PROGRESS 0" }, Run("pickup"));
            Assert.Equal("5551234567", callee);
            Assert.Equal(new[] { "agent <- GAS_CALL_FAILED 0" }, Run("INITIATE"));
        }

        [Fact]
        public void AnIncomingCallIsAnnouncedAndAnsweredOnTLink()
        {
            Assert.Equal(new[] { "agent <- GAS_CALL_INCOMING 0 pal1" }, Run("PING", "SET_AUDIO " + TLink, "ring pal1").Skip(2));
            Assert.Equal(new[] { "agent <- GAS_CALL_IN_PROGRESS 0" }, Run("ANSWER"));
            Assert.Equal(TLink, Devices());
        }

        [Fact]
        public void HoldAndResumeTheCallOnlyWhenThereIsOne()
        {
            AccSecondarySessionState? callState = null;
            m_host.Session.OnSecondarySessionStateChange += (session, call, state, hr) => callState = state;
            Run("PING", "PUT_HOLD", "RESUME");
            Assert.Null(callState);
            Run("SET_AUDIO " + TLink, "ring pal1", "ANSWER", "PUT_HOLD");
            Assert.Equal(AccSecondarySessionState.SSS_ON_HOLD, callState);
            Run("RESUME");
            Assert.Equal(AccSecondarySessionState.SSS_RUNNING, callState);
            Assert.Equal(TLink, Devices());
        }

        [Fact]
        public void HangupHereOrThereFinishesTheCallAndRestoresDefaultAudio()
        {
            Run("PING", "SET_AUDIO " + TLink, "ring pal1", "ANSWER");
            Assert.Equal(new[] { "agent <- GAS_CALL_FINISHED 0" }, Run("HANGUP"));
            Assert.Equal(Defaults, Devices());
            Run("INITIATE 5551234567", "pickup");
            Assert.Equal(new[] { "agent <- GAS_CALL_FINISHED 0" }, Run("bye"));
            Assert.Equal(Defaults, Devices());
        }

        [Fact]
        public void ShutdownRestoresDefaultAudio()
        {
            Run("PING", "SET_AUDIO " + TLink, "INITIATE 5551234567");
            m_host.Plugin.Shutdown();
            Assert.Equal(Defaults, Devices());
        }

        [Fact]
        public void GetContactsSendsEveryBuddyGroupByGroupThenTheEndMarker()
        {
            Assert.Equal(new[] { "agent <- GAS_CONTACT_LIST 0 pal1 pal1", "agent <- GAS_CONTACT_LIST 1 pal2 pal2", "agent <- GAS_CONTACT_LIST 2 pal3 pal3", "agent <- GAS_CONTACT_LIST -1" },
                Run("PING", "GET_CONTACTS").Skip(2).Take(4));
        }

        [Fact]
        public void PrefsShowsTheSettingsDialogForTheSessionUntilOk()
        {
            Assert.False(m_host.Plugin.QueryStatus(1, null));
            string shown = null;
            EventHandler pressOk = (sender, e) =>
            {
                PluginSettingsForm form = Application.OpenForms.OfType<PluginSettingsForm>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    shown = string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text));
                    ((Button)form.AcceptButton).PerformClick();
                }
            };
            Application.Idle += pressOk;
            m_host.Run("prefs");
            Application.Idle -= pressOk;
            Assert.Contains("me1", shown);
        }
    }
}

namespace Zensavio
{
    using System;
    using System.ComponentModel;
    using Microsoft.Win32;    
    using System.Windows.Forms;
    using AccCoreLib;
    using System.Runtime.InteropServices;

    [Guid("63683153-5668-716E-696F-655269535543")]    
	public class FenneLia : System.Windows.Forms.Form, IAccPlugin, IAccCommandTarget
    {
        const int ID_SETSPEEDDIAL_COMMAND = 1;
        
        public enum GenericAgentSTATUS
        {
            GAS_NULL = 0,
            GAS_CALL_INCOMING = 1,
            GAS_CALL_REJECTED = 2,
            GAS_CALL_IN_PROGRESS = 3,
            GAS_CALL_FINISHED = 4,
            GAS_CALL_HOLD = 5,
            GAS_CALL_RESUMED = 6,
            GAS_PONG = 7,                   // 7. From now on STATUS ARE !=CMD !
            GAS_CLIENT_STATUS = 8,          // Arg1 = 1 logon ,= 2 logoff , arg2 = node ID
            GAS_CONTACT_LIST = 9,
            GAS_CALL_FAILED  = 16,          
            GAS_LAST = 0xffff               // To avoid conficts with cmds and user statuses this is ver. important!      
        } ;

        public enum GenericAgentCMD
        {
            GAC_NULL = 1,                   // No command.
            GAC_ANSWER = 2,                 // no args.
            GAC_REJECT = 3,                 // no args.
            GAC_INITIATE = 4,               // arg1 = Destination , arg2 = transport option(not used) , arg3 = phone number/name (optional)				
            GAC_PUT_HOLD = 5,               // no args.
            GAC_RESUME = 6,                 // no args.
            GAC_PING = 7,                   // arg1 = HANDLE. no other args. reponse is GAS_PONG				
            GAC_HANGUP = 8,                 // no args
            GAC_DTMF_EVENT = 9,                 // arg1 - String (optional!) list of DTMF to send when the call goes thru.
            // Added for the Agent
            GAC_HOOK_STATE_CHANGE = 16,     // Hook state changed.
            GAC_VOIP_MODE_CHANGE = 17,      // VOIP mode changed
            GAC_DEV_INFO = 18,              // Send firmware info.
            GAC_SET_AUDIO = 19,             // Arg2 = Input Device name.Arg3 = Output device name.
            GAC_GET_CONTACTS = 20,          
			GAC_LAST = 0xffff               // To avoid conficts with cmds and user statuses this is ver. important!
        } ;

        public enum GenericAgentClientStatus
        {
            GACS_OFFLINE = 0,
            GACS_ONLINE = 1,
            GACS_DND = 2,
            GACS_LAST = 3
        } ;
        public enum GenericAgentAudioCommand
        {
            GAAC_TLINK = 1,
            GAAC_DEFAULT = 2,
            GAAC_LAST =3 
        } ;

        private AccCoreLib.AccSession m_session = null;
        private AccCoreLib.IAccSecondarySession m_secondarySession = null;
        private AccCoreLib.IAccPluginInfo m_PluginInfo;
        private AccCoreLib.IAccAvManager m_secondaryManager = null;

        private SLAgentProxy m_AgentProxy;
        private AccCoreLib.AccSessionState m_State;
        
        private string m_TLinkAudioInDevName;
        private string m_TLinkAudioOutDevName;
        private string m_DefaultAudioInDevName;
        private string m_DefaultAudioOutDevName;
        private string m_CurrentSessionUser = "";
        private bool m_TlinkAudioSet = false;

        #region DEVICE ENABLE/DISABLE management
        // ------------------------------------------------------
        // private class members 
        private bool                m_DeviceEnabled = true;
        private System.Windows.Forms.Timer PingPongTimer;
        private System.ComponentModel.IContainer components;
        
        #endregion



        public FenneLia()
        {
            SLDbgPrint.D0("Constructor");
            m_AgentProxy = new SLAgentProxy();
            m_DeviceEnabled = true; 
            m_State = AccCoreLib.AccSessionState.ASS_AIMOFFLINE;
            InitializeComponent();
        }

        private void PrintCurrentAudioSettings()
        {
            try
            {
                string audioDevName = (string) m_secondaryManager.get_Property(AccCoreLib.AccAvManagerProp.AMP_AUDIO_INPUT_DEVICE);
                SLDbgPrint.D0("Current Audio Input Device : " + audioDevName);
                audioDevName = (string) m_secondaryManager.get_Property(AccCoreLib.AccAvManagerProp.AMP_AUDIO_OUTPUT_DEVICE);
                SLDbgPrint.D0("Current Audio Output Device : " + audioDevName);
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);
            }
        }

        private void SetAudio(string aIn, string aOut)
        {
            try
            {
                m_secondaryManager.set_Property(AccCoreLib.AccAvManagerProp.AMP_AUDIO_OUTPUT_DEVICE, aOut);
                m_secondaryManager.set_Property(AccCoreLib.AccAvManagerProp.AMP_AUDIO_INPUT_DEVICE, aIn);
                PrintCurrentAudioSettings();
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);
            }
        }
        public void SetAudioToTlink()
        {
            SLDbgPrint.D0("Setting TLink audio devices");
            try
            {
                SetAudio(m_TLinkAudioInDevName, m_TLinkAudioOutDevName);
                m_TlinkAudioSet = true;
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);
            }
        }
        public void SetAudioToDefault()
        {
            try
            {
                SLDbgPrint.D0("Setting default devices");
                SetAudio(m_DefaultAudioInDevName, m_DefaultAudioOutDevName);
                m_TlinkAudioSet = false;

            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);
            }
        }

        
        public void SetupAudio(AccCoreLib.AccSession session, AccCoreLib.IAccPluginInfo pluginInfo)
        {
            
            try
            {
                m_secondaryManager = (AccCoreLib.IAccAvManager) session.GetSecondaryManager((short)AccCoreLib.AccSecondarySessionServiceId.SERVICEID_AUDIO);
                SLDbgPrint.D0("Got secondary manager " + m_secondaryManager.ToString());


                object[] audioDevices = (object[]) m_secondaryManager.get_Property(AccCoreLib.AccAvManagerProp.AMP_AUDIO_INPUT_DEVICE_NAMES);
                SLDbgPrint.D0("Got " + audioDevices.Length + " Input Devices");

                for (int i = 0; i < audioDevices.Length; i++)
                {
                    SLDbgPrint.D0("Available Input Audio device " + i.ToString() + " - " + audioDevices[i].ToString() );
                }

                
                audioDevices = (object[]) m_secondaryManager.get_Property(AccCoreLib.AccAvManagerProp.AMP_AUDIO_OUTPUT_DEVICE_NAMES);
                SLDbgPrint.D0("Got " + audioDevices.Length + " Output Devices");

                for (int i = 0; i < audioDevices.Length; i++)
                {
                    SLDbgPrint.D0("Available Output Audio device " + i.ToString() + " - " + audioDevices[i].ToString() );
                }


                m_DefaultAudioInDevName = (string) m_secondaryManager.get_Property(AccCoreLib.AccAvManagerProp.AMP_AUDIO_INPUT_DEVICE);
                m_DefaultAudioOutDevName = (string) m_secondaryManager.get_Property(AccCoreLib.AccAvManagerProp.AMP_AUDIO_OUTPUT_DEVICE);


                SLDbgPrint.D0("Current Audio Input Device : " + this.m_DefaultAudioInDevName);
                SLDbgPrint.D0("Current Audio Output Device : " + this.m_DefaultAudioOutDevName);
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);
            }

        }

        private void m_session_OnBuddyRemoved(AccCoreLib.AccSession session, AccCoreLib.IAccGroup group, AccCoreLib.IAccUser user, AccCoreLib.AccResult hr)
        {
        }

        private void m_session_OnUserChange(AccCoreLib.AccSession session, AccCoreLib.IAccUser oldUser, AccCoreLib.IAccUser newUser, AccCoreLib.AccUserProp Property, AccCoreLib.AccResult hr)
        {
        }

        private void m_session_OnSessionChange(AccCoreLib.AccSession session, AccCoreLib.AccSessionProp prop)
        {
            SLDbgPrint.D0("Session property " + prop.ToString() + " has changed" );

            try
            {
                if (prop == AccSessionProp.SESS_ONLINE_STATUS)
                {
                    bool online =(bool) session.get_Property(AccSessionProp.SESS_ONLINE_STATUS);
                    if (online == true)
                    {
                        m_AgentProxy.SendMessageToAgent((int)FenneLia.GenericAgentSTATUS.GAS_CLIENT_STATUS, (int)FenneLia.GenericAgentClientStatus.GACS_ONLINE,
                            session.Identity, "", "");
                    }
                    else
                    {
                        m_AgentProxy.SendMessageToAgent((int)FenneLia.GenericAgentSTATUS.GAS_CLIENT_STATUS, (int)FenneLia.GenericAgentClientStatus.GACS_OFFLINE,
                            session.Identity, "", "");
                    }
                }
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);
            }

        }

        protected override void WndProc(ref Message m)
        {
            try
            {
                if (m.Msg == SLAgentProxy.WM_COPYDATA)
                {
                    SLAgentProxy.COPYDATASTRUCT cds = (SLAgentProxy.COPYDATASTRUCT)m.GetLParam(typeof(SLAgentProxy.COPYDATASTRUCT));
                    string arg2 = "";
                    string arg3 = "";
                    string arg4 = "";
                    int cmd = 0;
                    int h = 0;

                    m_AgentProxy.GetMessageFromAgent(ref cds, ref cmd, ref h, ref arg2, ref arg3, ref arg4);
                

                    switch (cmd)
                    {
                        case (int)GenericAgentCMD.GAC_INITIATE:
							try
							{
								arg2 = m_secondaryManager.NormalizePhoneNumber(arg2);
								SLDbgPrint.D0("Normalized number : " + arg2);
							}
							catch (System.Exception exp)
							{
								SLDbgPrint.D0(exp);
							}
	
                            try
                            {
                                SLDbgPrint.D0("Call " + arg2);
                                m_secondarySession = m_secondaryManager.CreateSession(arg2, 0);

                                //Setting Tlink audio devices!
                                this.SetAudioToTlink();

                                if (m_secondarySession == null )
                                {
                                    SLDbgPrint.D0("Failed to initiate call");
                                    if (m_DeviceEnabled)
                                    {
                                        m_AgentProxy.SendMessageToAgent((int)FenneLia.GenericAgentSTATUS.GAS_CALL_FAILED, 0, "", "", "");
                                    }

                                }

                            }
                            catch (System.Exception exp)
                            {
                                SLDbgPrint.D0(exp);
                            }                            
                            break;
                        case (int)GenericAgentCMD.GAC_PUT_HOLD:
                            SLDbgPrint.D0("Received Put on hold command");
                            if (m_secondarySession != null)
                            {
                                ((AccCoreLib.IAccAvSession)m_secondarySession).Hold(true);
                            }
                            break;
                        case (int)GenericAgentCMD.GAC_RESUME:
                            SLDbgPrint.D0("Received Resume command");
                            //Setting Tlink audio devices!
                            this.SetAudioToTlink();

                            if (m_secondarySession != null)
                            {
                                ((AccCoreLib.IAccAvSession)m_secondarySession).Hold(false);
                            }
                            break;
                        case (int)GenericAgentCMD.GAC_ANSWER:
                            SLDbgPrint.D0("Received Answer command");
                            if (m_secondarySession != null)
                            {
                                SetAudioToTlink();
                                m_secondarySession.Accept();
                            }
                            break;
                        case (int)GenericAgentCMD.GAC_HOOK_STATE_CHANGE:
                            SLDbgPrint.D0("Received Hook state change command :" + h.ToString());
                            break;

                        case (int)GenericAgentCMD.GAC_HANGUP:
                            SLDbgPrint.D0("Received Hangup command");
                            if (m_secondarySession != null)
                            {
                                m_secondarySession.EndSession();
                            }
                            this.SetAudioToDefault();
                            break;
                        case (int)GenericAgentCMD.GAC_PING:
                            {
                                SLDbgPrint.D1("Received Ping from Agent (window handle " + h.ToString() + ")" );
                                EnablePlugin(h);
                                SendPong();
                                SendAgentCurrentState();
                            }
                            break;
                        case (int)GenericAgentCMD.GAC_DTMF_EVENT:
                            SLDbgPrint.D0("Received DTMF command");
                            break;

                        case (int)GenericAgentCMD.GAC_VOIP_MODE_CHANGE:
                            SLDbgPrint.D0("Received voip mode change command " + h.ToString());
                            break;
                        case (int)GenericAgentCMD.GAC_SET_AUDIO:
                            SLDbgPrint.D0("Received Audio setup command " + h.ToString() + " " + arg2 + " " + arg3 );
                            this.m_TLinkAudioInDevName = arg2;
                            this.m_TLinkAudioOutDevName = arg3;
                            break;
                        case (int)GenericAgentCMD.GAC_GET_CONTACTS:
                            SLDbgPrint.D0("Received request for contacts");
                            SendContactsToAgent();
                            break;
                        default:
                            SLDbgPrint.D0("Received message from agent" + cmd + " " + h);
                            break;																					
                    }
                }
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);
            }            
            base.WndProc(ref m);
        }

        private void SendContactsToAgent()
        {
            SLDbgPrint.D0("SendContactsToAgent()");
            try
            {
                int confirmationNumber = 0;

                if(m_DeviceEnabled)
                {
                    AccCoreLib.IAccBuddyList buddyList = m_session.BuddyList;
                    int g = buddyList.GroupCount;
                    SLDbgPrint.D0("SendContactsToAgent() Group Count : " + g.ToString() );
                    for (int i = 0; i < g ; i++)
                    {
                        AccCoreLib.IAccGroup group = buddyList.GetGroupByIndex(i);
                        int c = group.BuddyCount;
                        SLDbgPrint.D0("SendContactsToAgent() - Group " + i.ToString() + " " + group.Name + " has " + c + " Users.");
                        for (int j = 0; j < c; j++)
                        {
                            AccCoreLib.IAccUser u = group.GetBuddyByIndex(j);
                            SLDbgPrint.D0("Sending buddy " + u.Name);
                            m_AgentProxy.SendMessageToAgent((int)FenneLia.GenericAgentSTATUS.GAS_CONTACT_LIST, confirmationNumber++, u.Name, u.Name, "");
                        }
                    }
                    SLDbgPrint.D0("SendContactsToAgent() - Sending end contact to agent.");
                    m_AgentProxy.SendMessageToAgent((int)FenneLia.GenericAgentSTATUS.GAS_CONTACT_LIST, -1, "", "", "");

                }
                else
                {
                    SLDbgPrint.D0("SendContactsToAgent() Device is disabled. Aborting.");
                }
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);
            }
            finally
            {
                m_AgentProxy.SendMessageToAgent((int)FenneLia.GenericAgentSTATUS.GAS_CONTACT_LIST, -1, "", "", "");            
            }
        }
        private void m_session_OnSecondarySessionStateChange(AccCoreLib.AccSession session, AccCoreLib.IAccSecondarySession secondarySession, AccCoreLib.AccSecondarySessionState State, AccCoreLib.AccResult hr)
        {
            SLDbgPrint.D0("Secondary session Status changed" );

            try
            {
                AccCoreLib.AccSecondarySessionState ss = (AccSecondarySessionState)secondarySession.get_Property((int)AccSessionProp.SESS_STATE);
                AccCoreLib.AccAvSessionType audioSessionType =(AccCoreLib.AccAvSessionType) secondarySession.get_Property((int)AccSessionProp.SESS_TYPE);
                
                switch(ss)
                {
                case AccCoreLib.AccSecondarySessionState.SSS_RUNNING:
                    if (m_DeviceEnabled)
                    {
                        m_AgentProxy.SendMessageToAgent((int)FenneLia.GenericAgentSTATUS.GAS_CALL_IN_PROGRESS, 0, "", "", "");
                    }
                    SLDbgPrint.D0("Call in progress");
                    if (m_secondarySession != null)
                    {
                        VerifyAudioSettings();
                    }
                    break;
                case AccCoreLib.AccSecondarySessionState.SSS_CONNECTING:
                    SLDbgPrint.D0("Connecting");
                    if (m_secondarySession != null)
                    {
                        VerifyAudioSettings();
                    }
                    break;

                case AccCoreLib.AccSecondarySessionState.SSS_OFFLINE:

                    SLDbgPrint.D0("Offline");

                    m_secondarySession = null;

                    if (m_DeviceEnabled)
                    {
                        m_AgentProxy.SendMessageToAgent((int)FenneLia.GenericAgentSTATUS.GAS_CALL_FINISHED, 0, "", "", "");
                    }

                    this.SetAudioToDefault();

                    break;
                case AccCoreLib.AccSecondarySessionState.SSS_ON_HOLD:
                    SLDbgPrint.D0("Call on hold");
                    break;
                case AccCoreLib.AccSecondarySessionState.SSS_INITIATING:
                    SLDbgPrint.D0("Initiating call");
                    break;
                default:
                    break;
                }
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);
            }            
        }

        private void VerifyAudioSettings()
        {
            // This is a workaround for aim bug that reset audio setting
            if( m_TlinkAudioSet) 
            {
                string indev = (string) m_secondaryManager.get_Property(AccCoreLib.AccAvManagerProp.AMP_AUDIO_INPUT_DEVICE);
                string outdev = (string) m_secondaryManager.get_Property(AccCoreLib.AccAvManagerProp.AMP_AUDIO_OUTPUT_DEVICE);
                if( indev.ToUpper().IndexOf("TLINK") < 0 || outdev.ToUpper().IndexOf("TLINK")<0 ) 
                {
                    SLDbgPrint.D0("Current Audio Input Device : " + indev );
                    SLDbgPrint.D0("Current Audio Output Device : " + outdev);
                    SLDbgPrint.D0("Setting Audio input to TLink");
                    SetAudioToTlink();
                }
            }
            else
            {
                SetAudioToDefault();
            }
        }

        private void SendAgentCurrentState()
        {
            try
            {
                switch (m_State)
                {
                    case AccSessionState.ASS_AIMOFFLINE:
                    case AccSessionState.ASS_AIMSVCNOTAVAIL:
                        {
                            m_AgentProxy.SendMessageToAgent((int)FenneLia.GenericAgentSTATUS.GAS_CLIENT_STATUS, (int)FenneLia.GenericAgentClientStatus.GACS_OFFLINE,
                                m_CurrentSessionUser, "", "");
                        }
                        break;
                    case AccSessionState.ASS_AIMONLINE:
                        {
                            m_AgentProxy.SendMessageToAgent((int)FenneLia.GenericAgentSTATUS.GAS_CLIENT_STATUS, (int)FenneLia.GenericAgentClientStatus.GACS_ONLINE,
                                m_CurrentSessionUser, "", "");

                        }
                        break;
                }
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);                
            }
        }

        private void m_session_OnStateChange(AccCoreLib.AccSession session, AccCoreLib.AccSessionState State, AccCoreLib.AccResult hr)
        {
            SLDbgPrint.D0("State has changed to " + State.ToString() );
            try
            {
                m_State = State;
                m_CurrentSessionUser = session.Identity;
                SendAgentCurrentState();
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);                
            }
        }

        private void m_session_OnSecondarySessionChange(AccCoreLib.AccSession session, AccCoreLib.IAccSecondarySession secondarySession, int Property)
        {
            SLDbgPrint.D0("Secondary session Change");
            try
            {
                AccCoreLib.AccSecondarySessionState ss = (AccSecondarySessionState)secondarySession.get_Property((int)AccSessionProp.SESS_STATE);
                AccCoreLib.AccAvSessionType audioSessionType =(AccCoreLib.AccAvSessionType) secondarySession.get_Property((int)AccSessionProp.SESS_TYPE);    
                SLDbgPrint.D0("Secondary session changed state to " + ss.ToString() );
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);                
            }
        }

        private void m_session_OnNewSecondarySession( AccCoreLib.AccSession session, AccCoreLib.IAccSecondarySession secondarySession, int ServiceId)
        {            
            SLDbgPrint.D0("Secondary session initiated");

            try
            {
                AccCoreLib.AccSecondarySessionState ss = (AccSecondarySessionState)secondarySession.get_Property((int)AccSessionProp.SESS_STATE);
                AccCoreLib.AccAvSessionType audioSessionType =(AccCoreLib.AccAvSessionType) secondarySession.get_Property((int)AccSessionProp.SESS_TYPE);

                switch(ss)
                {                    
                case AccCoreLib.AccSecondarySessionState.SSS_LOCALREQ:
                    SLDbgPrint.D0("Incoming Proposal");
                    switch((AccCoreLib.AccSecondarySessionServiceId)ServiceId)
                    {
                    case AccCoreLib.AccSecondarySessionServiceId.SERVICEID_AV:
                        String  remoteParty = (string) secondarySession.get_Property((int)AccSessionProp.SESS_REMOTE_USER_NAME);
                        SLDbgPrint.D0("Incoming audio/video call from " + remoteParty);
                        m_secondarySession = secondarySession;

                        // Verify audio settings;
                        this.VerifyAudioSettings();
                        
                        if (m_DeviceEnabled)
                        {
                            m_AgentProxy.SendMessageToAgent((int)FenneLia.GenericAgentSTATUS.GAS_CALL_INCOMING, 0, remoteParty, "", "");
                        }
                        switch(audioSessionType)
                        {
                        case AccCoreLib.AccAvSessionType.AVTYPE_TALK:
                            SLDbgPrint.D0("Incoming Talk Call");
                            break;
                        case AccCoreLib.AccAvSessionType.AVTYPE_RTP:
                            SLDbgPrint.D0("Incoming RTP Call");
                            break;
                        case AccCoreLib.AccAvSessionType.AVTYPE_RTPCONF:
                            SLDbgPrint.D0("Incoming RTP Conf Call");
                            break;
                        }
                        break;
                    }
                    break;
                default:
                    break;
                }
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);
            }
        }



        #region IAccPlugin Members
        public void Init(AccCoreLib.AccSession session, AccCoreLib.IAccPluginInfo pluginInfo)
        {
            SLDbgPrint.D0("Init");
            try
            {
                m_session = session;
                m_PluginInfo = pluginInfo;
                m_session.OnStateChange += m_session_OnStateChange;
                m_session.OnSessionChange += m_session_OnSessionChange;
                m_session.OnSecondarySessionStateChange += m_session_OnSecondarySessionStateChange;
                m_session.OnSecondarySessionChange += m_session_OnSecondarySessionChange;
                m_session.OnNewSecondarySession += m_session_OnNewSecondarySession;
                m_session.OnUserChange += m_session_OnUserChange;
                m_session.OnBuddyRemoved += m_session_OnBuddyRemoved;
                SetupAudio(session, pluginInfo);
                // The hidden message window that the agent sends its WM_COPYDATA to
                this.Show();
            }
            catch (System.Exception exp)
            {
                SLDbgPrint.D0(exp);
            }
        }

        public void Shutdown()
        {
            m_session = null;
            m_secondarySession = null;
            SetAudioToDefault();
            SLDbgPrint.D0("Shutdown!");
        }
        #endregion
        #region Register/Unregister
        // Called when the plugin is registered with AIM:
        [ComRegisterFunction]
        public static void RegisterFunction(Type t)
        {
            // Hardcode install date
            System.DateTime now = System.DateTime.Now;
            string installDate = now.Day.ToString() + "/"  + now.Month + "/"  + now.Year.ToString() + " " + now.Hour.ToString() + ":" + now.Minute.ToString() + 
                ":" + now.Second.ToString();

            RegistryKey key = Registry.LocalMachine.CreateSubKey(PluginKeyName(t));
         
            key.SetValue("Name", t.Name);
            key.SetValue("Description", "AIM Plug-in (Installed " + installDate + ")");
            key.SetValue("Version", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

            SLDbgPrint.D0("Register " + key.GetValue("Name") + " " + key.GetValue("Description") + " " + key.GetValue("Version") );        
        }

        // Called when the plugin is unregistered with AIM:
        [ComUnregisterFunction]
        public static void UnregisterFunction(Type t)
        {
            Registry.LocalMachine.DeleteSubKey(PluginKeyName(t));
            SLDbgPrint.D0("Unregister");        
        }
        #endregion
        #region Helper Functions
        private static string PluginKeyName(Type t)
        {
            return @"Software\America Online\AIM\Plugins\{" + t.GUID.ToString() + @"}";
        }
        #endregion
        #region IAccCommandTarget Members

        public void Exec(int command, object users)
        {
            if (command == -1) // No ID Set
            {
                PluginSettingsForm form = new PluginSettingsForm(m_session);
                form.ShowDialog();
            }
        }

        public bool QueryStatus(int command, object users)
        {
            return command == -1;
        }

        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.PingPongTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // PingPongTimer
            // 
            this.PingPongTimer.Enabled = true;
            this.PingPongTimer.Interval = 10000;
            this.PingPongTimer.Tick += new System.EventHandler(this.PingPongTimer_Tick);
            // 
            // FenneLia
            // 
            this.ClientSize = new System.Drawing.Size(104, 0);
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FenneLia";
            this.Opacity = 0;
            this.ShowInTaskbar = false;
            this.Text = "FenneLiaMessageWindow";
            this.ResumeLayout(false);

        }


        // ------------------------------------------------------
        // private function
        
        // ping pong
        private void SendPong()
        {
            SLDbgPrint.D1("Send pong back to Agent .");
            PingPongTimer.Stop();
            m_AgentProxy.SendMessageToAgent((int)GenericAgentSTATUS.GAS_PONG, (m_State == AccSessionState.ASS_AIMONLINE)?1:0, m_CurrentSessionUser, "", "");
            PingPongTimer.Start();
        }
        
        private void EnablePlugin(int AgentHandle)
        {
            m_AgentProxy.AgentWindowHandle = AgentHandle;
            if (m_DeviceEnabled == false)
            {
                SLDbgPrint.D0("Enabling plugin.");
                m_DeviceEnabled = true;
            }
        }
                
        private void DisablePlugin()
        {
            SLDbgPrint.D0("Disabling plugin.");
            m_AgentProxy.AgentWindowHandle = 0;
            m_DeviceEnabled = false;
            PingPongTimer.Stop();

            this.SetAudioToDefault();

        }

        private void PingPongTimer_Tick(object sender, System.EventArgs e)
        {
            SLDbgPrint.D0("No ping for 10 seconds - disabling the plugin.");
            DisablePlugin();
        }
    }
}

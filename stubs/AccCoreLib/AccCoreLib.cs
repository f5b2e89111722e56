// Stand-in for AIM's AccCore SDK (AccCoreLib), which only AIM itself provides: the types and members
// that FenneLia calls, with real state, and the few that the AimHost example uses to play AIM's part.
namespace AccCoreLib
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public enum AccResult { ACC_S_OK }
    public enum AccSessionState { ASS_AIMOFFLINE, ASS_AIMONLINE, ASS_AIMSVCNOTAVAIL }
    public enum AccSessionProp { SESS_ONLINE_STATUS, SESS_STATE, SESS_TYPE, SESS_REMOTE_USER_NAME }
    public enum AccUserProp { }
    public enum AccAvManagerProp { AMP_AUDIO_INPUT_DEVICE_NAMES, AMP_AUDIO_OUTPUT_DEVICE_NAMES, AMP_AUDIO_INPUT_DEVICE, AMP_AUDIO_OUTPUT_DEVICE }
    public enum AccSecondarySessionServiceId { SERVICEID_AV, SERVICEID_AUDIO }
    public enum AccSecondarySessionState { SSS_OFFLINE, SSS_INITIATING, SSS_LOCALREQ, SSS_CONNECTING, SSS_RUNNING, SSS_ON_HOLD }
    public enum AccAvSessionType { AVTYPE_TALK, AVTYPE_RTP, AVTYPE_RTPCONF }

    public delegate void StateChangeHandler(AccSession session, AccSessionState State, AccResult hr);
    public delegate void SessionChangeHandler(AccSession session, AccSessionProp prop);
    public delegate void SecondarySessionStateChangeHandler(AccSession session, IAccSecondarySession secondarySession, AccSecondarySessionState State, AccResult hr);
    public delegate void SecondarySessionChangeHandler(AccSession session, IAccSecondarySession secondarySession, int Property);
    public delegate void NewSecondarySessionHandler(AccSession session, IAccSecondarySession secondarySession, int ServiceId);
    public delegate void UserChangeHandler(AccSession session, IAccUser oldUser, IAccUser newUser, AccUserProp Property, AccResult hr);
    public delegate void BuddyRemovedHandler(AccSession session, IAccGroup group, IAccUser user, AccResult hr);

    public interface IAccPluginInfo { }
    public interface IAccPlugin { void Init(AccSession session, IAccPluginInfo pluginInfo); void Shutdown(); }
    public interface IAccCommandTarget { bool QueryStatus(int command, object users); void Exec(int command, object users); }
    public interface IAccUser { string Name { get; } }
    public interface IAccGroup { string Name { get; } int BuddyCount { get; } IAccUser GetBuddyByIndex(int index); }
    public interface IAccBuddyList { int GroupCount { get; } IAccGroup GetGroupByIndex(int index); }
    public interface IAccSession { string Identity { get; } object get_Property(AccSessionProp prop); }
    public interface IAccSecondarySession { object get_Property(int prop); void Accept(); void EndSession(); }
    public interface IAccAvSession { void Hold(bool hold); }
    public interface IAccAvManager
    {
        object get_Property(AccAvManagerProp prop);
        void set_Property(AccAvManagerProp prop, object value);
        string NormalizePhoneNumber(string number);
        IAccSecondarySession CreateSession(string destination, int type);
    }

    public class AccPluginInfo : IAccPluginInfo { }

    public class AccUser : IAccUser
    {
        public AccUser(string name) { Name = name; }
        public string Name { get; private set; }
    }

    public class AccGroup : IAccGroup
    {
        private readonly IAccUser[] m_buddies;
        public AccGroup(string name, string[] buddies) { Name = name; m_buddies = buddies.Select(b => (IAccUser)new AccUser(b)).ToArray(); }
        public string Name { get; private set; }
        public int BuddyCount { get { return m_buddies.Length; } }
        public IAccUser GetBuddyByIndex(int index) { return m_buddies[index]; }
    }

    public class AccBuddyList : IAccBuddyList
    {
        internal readonly List<IAccGroup> Groups = new List<IAccGroup>();
        public int GroupCount { get { return Groups.Count; } }
        public IAccGroup GetGroupByIndex(int index) { return Groups[index]; }
    }

    public class AccSession : IAccSession
    {
        private readonly AccBuddyList m_buddyList = new AccBuddyList();
        private readonly AccAvManager m_avManager;
        private AccSessionState m_state = AccSessionState.ASS_AIMOFFLINE;
        private AccAvCall m_call;

        public event StateChangeHandler OnStateChange;
        public event SessionChangeHandler OnSessionChange;
        public event SecondarySessionStateChangeHandler OnSecondarySessionStateChange;
        public event SecondarySessionChangeHandler OnSecondarySessionChange;
        public event NewSecondarySessionHandler OnNewSecondarySession;
        public event UserChangeHandler OnUserChange;
        public event BuddyRemovedHandler OnBuddyRemoved;

        // The machine's audio devices, the current ones first.
        public AccSession(string identity, object[] inputDevices, object[] outputDevices)
        {
            Identity = identity;
            m_avManager = new AccAvManager(this, inputDevices, outputDevices);
        }

        public string Identity { get; private set; }
        public IAccBuddyList BuddyList { get { return m_buddyList; } }

        public object get_Property(AccSessionProp prop)
        {
            if (prop != AccSessionProp.SESS_ONLINE_STATUS)
            {
                throw new ArgumentException("No session property " + prop);
            }
            return m_state == AccSessionState.ASS_AIMONLINE;
        }

        public object GetSecondaryManager(short serviceId)
        {
            return serviceId == (short)AccSecondarySessionServiceId.SERVICEID_AUDIO ? m_avManager : null;
        }

        // AIM's part, played by AimHost: the buddy list, signing on and off, and the far end of a call.
        public void AddGroup(string name, string[] buddies) { m_buddyList.Groups.Add(new AccGroup(name, buddies)); }
        public void SignOn() { SetState(AccSessionState.ASS_AIMONLINE); }
        public void SignOff() { SetState(AccSessionState.ASS_AIMOFFLINE); }

        public void Ring(string caller)
        {
            OnNewSecondarySession?.Invoke(this, Call(caller, AccSecondarySessionState.SSS_LOCALREQ), (int)AccSecondarySessionServiceId.SERVICEID_AV);
        }

        public void Pickup()
        {
            if (m_call != null && m_call.State == AccSecondarySessionState.SSS_CONNECTING)
            {
                m_call.SetState(AccSecondarySessionState.SSS_RUNNING);
            }
        }

        public void Bye()
        {
            m_call?.EndSession();
        }

        // A new call, now the current one.
        internal IAccSecondarySession Call(string remoteUser, AccSecondarySessionState state)
        {
            return m_call = new AccAvCall(this, remoteUser, state);
        }

        internal void CallStateChanged(AccAvCall call)
        {
            OnSecondarySessionStateChange?.Invoke(this, call, call.State, AccResult.ACC_S_OK);
            OnSecondarySessionChange?.Invoke(this, call, (int)AccSessionProp.SESS_STATE);
        }

        private void SetState(AccSessionState state)
        {
            m_state = state;
            OnStateChange?.Invoke(this, state, AccResult.ACC_S_OK);
            OnSessionChange?.Invoke(this, AccSessionProp.SESS_ONLINE_STATUS);
        }
    }

    internal class AccAvManager : IAccAvManager
    {
        private readonly AccSession m_session;
        private readonly object[] m_inputDevices;
        private readonly object[] m_outputDevices;
        private object m_inputDevice;
        private object m_outputDevice;

        public AccAvManager(AccSession session, object[] inputDevices, object[] outputDevices)
        {
            m_session = session;
            m_inputDevices = inputDevices;
            m_outputDevices = outputDevices;
            m_inputDevice = inputDevices[0];
            m_outputDevice = outputDevices[0];
        }

        public object get_Property(AccAvManagerProp prop)
        {
            switch (prop)
            {
                case AccAvManagerProp.AMP_AUDIO_INPUT_DEVICE_NAMES: return m_inputDevices.Clone();
                case AccAvManagerProp.AMP_AUDIO_OUTPUT_DEVICE_NAMES: return m_outputDevices.Clone();
                case AccAvManagerProp.AMP_AUDIO_INPUT_DEVICE: return m_inputDevice;
                default: return m_outputDevice;
            }
        }

        public void set_Property(AccAvManagerProp prop, object value)
        {
            bool input = prop == AccAvManagerProp.AMP_AUDIO_INPUT_DEVICE;
            if (!input && prop != AccAvManagerProp.AMP_AUDIO_OUTPUT_DEVICE || Array.IndexOf(input ? m_inputDevices : m_outputDevices, value) < 0)
            {
                throw new ArgumentException("No audio device " + value + " for " + prop);
            }
            if (input)
            {
                m_inputDevice = value;
            }
            else
            {
                m_outputDevice = value;
            }
        }

        public string NormalizePhoneNumber(string number)
        {
            string digits = new string(number.Where(char.IsDigit).ToArray());
            if (digits.Length == 0)
            {
                throw new ArgumentException("No phone number: " + number);
            }
            return (number.TrimStart().StartsWith("+") ? "+" : "") + digits;
        }

        public IAccSecondarySession CreateSession(string destination, int type)
        {
            return string.IsNullOrEmpty(destination) ? null : m_session.Call(destination, AccSecondarySessionState.SSS_CONNECTING);
        }
    }

    internal class AccAvCall : IAccSecondarySession, IAccAvSession
    {
        private readonly AccSession m_session;
        private readonly string m_remoteUser;

        public AccAvCall(AccSession session, string remoteUser, AccSecondarySessionState state)
        {
            m_session = session;
            m_remoteUser = remoteUser;
            State = state;
        }

        public AccSecondarySessionState State { get; private set; }

        public object get_Property(int prop)
        {
            switch ((AccSessionProp)prop)
            {
                case AccSessionProp.SESS_STATE: return State;
                case AccSessionProp.SESS_TYPE: return AccAvSessionType.AVTYPE_TALK;
                case AccSessionProp.SESS_REMOTE_USER_NAME: return m_remoteUser;
                default: throw new ArgumentException("No call property " + prop);
            }
        }

        public void Accept()
        {
            if (State == AccSecondarySessionState.SSS_LOCALREQ)
            {
                SetState(AccSecondarySessionState.SSS_RUNNING);
            }
        }

        public void Hold(bool hold)
        {
            if (State == (hold ? AccSecondarySessionState.SSS_RUNNING : AccSecondarySessionState.SSS_ON_HOLD))
            {
                SetState(hold ? AccSecondarySessionState.SSS_ON_HOLD : AccSecondarySessionState.SSS_RUNNING);
            }
        }

        public void EndSession()
        {
            SetState(AccSecondarySessionState.SSS_OFFLINE);
        }

        internal void SetState(AccSecondarySessionState state)
        {
            if (State != state)
            {
                State = state;
                m_session.CallStateChanged(this);
            }
        }
    }
}

using System.Collections.Generic;
using cc.brirazo.evvetia.Controller.evvetia;
using cc.brirazo.evvetia.Controller.evvetia.login;
using cc.brirazo.evvetia.Views;

namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// The message centre: system messages (type 1) and private messages (type 3) of the current
    /// user. The lists are kept in the settings through MainViewController.Get/SetMessageData.
    /// </summary>
    public class MyMessageModel
    {
        private const int SYSTEM_MESSAGE_TYPE = 1;
        private const int PRIVATE_MESSAGE_TYPE = 3;

        private static MyMessageModel _instance;
        public static MyMessageModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MyMessageModel();
                }
                return _instance;
            }
        }

        private readonly MessageManager _messageManager = new MessageManager();

        public List<EvvetiaMessageQueryResponseTable.Message> SystemMessages { get; private set; } = new List<EvvetiaMessageQueryResponseTable.Message>();

        public List<EvvetiaMessageQueryResponseTable.Message> PrivateMessages { get; private set; } = new List<EvvetiaMessageQueryResponseTable.Message>();

        public EvvetiaMessageQueryResponseTable.Message ReadingMessage { get; set; }

        /// <summary>
        /// Set when a private message was read here and the server has not been told yet.
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// Replaces the list of the given type with what the server sent. The type is stamped on
        /// each message, since the reply does not carry it.
        /// </summary>
        public void UpdateMessages(int type, List<EvvetiaMessageQueryResponseTable.Message> messages)
        {
            List<EvvetiaMessageQueryResponseTable.Message> list = messages ?? new List<EvvetiaMessageQueryResponseTable.Message>();
            foreach (EvvetiaMessageQueryResponseTable.Message message in list)
            {
                message.evvetia_type = type;
            }

            if (type == SYSTEM_MESSAGE_TYPE)
            {
                SystemMessages = list;
                UpdateSystemMessageReadStatus();
            }
            else if (type == PRIVATE_MESSAGE_TYPE)
            {
                PrivateMessages = list;
            }
        }

        /// <summary>
        /// System messages are read-marked locally only, from the ids saved in the settings.
        /// </summary>
        public void UpdateSystemMessageReadStatus()
        {
            List<long> readIds = MainViewController.Instance.GetReadSystemMessageId();
            foreach (EvvetiaMessageQueryResponseTable.Message message in SystemMessages)
            {
                if (readIds.Contains(message.messageId))
                {
                    message.read = 1;
                }
            }
        }

        /// <summary>
        /// Tells the server which private messages have been read.
        /// </summary>
        public void UpdateStatus()
        {
            List<long> ids = new List<long>();
            foreach (EvvetiaMessageQueryResponseTable.Message message in PrivateMessages)
            {
                if (message.read != 0)
                {
                    ids.Add(message.messageId);
                }
            }
            Dirty = false;
            if (ids.Count > 0)
            {
                _messageManager.UpdateMessageStatus(ids);
            }
        }

        /// <summary>
        /// Takes the stored lists when the query failed, if they belong to the current user.
        /// </summary>
        public void TrySyncDataFromController()
        {
            long userId = 0;
            List<EvvetiaMessageQueryResponseTable.Message> systemMessages = null;
            List<EvvetiaMessageQueryResponseTable.Message> privateMessages = null;
            if (!MainViewController.Instance.GetMessageData(ref userId, ref systemMessages, ref privateMessages))
            {
                return;
            }
            if (userId != GetCurrentUserId())
            {
                return;
            }
            SystemMessages = systemMessages ?? new List<EvvetiaMessageQueryResponseTable.Message>();
            PrivateMessages = privateMessages ?? new List<EvvetiaMessageQueryResponseTable.Message>();
        }

        public void SyncDataToController()
        {
            MainViewController.Instance.SetMessageData(GetCurrentUserId(), SystemMessages, PrivateMessages);
        }

        /// <summary>
        /// Messages are queried with user 0 when nobody is logged in, and stored the same way.
        /// </summary>
        private static long GetCurrentUserId()
        {
            IneVpnLoginTable table = MyMainViewModel.Instance.VpnLoginTable;
            return IneVpnLoginTable.isLogin(table) ? table.userId : 0;
        }
    }
}

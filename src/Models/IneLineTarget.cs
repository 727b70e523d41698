namespace cc.brirazo.evvetia.Models
{
    /// <summary>
    /// The line the user chose: one server, one group, or nothing. UsingServer is the server the
    /// tunnel really uses, which for a group or the auto line differs from the choice.
    /// </summary>
    public class IneLineTarget
    {
        public enum TargetTypeEnum
        {
            None,
            Server,
            Group
        }

        public TargetTypeEnum TargetType { get; set; } = TargetTypeEnum.None;

        public IneServer UsingServer { get; set; }

        private IneServer _oneServer;
        /// <summary>
        /// Choosing a server makes the target a Server target.
        /// </summary>
        public IneServer OneServer
        {
            get
            {
                return _oneServer;
            }
            set
            {
                _oneServer = value;
                _oneGroup = null;
                TargetType = TargetTypeEnum.Server;
            }
        }

        private IneServerGroup _oneGroup;
        /// <summary>
        /// Choosing a group makes the target a Group target.
        /// </summary>
        public IneServerGroup OneGroup
        {
            get
            {
                return _oneGroup;
            }
            set
            {
                _oneGroup = value;
                _oneServer = null;
                TargetType = TargetTypeEnum.Group;
            }
        }

        /// <summary>
        /// The id saved with the target type in the settings.
        /// </summary>
        public string TargetId
        {
            get
            {
                if (TargetType == TargetTypeEnum.Server && _oneServer != null)
                {
                    return GetServerId(_oneServer);
                }
                if (TargetType == TargetTypeEnum.Group && _oneGroup != null)
                {
                    return GetGroupId(_oneGroup);
                }
                return "";
            }
        }

        public string DisplayName
        {
            get
            {
                if (TargetType == TargetTypeEnum.Group && _oneGroup != null)
                {
                    return _oneGroup.groupName;
                }
                return UsingServer?.DisplayName ?? "";
            }
        }

        public string GetServerId(IneServer s)
        {
            return s.GetUniqueId();
        }

        public string GetGroupId(IneServerGroup g)
        {
            return g.groupId.ToString();
        }

        /// <summary>
        /// True when s is the chosen server. The auto and free lines match only themselves; other
        /// lines also match a rebuilt copy of the same line.
        /// </summary>
        public bool IsSameServer(IneServer s)
        {
            if (s == null || _oneServer == null)
            {
                return false;
            }
            if (s == _oneServer)
            {
                return true;
            }
            if (s.Auto || s.FreeGroup || _oneServer.Auto || _oneServer.FreeGroup)
            {
                return false;
            }
            return GetServerId(s) == GetServerId(_oneServer);
        }

        public bool IsSameTarget(IneServer s)
        {
            return TargetType == TargetTypeEnum.Server && IsSameServer(s);
        }

        public bool IsSameTarget(IneServerGroup g)
        {
            return TargetType == TargetTypeEnum.Group && g != null && _oneGroup != null && g.groupId == _oneGroup.groupId;
        }

        public void ClearTarget()
        {
            _oneServer = null;
            _oneGroup = null;
            UsingServer = null;
            TargetType = TargetTypeEnum.None;
        }
    }
}

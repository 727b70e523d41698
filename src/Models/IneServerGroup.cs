/*
 * A WPF-bindable model for a group of servers that holds direct server lines and nested
 * sub-groups, and derives display values (expand arrow, separator visibility, check image, name
 * dock) from its own state and from the selected line target on the main view model. Only the icon
 * setter and the expanded-flag setter raise change notifications, so the other derived properties
 * refresh in bindings only when something raises their names. ContainsAutoServer and
 * GetFastestServer look only at direct sub-lines, while ChildLineSelected also walks sub-groups
 * recursively.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace cc.brirazo.evvetia.Models
{    
    public class IneServerGroup : INotifyPropertyChanged
    {
        public long groupId { get; set; }

        public string groupName { get; set; }

        public string iconUrl { get; set; }

        public string groupDesc { get; set; }

        public long privilege { get; set; }

        public long parentId { get; set; }

        public byte[] evvetiaRawIcon { get; set; }

        private System.Windows.Media.Imaging.BitmapImage _evvetiaBitmapImage;
        public System.Windows.Media.Imaging.BitmapImage evvetiaIconImage
        {
            get
            {
                return _evvetiaBitmapImage;
            }
            set
            {
                // Raising the change here makes bindings show a newly assigned icon; assigning
                // evvetiaRawIcon raises nothing.
                _evvetiaBitmapImage = value;
                this.OnPropertyChanged("evvetiaIconImage");
            }
        }

        public System.Windows.Media.Imaging.BitmapImage GroupExpandIcon
        {
            get
            {
                // Expanded shows the down arrow and collapsed shows the right arrow; each read
                // builds a new BitmapImage from the resource.
                if (evvetiaGroupExpanded)
                {
                    return Util.Utils.CreateBitmapImageFromResource("s2downarrow.png");
                }
                else
                {
                    return Util.Utils.CreateBitmapImageFromResource("s2rightarrow.png");
                }
            }
        }

        public System.Windows.Visibility SeperaterGridVisibility
        {
            get
            {
                // The separator is hidden while the group is expanded and shown while it is
                // collapsed.
                if (evvetiaGroupExpanded)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                return System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// True when the selected line target matches any direct line by IsSameServer, or when any
        /// sub-group, at any depth, reports the same; a null line or sub-group list counts as
        /// empty.
        /// </summary>
        private bool ChildLineSelected
        {
            get
            {
                if (evvetiaSubLines == null)
                {
                    return false;
                }

                foreach (IneServer line in evvetiaSubLines)
                {
                    if (MyMainViewModel.Instance.SelectedLineTarget.IsSameServer(line))
                    {
                        return true;
                    }
                }
                if (this.evvetiaSubGroups != null)
                {
                    foreach (IneServerGroup group in this.evvetiaSubGroups)
                    {
                        if (group.ChildLineSelected)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool ContainsAutoServer()
        {
            if(evvetiaSubLines == null)
            {
                return false;
            }
            foreach (IneServer line in evvetiaSubLines)
            {
                // Any nonzero AllowAuto counts as allowing automatic selection.
                if (line.AllowAuto != 0)
                {
                    return true;
                }
            }
            return false;
        }

        public IneServer GetFastestServer()
        {
            if (evvetiaSubLines == null)
            {
                return null;
            }

            IneServer bestServer = null;
            // Only auto-allowed lines with a delay above zero and below the running best are
            // taken, so a delay of zero or less never wins. Example: auto lines with delays 0, 40,
            // 25 yield the 25 line. The strict comparison keeps the first line among ties, and
            // null comes back when no line qualifies.
            long bestDelay = 9999999;
            foreach(IneServer line in evvetiaSubLines)
            {
                if(line.AllowAuto != 0 && line.Delay > 0 && line.Delay < bestDelay)
                {
                    bestDelay = line.Delay;
                    bestServer = line;
                }
            }

            return bestServer;
        }

        public bool IsInUse
        {
            get
            {
                // A group is in use only when the selected target is of the group type and
                // IsSameTarget matches this instance; a server-type target always gives false.
                if (MyMainViewModel.Instance.SelectedLineTarget.TargetType == IneLineTarget.TargetTypeEnum.Group)
                {
                    if (MyMainViewModel.Instance.SelectedLineTarget.IsSameTarget(this))
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
        }

        public System.Windows.Media.Imaging.BitmapImage GroupCheckImage
        {
            get
            {
                // This class never raises a change for GroupCheckImage, so the check mark updates
                // only when a notification for it comes from elsewhere.
                if(IsInUse)
                {
                    return Util.Utils.CreateBitmapImageFromResource("s2checked.png");
                }
                else
                {
                    return Util.Utils.CreateBitmapImageFromResource("s2unchecked.png");
                }
            }
        }

        private bool _evvetiaGroupExpanded;
        /// <summary>
        /// The expand icon and the separator are computed from this flag, so the setter raises a
        /// change for GroupExpandIcon and SeperaterGridVisibility to make bindings reload them.
        /// </summary>
        public bool evvetiaGroupExpanded
        {
            get
            {
                return _evvetiaGroupExpanded;
            }
            set
            {
                this._evvetiaGroupExpanded = value;
                OnPropertyChanged("GroupExpandIcon");
                OnPropertyChanged("SeperaterGridVisibility");
            }
        }

        public List<IneServer> evvetiaSubLines
        {
            get;
            set;
        }

        public List<IneServerGroup> evvetiaSubGroups
        {
            get;
            set;
        }

        public bool evvetiaSelected { get; set; }

        public string evvetiaGamePath { get; set; }

        public System.Windows.Controls.Dock DisplayNameDock {
            get
            {
                // A null or empty description docks the name on the left; any description docks it
                // on top.
                if (string.IsNullOrEmpty(this.groupDesc))
                {
                    return System.Windows.Controls.Dock.Left;
                }
                return System.Windows.Controls.Dock.Top;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills the name only when no argument is passed; the setters here pass
        /// names explicitly. Copying the event to a local keeps the null check and the call on the
        /// same handler list.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

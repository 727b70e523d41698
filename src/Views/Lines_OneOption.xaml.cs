/*
 * Shows one server as a clickable row, with its IneServer serving as both backing model and
 * DataContext. Display properties forward to that server, and DelayStatus runs the server's delay
 * through DelayToIconImageConverter on every read. A mouse press captures the mouse, and the
 * release runs Action. Action clears any selected auto group and asks MainViewController to select
 * this server. On success it records and saves this server as the line target; on failure it
 * restores the previous auto group. Rows order themselves by comparing their servers.
 */
using cc.brirazo.evvetia.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Data;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// Lines_OneOption.xaml 的交互逻辑
    /// </summary>
    public partial class Lines_OneOption : System.Windows.Controls.UserControl, IComparable, EvvetiaUpdatable
    {
        /// <summary>
        /// The DataContext is set from this field only in the constructors, so assigning another
        /// server here later would leave the bindings on the old object.
        /// </summary>
        protected IneServer _ineServer;
        public IneServer ServerData
        {
            get
            {
                return _ineServer;
            }
        }
        public bool IsFirst
        { 
            set 
            { 
                _ineServer.IsFirst = value;
            } 
            get
            {
                return _ineServer.IsFirst;
            }
        }

        public BitmapImage EvvetiaIconImage
        {
            get { return _ineServer.EvvetiaIconImage; }
        }

        public String DisplayName
        {
            get {
                return _ineServer.DisplayName;
            }
        }
        public BitmapImage IsInUseImage
        {
            get{
                return _ineServer.IsInUseImage;
            }
        }
        public BitmapImage DelayStatus
        {
            get {
                IValueConverter converter = new DelayToIconImageConverter();
                // A new converter is created on each read. An unknown status converts to null,
                // which casts to a null BitmapImage.
                return (BitmapImage)converter.Convert(_ineServer.DelayStatus, null, null, null);
            }
        }

        public Visibility WaitingIconVisibility
        {
            get
            {
                return _ineServer.WaitingIconVisibility;
            }
        }

        public Lines_OneOption()
        {
            // The parameterless constructor gives the row an empty IneServer, so every forwarding
            // property has a non-null source.
            _ineServer = new IneServer();
            InitializeComponent();
            DataContext = _ineServer;
        }

        public Lines_OneOption(IneServer s)
        {
            _ineServer = s;
            InitializeComponent();
            DataContext = _ineServer;
        }

        public void AddInternalServer(IneServer s)
        {
            _ineServer.InternalSubLines.Add(s);
        }

        protected virtual void Action()
        {
            // The previous auto group is kept so it can be restored if selecting this server
            // fails.
            var origin = MyMainViewModel.Instance.SelectedParentAutoServer;
            if (MyMainViewModel.Instance.SelectedParentAutoServer != null)
            {
                MyMainViewModel.Instance.SelectedParentAutoServer.IsInUse = false;
                MyMainViewModel.Instance.SelectedParentAutoServer = null;
            }
 
            // The target type becomes Server before the select call. On failure it returns to
            // Group only when an auto group had been selected before; otherwise it stays Server.
            MyMainViewModel.Instance.SelectedLineTarget.TargetType = IneLineTarget.TargetTypeEnum.Server;
            // Only a successful select marks a server as selected, stores this server as the
            // target and persists it with SaveLineTarget.
            if (MainViewController.Instance.OnSelectLinkCommand(_ineServer, false, null))
            {
                MyMainViewModel.Instance.SelectedV2rayServer = true;
                MyMainViewModel.Instance.SelectedLineTarget.OneServer = _ineServer;
                MainViewController.Instance.SaveLineTarget();
            }
            else
            {
                // failed, revert back to last status
                if (origin != null)
                {
                    MyMainViewModel.Instance.SelectedParentAutoServer = origin;
                    MyMainViewModel.Instance.SelectedParentAutoServer.IsInUse = true;
                    MyMainViewModel.Instance.SelectedLineTarget.TargetType = IneLineTarget.TargetTypeEnum.Group;
                }

            }
        }

        private void DockPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Handled stops the press from bubbling to parent elements. The capture is released on
            // mouse up or when the pointer leaves.
            this.CaptureMouse();
            e.Handled = true;
        }

        private void DockPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Action runs before the capture is released, so it runs on every mouse up the panel
            // receives.
            Action();
            this.ReleaseMouseCapture();
        }

        private void DockPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ReleaseMouseCapture();
            // Leaving resets the global cursor override and clears the hover background that
            // MouseEnter set.
            Mouse.OverrideCursor = Cursors.Arrow;
            Grid_Background.Background = Brushes.Transparent;
        }

        private void DockPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Hand;
            Grid_Background.Background = (Brush)Application.Current.FindResource("evvetiaMouseHoverBrush");
        }

        public void UpdateBindings()
        {
            // Only the name label is refreshed; the other bound values are not re-read here.
            Label_LineName.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
        }

        private void DockPanel_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the right-button press handled keeps it from reaching parent elements.
            e.Handled = true;
        }

        private void DockPanel_OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        public int CompareTo(object obj)
        {
            var other = obj as Lines_OneOption;
            // Returning 1 puts this row after any object that is not a row, including null.
            if (other == null) return 1;
            return _ineServer.CompareTo(other._ineServer);
        }
    }
}

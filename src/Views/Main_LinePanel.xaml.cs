/*
 * A WPF user control that shows the name of the current line and an optional badge icon, and opens
 * the lines page when clicked. It is its own binding source, so each read of its properties
 * recomputes them from the shared MainViewController and MyMainViewModel singletons instead of
 * storing values. Callers refresh the shown text by calling UpdateBindings or by assigning
 * LineNameLabel. Mouse enter and leave handlers swap the cursor and show or hide a background
 * grid.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using cc.brirazo.evvetia.Localization;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// Main_LinePanel.xaml 的交互逻辑
    /// </summary>
    public partial class Main_LinePanel : UserControl, INotifyPropertyChanged
    {
        #region Onpropertychange
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name; when called from inside a property with no
        /// argument, CallerMemberName supplies that property's name.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion//Onpropertychange


        #region Text
        public string CurrentLineTip
        {
            get
            {
                return evvetiaTranslate.GetString("S_Label_CurrentLine");
            }
        }

        public string LineNameLabel
        {
            get
            {
                return getLineNameLabel();
            }
            // The assigned value is discarded: any assignment only tells bindings to read the
            // getter again.
            set
            {
                //fire event for UI to refresh
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LineNameLabel"));
            }
        }

        /// <summary>
        /// The order of checks sets priority: auto-line mode comes first, then the group of a
        /// selected parent auto server, then the running server. For example, with auto line off,
        /// no parent server and a running server whose DisplayName is "", the result is the
        /// S_Label_PleaseChoose text.
        /// </summary>
        private String getLineNameLabel()
        {
            if (MainViewController.Instance.GetAutoLine())
            {
                return evvetiaTranslate.GetString("S_Label_AutoLine");
            }

            if (MyMainViewModel.Instance.SelectedParentAutoServer != null)
            {
                return MyMainViewModel.Instance.SelectedParentAutoServer.ParentGroup.groupName;
            }

            if (MyMainViewModel.Instance.RunningServer == null)
            {
                return evvetiaTranslate.GetString("S_Label_PleaseChoose");
            }

            if (String.IsNullOrEmpty(MyMainViewModel.Instance.RunningServer.DisplayName))
            {
                return evvetiaTranslate.GetString("S_Label_PleaseChoose");
            }

            // Only the same instance as AutoServer matches. This branch also clears
            // SelectedLineTarget.UsingServer, so reading the label changes state, and LineNameIcon
            // returns null afterwards.
            if (MyMainViewModel.Instance.RunningServer == MyMainViewModel.Instance.AutoServer)
            {
                MyMainViewModel.Instance.SelectedLineTarget.UsingServer = null;
                return evvetiaTranslate.GetString("S_Label_PleaseChoose");
            }

            return MyMainViewModel.Instance.RunningServer.DisplayName;
        }

        #endregion//Text


        #region Icon
        public BitmapImage LineNameIcon
        {
            get
            {
                // A badge appears only while connected. Auto is tested before FreeGroup, so a
                // server with both flags gets the AUTO image. Each read builds a new BitmapImage.
                if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer == null)
                {
                    return null;
                }
                if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer.Auto && MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected)
                {
                    // The pack URI is built from the executing assembly's name, so the resource
                    // path resolves inside this assembly whatever it is called.
                    return new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/CurrentLine_Icon_AUTO.png", UriKind.Absolute));
                }
                else if (MyMainViewModel.Instance.SelectedLineTarget.UsingServer.FreeGroup && MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/CurrentLine_Icon_FREE.png", UriKind.Absolute));
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion//Icon


        #region Constructor
        public Main_LinePanel()
        {
            InitializeComponent();

            // With the control as its own DataContext, the XAML bindings resolve against the
            // properties above.
            this.DataContext = this;
        }

        /// <summary>
        /// Re-reads only the two TextBlock text bindings. The null-conditional skips an element
        /// that has no binding, and any exception is swallowed, so a failed refresh never reaches
        /// the caller.
        /// </summary>
        public void UpdateBindings()
        {
            try
            {
                Label_LineName.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
                Label_CurrentLineTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            }
            catch
            {
                //do nothing
            }
        }
#endregion//Constructor

#region Events
        private void Button_Panel_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // OverrideCursor applies to the whole application, so the leave handler has to set it
            // back.
            Mouse.OverrideCursor = Cursors.Hand;
            this.Grid_ButtonBackground.Visibility = Visibility.Visible;
        }

        private void Button_Panel_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            this.Grid_ButtonBackground.Visibility = Visibility.Collapsed;
        }

        private void Button_Panel_OnClick(object sender, RoutedEventArgs e)
        {
            // Navigation is left to the controller; the panel itself keeps no page state.
            MainViewController.Instance.EnterLinesPage();
        }
#endregion//Events
    }
}

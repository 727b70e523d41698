using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.ViewModels;
using MahApps.Metro.Controls;
using cc.brirazo.evvetia.Views.Lines;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Advertise;
using System.Windows.Media.Imaging;
using cc.brirazo.evvetia.Util;
using cc.brirazo.evvetia.Views2;

namespace cc.brirazo.evvetia.Views
{
    /// <summary>
    /// Lines_Options.xaml 的交互逻辑
    /// </summary>
    public partial class Lines_Options : System.Windows.Controls.UserControl
    {
        public String ServerLabel {
            get {
                return evvetiaTranslate.GetString("S_Label_Server");
            }
        }
        public String DelayLabel {
            get {
                return evvetiaTranslate.GetString("S_Label_Delay");
            }
        }
        public String LineDescLabel
        {
            get
            {
                if ((Tag as string) == "0")
                {
                    // main land
                    return evvetiaTranslate.GetString("S_Label_LineDescMainland");
                }
                else
                {
                    // overseas
                    return evvetiaTranslate.GetString("S_Label_LineDescOverseas");
                }
            }
        } 

        public Visibility LinePageVisibility
        {
            get
            {
                // always hide in SVip page if required
                if (MainViewController.Instance.ShouldHideLinePage)
                {
                    return Visibility.Hidden;
                }

                if (Convert.ToInt32(Tag as string) == MyMainViewModel.Instance.LinePageIndex)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public Visibility VipListVisibility
        {
            get
            {
                if (MyLineModel.Instance.PageIndex == 0)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility SVipListVisibility
        {
            get
            {
                if (MyLineModel.Instance.PageIndex == 1)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public Visibility OverseaTipVisibility
        {
            get
            {
                if ((Tag as string).Equals("1") && Lines_OptionsList.Children.Count == 0)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        public String DueToLawTipLabel
        {
            get
            {
                return evvetiaTranslate.GetString("S_Label_DueToLawTip");
            }
        }

        public String OverseasLimitTipLabel
        {
            get
            {
                return evvetiaTranslate.GetString("S_Label_OverseasLimitTip");
            }
        }
        public BitmapImage AdvertiseImage
        {
            get
            {
                return MyMainViewModel.Instance.LinesAdvertiseImage;
            }
        }
        public Lines_VipTitleBar VipBar { get; set; }

        public double ContainerHeight
        {
            get
            {
                var titleHeight = 32.0;
                // title bar height
                var adHeight = 0.0;
                if (!IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable) 
                    && AdvertiseManager.Instance.IsAdEnabled("1700"))
                {
                    adHeight = 52;
                }
                else
                {
                    // non-ad hieght 12, ad height 52
                    // whether to have ad
                    if ((MyMainViewModel.Instance.VpnLoginTable != null && MyMainViewModel.Instance.VpnLoginTable.isVip)
                        || !AdvertiseManager.Instance.IsAdEnabled("900"))
                    {
                        adHeight = 12;
                    }
                    else
                    {
                        adHeight = 52;
                    }
                }
                return (double)System.Windows.Application.Current.FindResource("MainContainerHeight") - titleHeight - adHeight;
            }
        }

        public Lines_Options()
        {
            InitializeComponent();
            DataContext = this;
        }

        public void UpdateOptions()
        {
            Lines_OptionsList.Children.Clear();
            Lines_SVipOptionsList.Children.Clear();

            var selectedTag = Tag as string;
            List<IneServer> servers = MyMainViewModel.Instance.ActiveServers;
            Lines_ServerGroupBar chinaFreeGroupBar = null;

            int index = 0;
            if (servers != null)
            {
                var _isFirstFree = false;
                Bar_FreeTitle.Visibility = Visibility.Collapsed;
                MyMainViewModel.Instance.ChinaFreeServer.InternalSubLines.Clear();

                foreach (var s in servers)
                {
                    // add free servers
                    if ((selectedTag.Equals("1") && s.ServerNode.abroad == 1) || (selectedTag.Equals("0") && s.ServerNode.abroad == 0))
                    {
                        s.DefaultIndex = index;
                        index++;
                        if (s.Vip.Equals("0"))
                        {
                            if (!_isFirstFree)
                            {
                                Bar_FreeTitle.Visibility = Visibility.Visible;
                                // first item of list
                                _isFirstFree = true;
                            }
                            if (selectedTag.Equals("0"))
                            {
                                MyMainViewModel.Instance.ChinaFreeServer.InternalSubLines.Add(s);
                            }
                            else
                            {
                                if (chinaFreeGroupBar == null)
                                {
                                     chinaFreeGroupBar = new Lines_ServerGroupBar(MyMainViewModel.Instance.OverseasFreeGroup);
                                }
                                Lines_OneOption op = new Lines_OneOption(s);
                                Lines_OptionsList.Children.Add(op);
                                chinaFreeGroupBar.AddChildBar(op);
                            }
                        }
                    }
                }

                List<IneServerGroup> groups = MyMainViewModel.Instance.ActiveServerGroups;
                var has_subs = false;

                foreach (var g in groups)
                {
                    var hasContent = false;
                    foreach (var s in g.evvetiaSubLines)
                    {
                        if ((selectedTag.Equals("1") && s.ServerNode.abroad == 1) || (selectedTag.Equals("0") && s.ServerNode.abroad == 0))
                        {
                            hasContent = true;
                        }
                    }
                    if (!hasContent)
                    {
                        continue;
                    }
                    // check if list is empty
                    if (g.evvetiaSubLines.Count > 0)
                    {
                        Lines_ServerGroupBar gb = new Lines_ServerGroupBar(g);
                        gb.SizeChanged += (object sender, SizeChangedEventArgs args) =>
                        {
                            var groupBar = sender as Lines_ServerGroupBar;
                            if (groupBar.IsVisible)
                            {
                                ScrollToExpandedGroupBar(groupBar);
                            }
                        };
                        gb.IsVisibleChanged += (object sender, DependencyPropertyChangedEventArgs args) =>
                        {
                            var oldVisible = (bool)args.OldValue;
                            var newVisible = (bool)args.NewValue;

                        };
                        has_subs = true;
                        if (g.parentId == 3)
                        {
                            AddOneGroupToOneList(gb, Lines_SVipOptionsList);
                        }
                        else
                        {
                            AddOneGroupToOneList(gb, Lines_OptionsList);
                        }
                    }
                }
                if (!has_subs)
                {
                    Bar_VipZone.Visibility = Visibility.Collapsed;
                }
                else
                {
                    Bar_VipZone.Visibility = Visibility.Visible;
                }       
            }
            UpdateBindings();
        }

        private void AddOneGroupToOneList(Lines_ServerGroupBar groupBar, StackPanel list)
        {
            list.Children.Add(groupBar);
            // add auto item
            if (groupBar.GroupData.ContainsAutoServer())
            {
                var autoItem = new Lines_OneOption_GroupAuto(new IneServerGroupAuto() { ParentGroup = groupBar.GroupData });
                groupBar.AddChildBar(autoItem);
                list.Children.Add(autoItem);
            }
            
            foreach (var s in groupBar.GroupData.evvetiaSubLines)
            {
                var op = new Lines_OneOption(s);
                if (op.ServerData.Vip != "0")
                {
                    groupBar.AddChildBar(op);
                    list.Children.Add(op);
                }
            }
        }

        private void ShowLinePageAsNeed()
        {
            if (MyMainViewModel.Instance.SelectedLineTarget.TargetType == IneLineTarget.TargetTypeEnum.Server
                    && MyMainViewModel.Instance.SelectedLineTarget.OneServer != null)
            {
                if ((MyMainViewModel.Instance.SelectedLineTarget.OneServer).GroupParentId == 3)
                {
                    MyLineModel.Instance.PageIndex = 1;
                }
                else
                {
                    MyLineModel.Instance.PageIndex = 0;
                }
            }
            if (MyMainViewModel.Instance.SelectedLineTarget.TargetType == IneLineTarget.TargetTypeEnum.Group
                   && MyMainViewModel.Instance.SelectedLineTarget.OneGroup != null)
            {
                if (MyMainViewModel.Instance.SelectedLineTarget.OneGroup.parentId == 3)
                {
                    MyLineModel.Instance.PageIndex = 1;
                }
                else
                {
                    MyLineModel.Instance.PageIndex = 0;
                }
            }
        }

        public void ExpandGroupAsNeed()
        {
            ShowLinePageAsNeed();

            ExpandGroupAsNeed(Lines_OptionsList);
            ExpandGroupAsNeed(Lines_SVipOptionsList);
        }

        private void ScrollToExpandedGroupBar(Lines_ServerGroupBar groupBar)
        {
            // check if parent is a stack panel
            var checkParent = VisualTreeHelper.GetParent(groupBar) as StackPanel;
            if (checkParent == null)
            {
                return;
            }
            var groupData = groupBar.GroupData;
            if (groupData == null)
            {
                return;
            }
            if (!groupData.evvetiaGroupExpanded)
            {
                return;
            }

            var pointToBar = groupBar.TranslatePoint(new System.Windows.Point(), Dock_Lists);
            Scroll_Lists.ScrollToVerticalOffset(pointToBar.Y);

        }

        private void ExpandGroupAsNeed(System.Windows.Controls.StackPanel list)
        {
            foreach (var item in list.Children)
            {
                if (item is Lines_ServerGroupBar)
                {
                    var barItem = item as Lines_ServerGroupBar;
                    var groupData = barItem.GroupData;
                    if (groupData == null)
                    {
                        continue;
                    }
                    var hasTargetServer = false;
                    foreach (var s in groupData.evvetiaSubLines)
                    {
                        if (MyMainViewModel.Instance.SelectedLineTarget.IsSameTarget(s))
                        {
                            hasTargetServer = true;
                            break;
                        }
                    }

                    if (hasTargetServer || groupData.IsInUse)
                    {
                        groupData.evvetiaGroupExpanded = true;
                    }
                    else
                    {
                        groupData.evvetiaGroupExpanded = false;
                    }
                    barItem.UpdateBindings();
                }
            }
        }

        public void SortAndUpdateOptions()
        {
            UpdateBindings();
        }

        public void UpdateBindings()
        {
            this.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();

            // update servers/svip count
            Bar_VipType.SetServerCounts(Lines_OptionsList.Children.Count, Lines_SVipOptionsList.Children.Count);

            Bar_FreeTitle.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            Bar_FreeTitle.UpdateBindings();
            Bar_VipZone.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            Bar_VipZone.UpdateBindings();
            Bar_VipType.UpdateBindings();

            // oversea tip
            Panel_OverseasTip.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();

            Lines_OptionsList.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            foreach (var item in Lines_OptionsList.Children)
            {
                (item as EvvetiaUpdatable).UpdateBindings();
            }
            Lines_SVipOptionsList.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            foreach (var item in Lines_SVipOptionsList.Children)
            {
                (item as EvvetiaUpdatable).UpdateBindings();
            }
            Label_DueToLawTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();
            Label_OverseasLimitTip.GetBindingExpression(TextBlock.TextProperty)?.UpdateTarget();

            this.GetBindingExpression(HeightProperty)?.UpdateTarget();

        }
    }
}

/*
 * Builds and refreshes one page of the server list: Tag "0" is the mainland page and Tag "1" the
 * overseas page. UpdateOptions clears both stack panels and walks the view model's active servers,
 * numbering those in the page's region and routing free ones. It then walks the active groups,
 * adding each relevant group bar with its rows, SVip groups to the SVip list and the rest to the
 * main list. ExpandGroupAsNeed picks the VIP or SVip page from the selected line target and
 * expands the groups holding it. UpdateBindings makes every bound element re-read the plain
 * getters here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Views.Lines;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Advertise;
using cc.brirazo.evvetia.Util;
using System.Windows.Media.Imaging;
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
                // Any Tag other than the string "0", including a null or non-string Tag, gets the
                // overseas text.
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

                // Convert.ToInt32 of a null string returns 0, so an untagged control acts as page
                // 0. A non-numeric Tag throws FormatException.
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
                // This and SVipListVisibility read the same PageIndex, so index 0 shows only the
                // VIP list, 1 shows only the SVip list, and any other value shows neither.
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
                // The tip shows only on the overseas page while its main list has no children. A
                // null Tag makes Equals throw NullReferenceException.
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
                // 32 is the title bar height, subtracted from the container height along with the
                // ad strip.
                var titleHeight = 32.0;
                // title bar height
                var adHeight = 0.0;
                if (!IneVpnLoginTable.isLogin(MyMainViewModel.Instance.VpnLoginTable) 
                    && AdvertiseManager.Instance.IsAdEnabled(ConstConfig.NoLoginAdPositionId))
                {
                    // A user who is not logged in gets the full 52-unit ad strip when the no-login
                    // ad position is enabled.
                    adHeight = 52;
                }
                else
                {
                    // non-ad hieght 12, ad height 52
                    // whether to have ad
                    if ((MyMainViewModel.Instance.VpnLoginTable != null && MyMainViewModel.Instance.VpnLoginTable.isVip)
                        || !AdvertiseManager.Instance.IsAdEnabled(ConstConfig.NoVipAdPositionId))
                    {
                        // Otherwise VIP users, or anyone while the no-VIP ad position is off, get
                        // the 12-unit gap, and everyone else gets the 52-unit ad strip.
                        adHeight = 12;
                    }
                    else
                    {
                        adHeight = 52;
                    }
                }
                // The MainContainerHeight resource must be a boxed double or the cast throws. For
                // example, 500 - 32 - 52 = 416 for a non-VIP user with the ad on, and 500 - 32 -
                // 12 = 456 for a VIP user.
                return (double)System.Windows.Application.Current.FindResource("MainContainerHeight") - titleHeight - adHeight;
            }
        }

        public Lines_Options()
        {
            InitializeComponent();
            // The control binds to itself, so its XAML reads the properties defined in this class.
            DataContext = this;
        }

        public void UpdateOptions()
        {
            // Both lists are emptied first, so each call rebuilds them from the current model
            // without duplicate rows.
            Lines_OptionsList.Children.Clear();
            Lines_SVipOptionsList.Children.Clear();

            // selectedTag is compared with Equals below, so when servers is non-null a null Tag
            // throws at the first comparison.
            var selectedTag = Tag as string;
            List<IneServer> servers = MyMainViewModel.Instance.ActiveServers;
            Lines_ServerGroupBar overseasFreeGroupBar = null;

            // index counts only the servers in this page's region, in ActiveServers order, and is
            // stored on each as DefaultIndex. For example, mainland servers at positions 0, 2 and
            // 3 get indexes 0, 1 and 2.
            int index = 0;
            if (servers != null)
            {
                var isFirstFree = false;
                // The free title stays collapsed unless a free server of this region turns up in
                // the loop.
                Bar_FreeTitle.Visibility = Visibility.Collapsed;
                // Only the mainland page fills the shared mainland free list, so only it clears it
                // before refilling: no duplicates across calls, and the overseas page keeps them.
                if (selectedTag.Equals("0"))
                {
                    // Only the mainland page fills the shared mainland free list, so only it
                    // clears that list before refilling. This avoids duplicates across calls, and
                    // the overseas page keeps the mainland entries.
                    MyMainViewModel.Instance.ChinaFreeServer.InternalSubLines.Clear();
                }

                foreach (var s in servers)
                {
                    // add free servers
                    if ((selectedTag.Equals("1") && s.ServerNode.abroad == 1) || (selectedTag.Equals("0") && s.ServerNode.abroad == 0))
                    {
                        s.DefaultIndex = index;
                        index++;
                        // Non-free servers get an index but no row in this loop. Their rows come
                        // from the group pass.
                        if (s.Vip.Equals(MyMainViewModel.ServerFreeString))
                        {
                            if (!isFirstFree)
                            {
                                Bar_FreeTitle.Visibility = Visibility.Visible;
                                // first item of list
                                isFirstFree = true;
                            }
                            // Mainland free servers are gathered into the shared ChinaFreeServer
                            // entry and get no row here. Each overseas free server gets a row in
                            // the main list and is registered as a child of a single group bar
                            // created for the first one.
                            if (selectedTag.Equals("0"))
                            {
                                MyMainViewModel.Instance.ChinaFreeServer.InternalSubLines.Add(s);
                            }
                            else
                            {
                                if (overseasFreeGroupBar == null)
                                {
                                     overseasFreeGroupBar = new Lines_ServerGroupBar(MyMainViewModel.Instance.OverseasFreeGroup);
                                }
                                Lines_OneOption op = new Lines_OneOption(s);
                                Lines_OptionsList.Children.Add(op);
                                overseasFreeGroupBar.AddChildBar(op);
                            }
                        }
                    }
                }

                List<IneServerGroup> groups = MyMainViewModel.Instance.ActiveServerGroups;
                // has_subs records whether any group bar was added, and it decides whether
                // Bar_VipZone shows.
                var has_subs = false;

                foreach (var g in groups)
                {
                    // A group belongs on this page if at least one sub line is in the page's
                    // region. Once added, all of its non-free sub lines get rows, whatever their
                    // region.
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
                        // When a visible bar changes size, as when it expands, the list scrolls so
                        // the bar sits at the top, provided the group is marked expanded.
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
                        // Groups whose parentId is INESERVER_SVIP go to the SVip list; all others
                        // go to the main list.
                        if (g.parentId == IneServer.INESERVER_SVIP)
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
            // Bindings are refreshed even when servers is null, so the emptied lists and zero
            // counts are shown.
            UpdateBindings();
        }

        private void AddOneGroupToOneList(Lines_ServerGroupBar groupBar, StackPanel list)
        {
            // The bar is added first so its rows follow it in the panel. The order is bar, then
            // the optional auto row, then servers in evvetiaSubLines order.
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
                // Free sub lines get no row here; UpdateOptions handles free servers separately.
                if (op.ServerData.Vip != MyMainViewModel.ServerFreeString)
                {
                    groupBar.AddChildBar(op);
                    list.Children.Add(op);
                }
            }
        }

        private void ShowLinePageAsNeed()
        {
            // A Server target picks the page from the server's GroupParentId, and a Group target
            // from the group's parentId. SVip gives PageIndex 1; anything else gives 0. With no
            // matching target, PageIndex is left as it was.
            if (MyMainViewModel.Instance.SelectedLineTarget.TargetType == IneLineTarget.TargetTypeEnum.Server
                    && MyMainViewModel.Instance.SelectedLineTarget.OneServer != null)
            {
                if ((MyMainViewModel.Instance.SelectedLineTarget.OneServer).GroupParentId == IneServer.INESERVER_SVIP)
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
                if (MyMainViewModel.Instance.SelectedLineTarget.OneGroup.parentId == IneServer.INESERVER_SVIP)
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

            // The page index is set first, then both lists are walked so groups on either page
            // reflect the target.
            ExpandGroupAsNeed(Lines_OptionsList);
            ExpandGroupAsNeed(Lines_SVipOptionsList);
        }

        private void ScrollToExpandedGroupBar(Lines_ServerGroupBar groupBar)
        {
            // check if parent is a stack panel
            var checkParent = VisualTreeHelper.GetParent(groupBar) as StackPanel;
            // Only bars placed directly in a StackPanel are scrolled to, and only when their group
            // is expanded.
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

            // The bar's offset inside Dock_Lists becomes the vertical offset of Scroll_Lists. For
            // example, a bar 240 units down scrolls to 240.
            var pointToBar = groupBar.TranslatePoint(new System.Windows.Point(), Dock_Lists);
            Scroll_Lists.ScrollToVerticalOffset(pointToBar.Y);

        }

        private void ExpandGroupAsNeed(System.Windows.Controls.StackPanel list)
        {
            // Only group bars are touched; server rows and auto rows are skipped.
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

                    // A group expands when it holds the selected target or is in use, and every
                    // other group bar in the list is collapsed.
                    if (hasTargetServer || groupData.IsInUse)
                    {
                        groupData.evvetiaGroupExpanded = true;
                    }
                    else
                    {
                        groupData.evvetiaGroupExpanded = false;
                    }
                    // The bar re-reads its bindings so the new expanded state takes effect.
                    barItem.UpdateBindings();
                }
            }
        }

        public void SortAndUpdateOptions()
        {
            // This only refreshes bindings, the same as calling UpdateBindings directly.
            UpdateBindings();
        }

        /// <summary>
        /// Every child of both lists must implement EvvetiaUpdatable, or the cast yields null and the
        /// call throws. The counts given to Bar_VipType include group bars and auto rows, not only
        /// server rows.
        /// </summary>
        public void UpdateBindings()
        {
            // The control's own Visibility binding is re-read so a changed page index or hide flag
            // is applied.
            this.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();

            // update servers/svip count
            Bar_VipType.SetServerCounts(Lines_OptionsList.Children.Count, Lines_SVipOptionsList.Children.Count);

            // GetBindingExpression returns null when no binding is set, so ?. skips elements whose
            // visibility is assigned directly, as Bar_FreeTitle's is in UpdateOptions.
            Bar_FreeTitle.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            Bar_FreeTitle.UpdateBindings();
            Bar_VipZone.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            Bar_VipZone.UpdateBindings();
            Bar_VipType.UpdateBindings();

            // oversea tip
            Panel_OverseasTip.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();

            Lines_OptionsList.GetBindingExpression(Grid.VisibilityProperty)?.UpdateTarget();
            // Rows and bars are walked in panel order, so each refreshes its own bindings after
            // the counts above are set.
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

            // Height is refreshed last so ContainerHeight picks up the current login and ad state.
            this.GetBindingExpression(HeightProperty)?.UpdateTarget();

        }
    }
}

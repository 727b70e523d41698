/*
 * Builds and maintains the tray icon's WPF context menu. LoadMenu creates the menu items, binds
 * each header one-way to a localized string property on this object, and attaches nested ICommand
 * classes that forward to MainViewController. The class raises no property-change notifications,
 * so headers refresh only when UpdateBindings forces each binding to re-read. Check marks are not
 * bound; Opened and SubmenuOpened handlers recompute them from MyMainViewModel and the controller
 * when the menu is shown. LoadMenu must run before GetMenu returns a menu and before
 * UpdateBindings, which dereferences several items without null checks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using cc.brirazo.evvetia.Controller;
using cc.brirazo.evvetia.Models;
using cc.brirazo.evvetia.Views.viewControl.commands;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Views.viewControl
{
    class trayMenu
    {
        /// <summary>
        /// Creates the command instances exposed by the Tray*Command properties; LoadMenu builds
        /// its own separate instances for the menu items.
        /// </summary>
        public trayMenu(MainViewController controller)
        {
            _controller = controller;

            _enableTunnelCommand = new EnableTunnelCommand(controller);
            _autoStartCommand = new AutoStartCommand();
            _checkUpdateCommand = new CheckUpdateCommand();
            _quitCommand = new QuitCommand();
        }
        

        public ICommand TrayEnableTunnelCommand   => _enableTunnelCommand;
        
        /// <summary>
        /// True only while the status is EConnected, unlike the menu's check mark, which also
        /// counts the EnableTunnel flag.
        /// </summary>
        public bool EnableTunnelChecked => MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected;
        public ICommand TrayAutoStartCommand => _autoStartCommand;
        /// <summary>
        /// Read live from the view model on each get.
        /// </summary>
        public bool EnableAutoStart => MyMainViewModel.Instance.EnableAutoStart;
        public ICommand TrayCheckUpdateCommand => _checkUpdateCommand;
        
        public ICommand TrayQuitCommand => _quitCommand;
        /// <summary>
        /// Each label property looks up its string on every read, so a re-read after UpdateBindings
        /// picks up whatever the translation returns at that moment.
        /// </summary>
        public string EnableTunnelMenu  => evvetiaTranslate.GetString("S_Button_StartConnection");
        public string SmartModeMenu  => evvetiaTranslate.GetString("S_Label_SmartMode");
        public string VpnModeMenu  => evvetiaTranslate.GetString("S_Label_ChooseProxyMode");
        /// <summary>
        /// The label key depends on ConstConfig.UseWfp, which selects the Wfp variant; the two
        /// browser-mode labels below follow the same rule.
        /// </summary>
        public string VpnModeRunAppMenu {
            get {
                if(ConstConfig.UseWfp)
                {
                    return evvetiaTranslate.GetString("S_Label_WfpRunAppMode");
                }
                else
                {
                    return evvetiaTranslate.GetString("S_Label_RunAppMode");
                }
                

            }

        }

        /// <summary>
        /// Always the Wfp sockscap label, whatever UseWfp is.
        /// </summary>
        public string VpnModeSockscapMenu => evvetiaTranslate.GetString("S_Label_WfpSockscapMode");
        public string VpnModeBrowserSmartMenu {
            get {
                if (ConstConfig.UseWfp) {
                    return evvetiaTranslate.GetString("S_Label_WfpBrowserSmartMode");
                } else {
                    return evvetiaTranslate.GetString("S_Label_BrowserSmartMode");
                }

            }

        }
        public string VpnModeBrowserGlobalMenu {
            get {
                if (ConstConfig.UseWfp) {
                    return evvetiaTranslate.GetString("S_Label_WfpBrowserGlobalMode");
                } else {
                    return evvetiaTranslate.GetString("S_Label_BrowserGlobalMode");
                }

            }

        }
        public string SelectLinkMenu  => evvetiaTranslate.GetString("S_Label_SelectLink");
        public string LanguageMenu  => evvetiaTranslate.GetString("S_Label_UILanguage");
        public string AutoStartMenu  => evvetiaTranslate.GetString("S_Label_AutoStartOnBoot");
        public string CheckVersionMenu  => evvetiaTranslate.GetString("S_Label_CheckNewVersion");
        public string AboutUsMenu  => evvetiaTranslate.GetString("S_Label_AboutUs");
        public string QuitMenu => evvetiaTranslate.GetString("S_Label_Quit");

        /// <summary>
        /// Binds the header to the property named by string_id on this instance, e.g. "QuitMenu"
        /// shows the QuitMenu string; cmd may be null for an item that only opens a submenu.
        /// </summary>
        private MenuItem CreateMenuItem(string string_id, ICommand cmd)
        {
            MenuItem item = new MenuItem()
            {
                Command = cmd
            };
            Binding binding = new Binding();
            binding.Source = this;
            binding.Path = new PropertyPath(string_id);
            // One-way with no change notification from this class, so the header is read here and
            // again only when UpdateBindings calls UpdateTarget.
            binding.Mode = BindingMode.OneWay;
            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            BindingOperations.SetBinding(item, MenuItem.HeaderProperty, binding);
            return item;
        }

        
        /// <summary>
        /// Rebuilds the server submenu from ActiveServers; each item carries its server both as
        /// CommandParameter, for SelectLinkCommand, and as Tag, for the check-mark pass. If
        /// ActiveServers is null the submenu stays empty and any handler from an earlier load stays
        /// attached.
        /// </summary>
        private void LoadLinkSubmenu()
        {
            this._linksItem.Items.Clear();

            if (MyMainViewModel.Instance.ActiveServers != null) {
                foreach (IneServer item in MyMainViewModel.Instance.ActiveServers) {
                        string itemName = item.GetLineDisplayName();
                        this._linksItem.Items.Add(new MenuItem() {
                            Header = itemName,
                            Command = new SelectLinkCommand(_controller),
                            CommandParameter = item,
                            Tag = item
                        });
                }

                // Check marks are recomputed each time the submenu opens, because the running
                // server can change after the items are built. The previous load's handler is
                // removed first so handlers do not pile up across loads.
                if (_linksOpened != null)
                    _linksItem.SubmenuOpened -= _linksOpened;
                // Tag and RunningServer compare as object references, so only the item built from
                // the same server instance is checked; if RunningServer is null or a different
                // instance, every item is unchecked.
                _linksItem.SubmenuOpened += _linksOpened = (object sender, RoutedEventArgs args) => {
                    foreach (MenuItem menu in _linksItem.Items) {
                        if (menu.Tag == MyMainViewModel.Instance.RunningServer) {
                            menu.IsChecked = true;
                        } else {
                            menu.IsChecked = false;
                        }

                    }
                };
            }
        }

        /// <summary>
        /// Adds three fixed language entries; their check marks are computed from getActiveLang()
        /// only here, so a later language switch shows only after this runs again.
        /// </summary>
        private void LoadLanguageSubmenu(){
            this._languageItem.Items.Clear();

                // Checks compare exact codes "en", "zh-cn" and "zh-tw"; any other active code
                // leaves all three unchecked.
                this._languageItem.Items.Add(new MenuItem() {
                    Header = "ENGLISH",
                    Command = new UseEnglishCommand(),
                    IsChecked = LanguageManager.getActiveLang() == "en"
                });
            
            this._languageItem.Items.Add(new MenuItem()
            {
                Header = "简体中文",
                Command = new UseZhCnCommand(),
                IsChecked = LanguageManager.getActiveLang() == "zh-cn"
            });
            this._languageItem.Items.Add(new MenuItem()
            {
                Header = "繁體中文",
                Command = new UseZhTwCommand(),
                IsChecked= LanguageManager.getActiveLang() == "zh-tw"
            });
        }
        /// <summary>
        /// Replaces any earlier menu with a new one on each call, so references held from a
        /// previous call point at the old items.
        /// </summary>
        public void LoadMenu()
        {
            _contextMenu = new ContextMenu();
            _contextMenu.DataContext = this;
            // Headers bind by property name, so renaming a label property means changing the
            // string passed here as well.
            _contextMenu.Items.Add(_enableItem = CreateMenuItem("EnableTunnelMenu", new EnableTunnelCommand(_controller)));
            _contextMenu.Items.Add(_smartModeItem = CreateMenuItem("SmartModeMenu",new EnablePACCommand(_controller)));

            // Parent item with no command; it only opens the four mode entries below.
            _contextMenu.Items.Add(_vpnModeItem = CreateMenuItem("VpnModeMenu", null));
            _vpnModeItem.Items.Add(_vpnModeRunAppItem = CreateMenuItem("VpnModeRunAppMenu", new VpnModeRunAppCommand(_controller)));
            _vpnModeItem.Items.Add(_vpnModeSockscapItem = CreateMenuItem("VpnModeSockscapMenu", new VpnModeSockscapCommand(_controller)));
            _vpnModeItem.Items.Add(_vpnModeBrowserSmartItem = CreateMenuItem("VpnModeBrowserSmartMenu", new VpnModeBrowserSmartCommand(_controller)));
            _vpnModeItem.Items.Add(_vpnModeBrowserGlobalItem = CreateMenuItem("VpnModeBrowserGlobalMenu", new VpnModeBrowserGlobalCommand(_controller)));
            // Each time the mode submenu opens, exactly one mode entry is checked to match
            // GetVpnMode(); a mode outside the four cases leaves the check marks as they were. The
            // browser smart entry is then enabled or disabled from BrowserSmartAllowd, whatever
            // the mode.
            _vpnModeItem.SubmenuOpened += (object sender, RoutedEventArgs args) =>
            {
                switch(_controller.GetVpnMode()){
                    case VpnMode.RunApp:
                        _vpnModeRunAppItem.IsChecked = true;
                        _vpnModeBrowserSmartItem.IsChecked = false;
                        _vpnModeBrowserGlobalItem.IsChecked = false;
                        _vpnModeSockscapItem.IsChecked = false;
                    break;
                    case VpnMode.Sockscap:
                    _vpnModeRunAppItem.IsChecked = false;
                    _vpnModeBrowserSmartItem.IsChecked = false;
                    _vpnModeBrowserGlobalItem.IsChecked = false;
                    _vpnModeSockscapItem.IsChecked = true;
                    break;
                    case VpnMode.BrowserSmart:
                    _vpnModeRunAppItem.IsChecked = false;
                    _vpnModeBrowserSmartItem.IsChecked = true;
                    _vpnModeBrowserGlobalItem.IsChecked = false;
                    _vpnModeSockscapItem.IsChecked = false;
                    break;
                    case VpnMode.BrowserGlobal:
                    _vpnModeRunAppItem.IsChecked = false;
                    _vpnModeBrowserSmartItem.IsChecked = false;
                    _vpnModeBrowserGlobalItem.IsChecked = true;
                    _vpnModeSockscapItem.IsChecked = false;
                    break;

                    default:
                        break;
                }
                _vpnModeBrowserSmartItem.IsEnabled = MyMainViewModel.Instance.BrowserSmartAllowd;
            };


            _contextMenu.Items.Add(_autoStartItem = CreateMenuItem("AutoStartMenu", new AutoStartCommand()));
            _contextMenu.Items.Add(_checkVersionItem = CreateMenuItem("CheckVersionMenu", new CheckUpdateCommand()));
            _contextMenu.Items.Add(_quitItem = CreateMenuItem("QuitMenu", new QuitCommand()));
            // Refreshes the two top-level checks each time the menu opens: the enable item is
            // checked if EnableTunnel is set or the status is EConnected, so with EnableTunnel
            // false but status EConnected it still shows checked.
            _contextMenu.Opened += (object sender, RoutedEventArgs args) =>
            {
                _enableItem.IsChecked =MyMainViewModel.Instance.EnableTunnel || MyMainViewModel.Instance.CurrentStatus == ClientStatus.EConnected;
                _autoStartItem.IsChecked = MyMainViewModel.Instance.EnableAutoStart;
            };
        }
        /// <summary>
        /// Null until LoadMenu has run.
        /// </summary>
        public ContextMenu GetMenu(){ return _contextMenu; }
        /// <summary>
        /// Forces each header binding to re-read its string property; items that are null are
        /// skipped through the null-conditional calls.
        /// </summary>
        public void UpdateBindings(){
            _enableItem.GetBindingExpression(MenuItem.HeaderProperty)?.UpdateTarget();
            _smartModeItem?.GetBindingExpression(MenuItem.HeaderProperty)?.UpdateTarget();
            _vpnModeItem?.GetBindingExpression(MenuItem.HeaderProperty)?.UpdateTarget();
            _vpnModeRunAppItem?.GetBindingExpression(MenuItem.HeaderProperty)?.UpdateTarget();
            _vpnModeSockscapItem?.GetBindingExpression(MenuItem.HeaderProperty)?.UpdateTarget();
            _vpnModeBrowserSmartItem?.GetBindingExpression(MenuItem.HeaderProperty)?.UpdateTarget();
            _vpnModeBrowserGlobalItem?.GetBindingExpression(MenuItem.HeaderProperty)?.UpdateTarget();
            _linksItem?.GetBindingExpression(MenuItem.HeaderProperty)?.UpdateTarget();
            _languageItem?.GetBindingExpression(MenuItem.HeaderProperty)?.UpdateTarget();
            
            _autoStartItem.GetBindingExpression(MenuItem.HeaderProperty)?.UpdateTarget();
            _checkVersionItem.GetBindingExpression(MenuItem.HeaderProperty)?.UpdateTarget();
            _aboutItem?.GetBindingExpression(MenuItem.HeaderProperty)?.UpdateTarget();

            _quitItem.GetBindingExpression(MenuItem.HeaderProperty)?.UpdateTarget();
        }

        /// <summary>
        /// Each command class below ignores its parameter, always reports CanExecute as true, and
        /// forwards Execute to one MainViewController method.
        /// </summary>
        private class EnableTunnelCommand : ICommand
        {
            MainViewController _controller;
            public EnableTunnelCommand(MainViewController controller)
            {
                this._controller = controller;
            }
            #region ICommand 成员
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            protected virtual void OnCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            public void Execute(object parameter)
            {
                // Both arguments are passed as false.
                _controller.OnEnableTunnelCommand(false,false);
            }
            #endregion
        }
        /// <summary>
        /// Backs the smart mode item by forwarding to OnEnableSmartModeCommand.
        /// </summary>
        private class EnablePACCommand : ICommand
        {
            MainViewController _controller;
            public EnablePACCommand(MainViewController controller)
            {
                this._controller = controller;
            }
            #region ICommand 成员
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            protected virtual void OnCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            public void Execute(object parameter)
            {
                _controller.OnEnableSmartModeCommand();
            }
            #endregion
        }
        /// <summary>
        /// The four mode commands differ only in the VpnMode value passed to SetVpnMode; this file
        /// recomputes the mode check marks only when the submenu next opens, not on Execute.
        /// </summary>
        private class VpnModeRunAppCommand : ICommand
        {
            MainViewController _controller;
            public VpnModeRunAppCommand(MainViewController controller)
            {
                this._controller = controller;
            }
            #region ICommand 成员
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            protected virtual void OnCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            public void Execute(object parameter)
            {
                _controller.SetVpnMode(VpnMode.RunApp);
            }
            #endregion
        }
        private class VpnModeSockscapCommand : ICommand
        {
            MainViewController _controller;
            public VpnModeSockscapCommand(MainViewController controller)
            {
                this._controller = controller;
            }
            #region ICommand 成员
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            protected virtual void OnCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            public void Execute(object parameter)
            {
                _controller.SetVpnMode(VpnMode.Sockscap);
            }
            #endregion
        }
        private class VpnModeBrowserSmartCommand : ICommand
        {
            MainViewController _controller;
            public VpnModeBrowserSmartCommand(MainViewController controller)
            {
                this._controller = controller;
            }
            #region ICommand 成员
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            protected virtual void OnCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            public void Execute(object parameter)
            {
                _controller.SetVpnMode(VpnMode.BrowserSmart);
            }
            #endregion
        }
        private class VpnModeBrowserGlobalCommand : ICommand
        {
            MainViewController _controller;
            public VpnModeBrowserGlobalCommand(MainViewController controller)
            {
                this._controller = controller;
            }
            #region ICommand 成员
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            protected virtual void OnCanExecuteChanged()
            {
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
            public void Execute(object parameter)
            {
                _controller.SetVpnMode(VpnMode.BrowserGlobal);
            }
            #endregion
        }

        private MainViewController _controller;
        private ContextMenu _contextMenu;
        /// <summary>
        /// Last SubmenuOpened handler attached by LoadLinkSubmenu, kept so the next load can detach
        /// it.
        /// </summary>
        private RoutedEventHandler _linksOpened;
        /// <summary>
        /// Items kept after creation so their check states and headers can be updated later;
        /// UpdateBindings accepts null for all but the enable, auto-start, check-version and quit
        /// items.
        /// </summary>
        private MenuItem       _enableItem,
                               _smartModeItem,_vpnModeItem,_vpnModeRunAppItem, _vpnModeSockscapItem, _vpnModeBrowserSmartItem,_vpnModeBrowserGlobalItem,
                               _linksItem,_languageItem,
                               _autoStartItem, _checkVersionItem,_aboutItem, _quitItem;
        /// <summary>
        /// Instances created in the constructor and returned by the Tray*Command properties.
        /// </summary>
        private EnableTunnelCommand _enableTunnelCommand;
        private AutoStartCommand _autoStartCommand;
        private CheckUpdateCommand _checkUpdateCommand;
        private QuitCommand _quitCommand;
    }
}

/*
 * Builds, once per process, the table that maps each text key to its wording in three languages,
 * and stores it in the static _table field. The static constructor adds the entries one by one to
 * a local Dictionary with Add. It assigns _table only as its last statement, so the field is set
 * only after every entry went in without an exception. Each value is a flat list that alternates a
 * language code with its text, in the order zh-cn, zh-tw, en. Texts are kept verbatim: some hold
 * composite-format holes such as {0} or {3:00}, some hold $(...) tokens or embedded line breaks,
 * and nothing in this constructor fills them in.
 */
using System.Collections.Generic;

namespace cc.brirazo.evvetia.Localization
{
    public partial class evvetiaTranslate
    {
        /// <summary>
        /// Static constructor: the CLR runs it once, before the first access to any static member
        /// of evvetiaTranslate, and it fills the table every screen reads its wording from. If
        /// anything in here throws, that access fails with TypeInitializationException. So does
        /// every later access for the rest of the process, and no text can be read at all.
        /// </summary>
        static evvetiaTranslate()
        {
            // The table is built in this local before anything else can see it. It uses the
            // default string comparer, which is ordinal and case-sensitive, so a lookup of
            // "s_label_title" would not find the "S_Label_Title" entry. Two keys that differ only
            // in letter case would count as separate keys. Dictionary.Add throws ArgumentException
            // when the key is already present, so adding any key used elsewhere below a second
            // time makes this constructor throw.
            Dictionary<string, List<string>> dt = new Dictionary<string, List<string>>();
            

            // Layout of one entry: index 0 holds "zh-cn" and index 1 its text, indexes 2 and 3
            // hold "zh-tw" and its text, and indexes 4 and 5 hold "en" and its text. Each code
            // therefore sits at an even index with its wording at the next odd one. Inserting or
            // dropping a single element would move every later code onto an odd index. The leading
            // space in the English text is part of the stored string.
            dt.Add("S_Label_Title", new List<string>() { "zh-cn", "快帆", "zh-tw", "快帆", "en", " Brirazo" });
            dt.Add("S_Label_Slogan", new List<string>() { "zh-cn", "扬帆回国 快人一步", "zh-tw", "揚帆回國 快人一步", "en", " " });
            // Entries are grouped only by the order of the Add calls and by the blank lines
            // between groups. Dictionary does not promise any enumeration order, so moving an Add
            // line to another place changes nothing about which text a key returns.
            dt.Add("S_Button_StartConnection", new List<string>() { "zh-cn", "开启加速", "zh-tw", "開啟加速", "en", "Connect" });

            // The connect and disconnect button texts from here on come as several variants of the
            // same states, each under its own key with a suffix such as _Mainland, _Overseas,
            // _Abroad or _Unknown. The English side repeats words such as "Connecting" or
            // "Disconnect" across these keys. Each key holds its own copy of the string, so
            // editing one entry leaves the others with the same wording untouched.
            dt.Add("S_Button_Connecting", new List<string>() { "zh-cn", "正在连接...", "zh-tw", "正在連接...", "en", "Connecting" });
            dt.Add("S_Button_ConnectOK", new List<string>() { "zh-cn", "连接成功", "zh-tw", "連接成功", "en", "Connected" });
            // The zh-cn and zh-tw texts of this key are the same as those of
            // S_Button_ConnectOK_Mainland below, while the English texts differ ("Disconnect"
            // against "Connected"). Matching wording under two keys is still two separate strings,
            // and each is changed on its own.
            dt.Add("S_Button_Disconnect", new List<string>() { "zh-cn", "回国成功", "zh-tw", "回國成功", "en", "Disconnect" });
            dt.Add("S_Button_Disconnect_Abroad", new List<string>() { "zh-cn", "回国-成功", "zh-tw", "回國-成功", "en", "Disconnect" });
            dt.Add("S_Button_Disconnect_Unknown", new List<string>() { "zh-cn", "回国_成功", "zh-tw", "回國_成功", "en", "Disconnect" });
            dt.Add("S_Button_Disconnecting", new List<string>() { "zh-cn", "正在断开", "zh-tw", "正在斷開", "en", "Disconnecting" });
            dt.Add("S_Button_Connecting_Mainland", new List<string>() { "zh-cn", "正在回国...", "zh-tw", "正在回國...", "en", "Connecting" });
            dt.Add("S_Button_ConnectOK_Mainland", new List<string>() { "zh-cn", "回国成功", "zh-tw", "回國成功", "en", "Connected" });
            dt.Add("S_Button_Connecting_Overseas", new List<string>() { "zh-cn", "正在加速...", "zh-tw", "正在加速...", "en", "Connecting" });
            dt.Add("S_Button_ConnectOK_Overseas", new List<string>() { "zh-cn", "加速成功", "zh-tw", "加速成功", "en", "Connected" });
            // The caret and underscore emoticon is plain text. No braces appear here. If a text is
            // ever passed to String.Format as its format, any literal brace in it has to be
            // written doubled, as "{{" or "}}", or the call throws FormatException.
            dt.Add("S_Label_PleaseChargeAccount", new List<string>() { "zh-cn", "哎呀，没有时长了，快去充值吧^_^", "zh-tw", "哎呀，沒有時長了，快去充值吧^_^", "en", "Please charge your account." });
            dt.Add("S_Title_OperationFailure", new List<string>() { "zh-cn", "操作失败", "zh-tw", "操作失敗", "en", "Something Wrong" });
            dt.Add("S_Label_PleaseChooseServer", new List<string>() { "zh-cn", "当前未选择线路，请先选择线路后再连接", "zh-tw", "當前未選擇線路，請先選擇線路後再連接", "en", "Please select a line first." });
            dt.Add("S_Label_CurrentLine", new List<string>() { "zh-cn", "当前线路", "zh-tw", "當前線路", "en", "Current line" });
            dt.Add("S_Label_PleaseChoose", new List<string>() { "zh-cn", "请选择线路", "zh-tw", "請選擇線路", "en", "Please select a line" });
            dt.Add("S_Label_SmartMode", new List<string>() { "zh-cn", "智能模式", "zh-tw", "智慧模式", "en", "Smart mode" });
            // All three texts of this key are identical to those of S_Label_SmartModeShuttedDown
            // further down. If the two messages are meant to stay worded alike, both entries have
            // to be edited.
            dt.Add("S_Label_NeedSmartModeRule", new List<string>() { "zh-cn", "获取智能模式规则失败，已为你切换到全局模式", "zh-tw", "獲取智能模式規則失敗，已為你切換到全局模式", "en", "Unable to retrieve the rule, turned to global mode automatically." });
            dt.Add("S_Label_AutoLine", new List<string>() { "zh-cn", "自动选路", "zh-tw", "自動選路", "en", "Auto Mode" });
            // The key is spelled "S_Label_TunredOn", and "S_Label_TunredOff" follows with the same
            // spelling. Lookups are exact ordinal matches, so every use has to spell the key the
            // same way. Renaming a key here without renaming its uses leaves those uses with no
            // matching entry.
            dt.Add("S_Label_TunredOn", new List<string>() { "zh-cn", "已开启", "zh-tw", "已開啟", "en", "On" });
            dt.Add("S_Label_TunredOff", new List<string>() { "zh-cn", "已关闭", "zh-tw", "已關閉", "en", "Off" });
            dt.Add("S_Label_ForChineseSites", new List<string>() { "zh-cn", "当前仅针对中国区内容进行加速", "zh-tw", "當前僅針對中國區內容進行加速", "en", "Only for China's sites now" });
            dt.Add("S_Label_ForGlobalSites", new List<string>() { "zh-cn", "当前全部网络将跳转到中国区加速", "zh-tw", "當前全部網絡將跳轉到中國區加速", "en", "For all the sites." });
            dt.Add("S_Button_AccessChina", new List<string>() { "zh-cn", "访问中国大陆", "zh-tw", "訪問中國大陸", "en", "Visit mainland" });
            dt.Add("S_Button_AccessAbroad", new List<string>() { "zh-cn", "访问其他地区", "zh-tw", "訪問其他地區", "en", "Visit other places" });
            dt.Add("S_Label_DueToLawTip", new List<string>() { "zh-cn", "根据相关法律法规和政策", "zh-tw", "根據相關法律法規和政策", "en", "In accordance with the relevant  policies" });
            dt.Add("S_Label_OverseasLimitTip", new List<string>() { "zh-cn", "您所在地区无法访问其他国家线路", "zh-tw", "您所在地區無法訪問其他國家線路", "en", "lines visit other countries are not available in your region." });
            dt.Add("S_Label_LineDesc", new List<string>() { "zh-cn", "目前所有线路均提供海外用户访问中国区内容的加速服务", "zh-tw", "現時所有線路均提供海外用戶訪問中國區內容的加速服務", "en", "At present, all lines offer accelerated services for overseas users to visit China " });
            dt.Add("S_Label_LineDescMainland", new List<string>() { "zh-cn", "用于访问中国大陆的音乐、视频等内容，直连和中转线路都是回到中国噢", "zh-tw", "用於訪問中國大陸的音樂、視頻等內容，直連和高職線路都是回到中國噢", "en", "Used for visiting mainland China music , videos, etc." });
            dt.Add("S_Label_LineDescOverseas", new List<string>() { "zh-cn", "用于访问其他国家的内容，此功能不支持中国大陆用户使用", "zh-tw", "用於訪問其他國家的內容，此功能不支持中國大陸用戶使用", "en", "Used for visiting other countries. Not support users in mainland China." });
            dt.Add("S_Label_CheckNetworkAndRetry", new List<string>() { "zh-cn", "网络异常，请检查网络连接后重试", "zh-tw", "網絡异常，請檢查網絡連接後重試", "en", "Network anomaly. Please check the network connection and try again" });
            dt.Add("S_Label_Retry", new List<string>() { "zh-cn", "重试", "zh-tw", "重試", "en", "Retry" });
            dt.Add("S_Label_UILanguage", new List<string>() { "zh-cn", "多语言", "zh-tw", "多語言", "en", "Other languages" });
            dt.Add("S_Label_AutoStartOnBoot", new List<string>() { "zh-cn", "开机自动启动", "zh-tw", "開機自動啟動", "en", "Start on boot" });
            dt.Add("S_Label_AboutUs", new List<string>() { "zh-cn", "关于我们", "zh-tw", "關於我們", "en", "About us" });
            dt.Add("S_Label_Faq", new List<string>() { "zh-cn", "常见问题", "zh-tw", "常見問題", "en", "FAQ" });
            dt.Add("S_Label_CheckNewVersion", new List<string>() { "zh-cn", "检查更新版本", "zh-tw", "檢查更新版本", "en", "Check update" });
            dt.Add("S_Label_Quit", new List<string>() { "zh-cn", "退出", "zh-tw", "退出", "en", "Quit" });
            // The zh-cn and zh-tw texts are padded with two spaces on each side. The padding
            // belongs to the string and is returned exactly as stored, whereas the texts of
            // S_Label_OffTop on the next line carry no padding.
            dt.Add("S_Label_OnTop", new List<string>() { "zh-cn", "  置顶  ", "zh-tw", "  置頂  ", "en", "ToTop" });
            dt.Add("S_Label_OffTop", new List<string>() { "zh-cn", "取消置顶", "zh-tw", "取消置頂", "en", "OffTop" });
            dt.Add("S_Label_VersionNumber", new List<string>() { "zh-cn", "版本号", "zh-tw", "版本號", "en", "Version" });
            dt.Add("S_Label_HowToAddFilter", new List<string>() { "zh-cn", "如何添加", "zh-tw", "如何添加", "en", "How to add" });
            // Tip1 and Tip2 describe the two states of the smart-mode switch under separate keys.
            // The zh-tw text of Tip1 has no space between its two phrases while Tip2 keeps one,
            // because each text is stored exactly as written.
            dt.Add("S_Label_SmartMode_Tip1", new List<string>() { "zh-cn", "开启智能模式 仅对中国区网络进行加速", "zh-tw", "開啟智慧模式僅對中國區網絡進行加速", "en", "Turn on the smart mode to simply accelerate the network to China." });
            dt.Add("S_Label_SmartMode_Tip2", new List<string>() { "zh-cn", "关闭智能模式 全部网络将跳转到中国区加速", "zh-tw", "關閉智慧模式 全部網絡將跳轉到中國區加速", "en", "Turn off the smart mode to accelerate all networks back to China." });
            dt.Add("S_Button_TurnOn", new List<string>() { "zh-cn", "开启", "zh-tw", "開啟", "en", "Turn on" });
            dt.Add("S_Button_TurnOff", new List<string>() { "zh-cn", "关闭", "zh-tw", "關閉", "en", "Turn off" });
            dt.Add("S_Button_FixedRules", new List<string>() { "zh-cn", "已有规则", "zh-tw", "已有規則", "en", "Fixed rules" });
            dt.Add("S_Button_UserRules", new List<string>() { "zh-cn", "我的规则", "zh-tw", "我的規則", "en", "User rules" });
            dt.Add("S_Label_SmartModeOnlyForChina", new List<string>() { "zh-cn", "智能模式只能在访问中国线路下使用哦", "zh-tw", "智慧模式只能在訪問中國線路下使用哦", "en", "Smart mode can only be used when connecting to China." });
            dt.Add("S_Label_CurrentLineDontSupportSmartMode", new List<string>() { "zh-cn", "当前线路无法使用智能模式", "zh-tw", "當前線路無法使用智慧模式", "en", "Current line does not support smart mode." });
            dt.Add("S_Label_SmartModeShuttedDown", new List<string>() { "zh-cn", "获取智能模式规则失败，已为你切换到全局模式", "zh-tw", "獲取智能模式規則失敗，已為你切換到全局模式", "en", "Unable to retrieve the rule, turned to global mode automatically." });
            dt.Add("S_Label_Video", new List<string>() { "zh-cn", "视频", "zh-tw", "視頻", "en", "Video websites" });
            dt.Add("S_Label_Audio", new List<string>() { "zh-cn", "音乐", "zh-tw", "音樂", "en", "Music websites" });
            // The English texts of this key and the next one recur word for word under the
            // Wfp-prefixed keys two lines below, while the Chinese texts of those keys differ.
            // Each of the four keys is a separate entry.
            dt.Add("S_Label_AlreadySupportManyTargets", new List<string>() { "zh-cn", "目前已支持国内98%以上的网页", "zh-tw", "現時已支持國內98%以上的網頁", "en", "All the top sites in China alreay supported" });
            dt.Add("S_Label_TheAboveIconsAreClickable", new List<string>() { "zh-cn", "直接点击以上图标可以打开该网站并进行加速", "zh-tw", "直接點擊以上圖標可以打開該網站並進行加速", "en", "You can click these icons to try." });
            // The Wfp-prefixed keys stand beside S_Label_TheAboveIconsAreClickable and
            // S_Label_AlreadySupportManyTargets above. They share the English wording with those
            // keys but carry their own Chinese texts, and each pair is found only through its own
            // key.
            dt.Add("S_Label_WfpTheAboveIconsAreClickable", new List<string>() { "zh-cn", "已完美支持以上应用（含原生UWP应用）及网页", "zh-tw", "已完美支持以上應用（含原生UWP應用）及網頁", "en", "You can click these icons to try." });
            dt.Add("S_Label_WfpAlreadySupportManyTargets", new List<string>() { "zh-cn", "目前已支持国内98%以上的应用及网页", "zh-tw", "現時已支持國內98%以上的應用及網頁", "en", "All the top sites in China alreay supported" });



            dt.Add("S_Button_AddFilter", new List<string>() { "zh-cn", "添加", "zh-tw", "添加", "en", "Add" });
            dt.Add("S_Label_FilterPlaceHolder", new List<string>() { "zh-cn", "输入网站主域名，如:iqiyi.com", "zh-tw", "輸入網站主域名，如:iqiyi.com ", "en", "E.g: iqiyi.com" });
            dt.Add("S_Label_SelectLink", new List<string>() { "zh-cn", "选择线路", "zh-tw", "選擇線路", "en", "Select a line" });
            dt.Add("S_Label_Server", new List<string>() { "zh-cn", "服务器", "zh-tw", "服務器", "en", "Line" });
            dt.Add("S_Label_Delay", new List<string>() { "zh-cn", "延迟", "zh-tw", "延遲", "en", "Delay" });
            dt.Add("S_Label_Timeout", new List<string>() { "zh-cn", "超时", "zh-tw", "超時", "en", "NA." });
            dt.Add("S_Label_ConnectingTimeout", new List<string>() { "zh-cn", "连接超时！请检查网络或更换线路重新连接。", "zh-tw", "連接超時！請檢查網絡或更換線路重新連接。", "en", "Connnection time out! please check your network connection or choose another line." });
            // The Chinese texts contain four "\r\n" escapes, each a carriage return followed by a
            // line feed. They split the message into five lines: an opening sentence, three
            // numbered steps and a closing sentence. The English text contains no break and stays
            // on one line, so the two languages differ in line count.
            dt.Add("S_Label_ConnectingTimeoutAndRetry", new List<string>() { "zh-cn", "连接超时，可依次通过以下方法尝试：\r\n1.更换线路进行连接；\r\n2.关闭防火墙软件或将快帆加入白名单；\r\n3.重启电脑。\r\n如果以上方法均无法生效，请联系客服解决。", "zh-tw", "連接超時，可依次通過以下方法嘗試：\r\n1.更換線路進行連接；\r\n2.關閉防火牆軟件或將快帆加入白名單；\r\n3.重啓電腦。\r\n如果以上方法均無法生效，請聯系客服解决。", "en", "Connnection time out! please check your network connection or choose another line." });
            dt.Add("S_Label_GettingLines", new List<string>() { "zh-cn", "正在获取服务器信息", "zh-tw", "正在獲取服務器資訊", "en", "Retrieving the lines config." });
            dt.Add("S_Tooltip_WarmTip", new List<string>() { "zh-cn", "温馨提示", "zh-tw", "溫馨提示", "en", "Hi there" });
            dt.Add("S_Tooltip_VpnIsHere", new List<string>() { "zh-cn", "快帆 在这里，鼠标右键点击或双击图标进行操作。", "zh-tw", "快帆 在這裡，滑鼠右鍵點擊或按兩下圖標進行操作。", "en", "brirazo VPN is here, right click your mouse here or use double click" });
            dt.Add("S_Label_AutoStartConfigFailure", new List<string>() { "zh-cn", "设置开机自动启动失败", "zh-tw", "設定開機自動啟動失敗", "en", "Failed to set autostart on boot." });
            dt.Add("S_Format_NewVersionFound", new List<string>() { "zh-cn", "发现新版本", "zh-tw", "發現新版本", "en", "New version" });
            dt.Add("S_Tooltip_ClickHereToUpgrade", new List<string>() { "zh-cn", "点击这里升级", "zh-tw", "點擊這裡陞級", "en", "Click here to update" });
            // The Chinese and English texts each end in a single "\n", a line feed without a
            // carriage return. Any text appended to them therefore begins on a new line wherever
            // line feeds are rendered as breaks.
            dt.Add("S_Label_ForceToUpgrade", new List<string>() { "zh-cn", "检查到新版本，更新后才可使用快帆哦~。本次更新内容：\n", "zh-tw", "檢查到新版本，更新後才可使用快帆哦~。本次更新內容：\n", "en", "New Version found, please upgrade before use.\n" });
            dt.Add("S_Button_Upgrade", new List<string>() { "zh-cn", "更新", "zh-tw", "更新", "en", "Upgrade" });
            // This confirmation question has no format hole. It is a complete sentence in each
            // language and can be shown as returned, without String.Format.
            dt.Add("S_Label_DisconectAndChangeLink", new List<string>() { "zh-cn", "是否断开当前连接，切换到此线路？", "zh-tw", "是否斷開當前連接，切換到此線路？", "en", "Do you want to disconnect the current connection and switch to this line?" });
            dt.Add("S_Title_NeedConfirmation", new List<string>() { "zh-cn", "需要确认", "zh-tw", "需要確認", "en", "Confirm needed" });
            dt.Add("S_Tooltip_Connected", new List<string>() { "zh-cn", "已经连接", "zh-tw", "已經連接", "en", "Connected" });
            dt.Add("S_Tooltip_Connecting", new List<string>() { "zh-cn", "正在连接", "zh-tw", "正在連接", "en", "Connecting" });
            dt.Add("S_Tooltip_NotConnected", new List<string>() { "zh-cn", "未连接", "zh-tw", "未連接", "en", "Not connected" });
            // The three button captions from here on differ in register across languages. The
            // English text of S_Button_OK is "Acknowledged" where S_Button_Yes reads "Yes", and
            // each caption is found only under its own key.
            dt.Add("S_Button_OK", new List<string>() { "zh-cn", "知道了", "zh-tw", "知道了", "en", "Acknowledged" });
            dt.Add("S_Button_Yes", new List<string>() { "zh-cn", "确定", "zh-tw", "確定", "en", "Yes" });
            dt.Add("S_Button_No", new List<string>() { "zh-cn", "取消", "zh-tw", "取消", "en", "No" });
            dt.Add("S_Label_CheckingUpdate", new List<string>() { "zh-cn", "正在检查新版本", "zh-tw", "正在檢查新版本", "en", "Checking updates..." });
            dt.Add("S_Label_LoginProcessing", new List<string>() { "zh-cn", "正在登录", "zh-tw", "正在登入", "en", "Login..." });
            dt.Add("S_Label_UpdateNotification", new List<string>() { "zh-cn", "更新提醒", "zh-tw", "更新提醒", "en", "New version" });
            dt.Add("S_Button_IgnoreThisVersion", new List<string>() { "zh-cn", "忽略此版本", "zh-tw", "忽略此版本", "en", "Skip this version" });
            dt.Add("S_Button_RemindMeLater", new List<string>() { "zh-cn", "稍后提醒", "zh-tw", "稍後提醒", "en", "Remind me later" });
            dt.Add("S_Button_UpdateNow", new List<string>() { "zh-cn", "立即更新", "zh-tw", "立即更新", "en", "Update now" });
            dt.Add("S_Label_CurrentVersionIsLatest", new List<string>() { "zh-cn", "当前已是最新版本", "zh-tw", "當前已是最新版本", "en", "You have the latest version." });
            dt.Add("S_Title_ApplicationConnectionFailed", new List<string>() { "zh-cn", "连接失败", "zh-tw", "連接失敗", "en", "Connection Failed" });
            // The {0} hole appears in all three languages, so one argument fills it whichever
            // language is used with String.Format. With 12 as the argument, the English result
            // ends in "(feedback code:12)". A hole {1} added to any one language without a second
            // argument would make that formatting call throw FormatException.
            dt.Add("S_Label_ResultTip", new List<string>() { "zh-cn", "连接失败，赶快反馈给客服帮你找找原因吧（反馈代码{0}）", "zh-tw", "連接失敗，趕快反饋給客服幫你找找原因吧（反饋代碼{0}）", "en", "VPN disconnected, please quickly contact customer servise to provide feedbacck and they will help you find solutions.(feedback code:{0})" });
            dt.Add("S_Title_QuitLoginAndRelogin", new List<string>() { "zh-cn", "请退出登录的快帆号后重新进行登录。", "zh-tw", "請登出的快帆號後重新進行登入。", "en", "Login failed, please quit your account and relogin." });
            dt.Add("S_Title_StartWithoutNetwork", new List<string>() { "zh-cn", "没有网络", "zh-tw", "沒有網絡", "en", "Network failure" });
            dt.Add("S_Label_PleaseCheckYourNetwork", new List<string>() { "zh-cn", "没有可用网络，请检查后重试", "zh-tw", "沒有可用網絡，請檢查後重試", "en", "Network unavailable, please check your network and retry." });


            // The $(...) token here contains no braces, so it is not composite-format syntax.
            // String.Format passes it through unchanged, which means a value can replace it only
            // by plain string substitution on the returned text.
            dt.Add("S_Label_QQGroup", new List<string>() { "zh-cn", "QQ群: $(QQGROUP)", "zh-tw", "QQ群：$(QQGROUP)", "en", "QQ Group: $(QQGROUP)" });
            dt.Add("S_Label_SmartMode_Help_Tip_1", new List<string>() { "zh-cn", "开启智能模式下发现无法观看爱奇艺视频", "zh-tw", "開啟智慧模式下發現無法觀看愛奇藝視頻", "en", "Cannot watch iqiyi.com's videos with smart mode on" });
            dt.Add("S_Label_SmartMode_Help_Tip_2", new List<string>() { "zh-cn", "搜索爱奇艺域名", "zh-tw", "檢索愛奇藝域名", "en", "Check the domain name" });
            // The English texts of Tip_3 and Tip_4 form one sentence split across two keys: Tip_3
            // ends with "then press" and Tip_4 starts with "the 'Add' button". Shown separately or
            // in a different order, each half reads as an incomplete sentence. The numbers in the
            // key names only tell the keys apart and imply no order in the dictionary.
            dt.Add("S_Label_SmartMode_Help_Tip_3", new List<string>() { "zh-cn", "提取其中关键词“iqiyi.com”，填入输入框内，即", "zh-tw", "選取其中關鍵字“iqiyi”，填入輸入框內，即", "en", "Fill the keyword 'iqiyi' in, then press" });
            dt.Add("S_Label_SmartMode_Help_Tip_4", new List<string>() { "zh-cn", "可将爱奇艺APP及网页全部纳入加速范围", "zh-tw", "可將愛奇藝APP及網頁全部納入加速範圍", "en", "the 'Add' button, you can access them now!" });
            dt.Add("S_Label_SmartMode_Help_Tip_5", new List<string>() { "zh-cn", "（以上仅作示例，爱奇艺为已支持域名，无需手动添加）", "zh-tw", "（以上僅作示例，愛奇藝為已支持域名，無需手動添加）", "en", "(It is a sample above, iqiyi.com is already included now)" });
            dt.Add("S_Label_SmartMode_Help_Tip_6", new List<string>() { "zh-cn", "智能模式已支持国内98%以上的网页", "zh-tw", "智慧模式已支持國內98%以上的網頁", "en", "Smart mode already supports the top sites in China." });
            dt.Add("S_Label_SmartMode_Help_Tip_7", new List<string>() { "zh-cn", "推荐优先使用网页体验加速服务", "zh-tw", "推薦優先使用網頁體驗加速服務 ", "en", "The support for browsers are perfect." });
            dt.Add("S_Label_SmartMode_Help_Tip_8", new List<string>() { "zh-cn", "如遇到问题 可通过客服联系我们", "zh-tw", "如遇到問題可通過客服聯繫我們", "en", "You can contact the customer support for help." });
            // This text holds two different $(...) tokens. A substitution that handles only one of
            // them leaves the other on screen as literal characters. The zh-cn and zh-tw texts use
            // different colons before the second token, so a match on the surrounding characters
            // would behave differently per language.
            dt.Add("S_Label_SmartMode_Help_Tip_9", new List<string>() { "zh-cn", "客服QQ:$(QQ) 用户QQ群:$(QQGROUP)", "zh-tw", "客服QQ:$(QQ) 用戶QQ群：$(QQGROUP)", "en", "QQ: $(QQ)    QQ Group: $(QQGROUP)" });
            dt.Add("S_Label_SmartMode_Help_Tip_10", new List<string>() { "zh-cn", "", "zh-tw", "", "en", "" });
            dt.Add("S_Title_LogFail", new List<string>() { "zh-cn", "登录失败", "zh-tw", "登入失敗", "en", "Failed to login" });
            dt.Add("S_Title_LogNewbie", new List<string>() { "zh-cn", "新人奖励", "zh-tw", "新人獎勵", "en", "New User Reward" });
            dt.Add("S_Label_LogIne12Fail", new List<string>() { "zh-cn", "用户授权失败", "zh-tw", "用戶授權失敗", "en", "Failed to authority" });
            dt.Add("S_Label_LoginvpnFail", new List<string>() { "zh-cn", "用户登录失败", "zh-tw", "用戶登錄失敗", "en", "Failed to login" });
            dt.Add("S_Label_TitleLog", new List<string>() { "zh-cn", "登录", "zh-tw", "登入", "en", "Login" });
		    // The single {0} hole follows a colon in each language. Formatted with 1234, the
		    // English text ends in ":1234" and the Chinese texts end in "：1234", using the
		    // full-width colon that precedes the hole.
		    dt.Add("S_Label_TitleProfile", new List<string>() { "zh-cn", "快帆号：{0}", "zh-tw", "快帆號：{0}", "en", "Brirazo ID:{0}" });
            dt.Add("S_Label_UserIdWaterMark", new List<string>() { "zh-cn", "邮箱帐号", "zh-tw", "郵箱帳號", "en", "Your Email" });
            // The "6-50" range exists here only as wording, and this table enforces no length. The
            // same range is written into S_Label_PleaseInput6to50Password and into several S2_
            // password and email texts. Changing the allowed length therefore means editing each
            // of those strings separately.
            dt.Add("S_Label_UserPasswordWaterMark", new List<string>() { "zh-cn", "密码(6-50个字符)", "zh-tw", "密碼(6-50個字元)", "en", "Password(6-50 chars)" });
            dt.Add("S_Check_RememberPassword", new List<string>() { "zh-cn", "记住密码", "zh-tw", "記住密碼", "en", "Remember Password" });
            dt.Add("S_Label_PasswordForgotton", new List<string>() { "zh-cn", "忘记密码？", "zh-tw", "忘記密碼？", "en", "Forgot password" });
            dt.Add("S_Label_RegisterAccount", new List<string>() { "zh-cn", "注册账号", "zh-tw", "註冊帳號", "en", "Register" });
            dt.Add("S_Label_XAuthTip", new List<string>() { "zh-cn", "微信等第三方账号登录用户请使用扫码登录", "zh-tw", "微信等協力廠商帳號登入用戶請使用掃碼登入", "en", "Please use barcode scaning to using 3rd-party logging."});
            dt.Add("S_Label_PleaseInputOneEmail", new List<string>() { "zh-cn", "请输入邮箱账号", "zh-tw", "請輸入郵箱帳號", "en", "Please enter an Email." });
            dt.Add("S_Label_PleaseInputOnePassword", new List<string>() { "zh-cn", "请输入密码", "zh-tw", "請輸入密碼", "en", "Please enter a password." });
            dt.Add("S_Label_PleaseInput6to50Password", new List<string>() { "zh-cn", "请输入6-50个字符的密码", "zh-tw", "請輸入6-50個字符的密碼", "en", "Please enter a password of 6-50 chars." });
		    dt.Add("S_Label_LoginNameOrPasswordInvalid", new List<string>() { "zh-cn", "请输入正确的邮箱账号和密码", "zh-tw", "請輸入正確的郵箱帳號和密碼", "en", "Please check your email or password." });
		    dt.Add("S_Label_PleaseInputCorrectEmail", new List<string>() { "zh-cn", "请输入正确的邮箱账号", "zh-tw", "請輸入正確的郵箱帳號", "en", "Please enter a valid Email." });
		    dt.Add("S_Label_LoginNameNotRegistered", new List<string>() { "zh-cn", "这个邮箱还没有注册快帆呦", "zh-tw", "這個郵箱還沒有註冊快帆呦", "en", "This email has not been registered." });
		    dt.Add("S_Label_LoginPasswordWrong", new List<string>() { "zh-cn", "您输入的密码不正确", "zh-tw", "您輸入的密碼不正確", "en", "The password is incorrect." });
		    dt.Add("S_Label_IsLogining", new List<string>() { "zh-cn", "登录中...", "zh-tw", "登入中…", "en", "logining..." });

		    dt.Add("S_Label_OperationOnMobile", new List<string>() { "zh-cn", "您可购买或兑换VIP", "zh-tw", "您可購買或兌換VIP", "en", "You can register a VIP on a mobile-phone." });
		    dt.Add("S_Label_VipTip1", new List<string>() { "zh-cn", "专享优质线路", "zh-tw", "專享優質線路", "en", "High quality" });
		    dt.Add("S_Label_VipTip2", new List<string>() { "zh-cn", "精选高速线路", "zh-tw", "精選高速線路", "en", "Lightning" });
		    dt.Add("S_Label_VipTip3", new List<string>() { "zh-cn", "优先直连国内", "zh-tw", "優先直連國內", "en", "Jump in China" });
		    dt.Add("S_Label_VipTip4", new List<string>() { "zh-cn", "独享海外节点", "zh-tw", "獨享海外節點", "en", "Local Access" });
		    dt.Add("S_Label_YouAreNotVip", new List<string>() { "zh-cn", "您未开通VIP", "zh-tw", "您未開通VIP", "en", "Not a vip yet" });
		    // This entry has five holes. {0} to {2} carry no format, while {3:00} and {4:00} use
		    // the custom "00" format, which pads an integer to at least two digits. With the
		    // arguments 5, 6, 7, 8, 9 the English text formats as "Expire On:5-6-7 08:09". The
		    // holes appear in the same order in all three languages.
		    dt.Add("S_Format_VipExpire", new List<string>() { "zh-cn", "VIP到期时间：{0}-{1}-{2} {3:00}:{4:00}", "zh-tw", "VIP到期時間：{0}-{1}-{2} {3:00}:{4:00}", "en", "Expire On:{0}-{1}-{2} {3:00}:{4:00}" });
		    // Here {1:00} and {2:00} are padded while {0} is not. With the arguments 12, 3, 4 the
		    // zh-cn text formats as "12-03-04 到期". The Chinese texts put the holes before their
		    // suffix and the English text puts them after its prefix. The holes are numbered, so
		    // this needs no reordering of the arguments.
		    dt.Add("S_Format_VipExpireDate", new List<string>() { "zh-cn", "{0}-{1:00}-{2:00} 到期", "zh-tw", "{0}-{1:00}-{2:00} 到期", "en", "Expire On:{0}-{1:00}-{2:00}" });
		    dt.Add("S_Menu_MyCoupon", new List<string>() { "zh-cn", "我的卡券", "zh-tw", "我的卡券", "en", "My Coupons" });
            dt.Add("S_Menu_ChangeEmail", new List<string>() { "zh-cn", "更改绑定邮箱", "zh-tw", "更改綁定郵箱", "en", "Change Email" });
		    dt.Add("S_Menu_ChangePassword", new List<string>() { "zh-cn", "修改密码", "zh-tw", "修改密碼", "en", "Change password" });
		    dt.Add("S_Menu_Logout", new List<string>() { "zh-cn", "退出登录", "zh-tw", "登出", "en", "Log out" });
		    // All three texts end in a colon with nothing after it. Whatever should follow the
		    // colon is not part of this entry.
		    dt.Add("S_Label_OperationOnMobilePhone", new List<string>() { "zh-cn", "当前版本暂不支持该操作，如有需要请到手机端完成操作，官网下载：", "zh-tw", "當前版本暫不支持該操作，如有需要請到手機端完成操作，官网下载：", "en", "This operation is not supported by current version. Please do it on a mobile phone.Official Website:" });
		    dt.Add("S_Title_Note", new List<string>() { "zh-cn", "提示", "zh-tw", "提示", "en", "Note" });
		    dt.Add("S_Label_GotoRegisterVip", new List<string>() { "zh-cn", "您还不是VIP，赶快去购买或兑换吧", "zh-tw", "您還不是VIP，趕快去購買或兌換吧", "en", "You are not a VIP, register on a mobile phone now." });
		    dt.Add("S_Label_TokenNotExist", new List<string>() { "zh-cn", "登录信息失效咯，请重新登录帐号吧", "zh-tw", "登入資訊失效咯，請重新登錄帳號吧", "en", "Login info expired, please login again." });
		    dt.Add("S_Label_TokenError", new List<string>() { "zh-cn", "登录信息出错咯，请重新登录帐号吧", "zh-tw", "登入資訊出錯咯，請重新登錄帳號吧", "en", "Login info error, please login again." });
		    dt.Add("S_Label_ProxyNodeError", new List<string>() { "zh-cn", "该线路正在修复，请手动选择其他线路使用吧~", "zh-tw", "該線路正在修復，請手動選擇其他線路使用吧~", "en", "This line is under maintenance, please select another one manually." });
		    dt.Add("S_Label_NoCommunicationError", new List<string>() { "zh-cn", "该线路网络异常，请手动选择其他线路使用吧~", "zh-tw", "該線路網絡異常，請手動選擇其他線路使用吧~", "en", "This line is unreachable, please select another one manually." });
		    dt.Add("S_Title_OfflineNote", new List<string>() { "zh-cn", "下线通知", "zh-tw", "下線通知", "en", "Offline Notification" });
		    dt.Add("S_Button_Close", new List<string>() { "zh-cn", "关闭", "zh-tw", "关闭", "en", "Close" });
		    dt.Add("S_Button_Relogin", new List<string>() { "zh-cn", "重新登录", "zh-tw", "重新登錄", "en", "Re-login" });
            dt.Add("S_Label_UnableToModifyRegistry", new List<string>() { "zh-cn", "无法修改注册表，如果您使用了安全软件，请允许执行此操作。", "zh-tw", "無法修改註冊表，如果您使用了安全軟件，請允許執行此操作。", "en", "Failed to modify the registry. If an anti-virus software is running, please let it allow brirazo's operation." });



            // The app-list texts that follow are separate keys, even where two of them share
            // wording. S_Label_RunAppTip1 and S_Label_RunFromTheList below have identical Chinese
            // texts but different English ones.
            dt.Add("S_Button_MyApps", new List<string>() { "zh-cn", "启动应用", "zh-tw", "啟動應用", "en", "My Apps" });
            dt.Add("S_Button_RecentApps", new List<string>() { "zh-cn", "最近使用", "zh-tw", "最近使用", "en", "Recently" });
            dt.Add("S_Label_AppsHowTo", new List<string>() { "zh-cn", "从这里启动的应用可以加速，将应用程序拖放到下面框中。", "zh-tw", "從這裡啟動的應用可以加速，將應用程序拖放到下框中。", "en", "If you want to accerate an app, drag it to below and start from here." });
            dt.Add("S_Label_RunApp", new List<string>() { "zh-cn", "启动", "zh-tw", "啟動", "en", "Run" });
		    // The Chinese and English texts end in a trailing space that belongs to the stored
		    // value. If an app name is appended directly, that space is all that separates it from
		    // the words before it.
		    dt.Add("S_Label_StartAppNow", new List<string>() { "zh-cn", "是否现在就启动 ", "zh-tw", "是否現在就啟動 ", "en", "Would you like to start " });
		    dt.Add("S_Label_WaitingForTunnel", new List<string>() { "zh-cn", "等待加速开启成功", "zh-tw", "等待加速開啟成功", "en", "Waiting for tunnel connected" });
		    dt.Add("S_Label_HowToDragApp", new List<string>() { "zh-cn", "把需要代理的应用拖放进来", "zh-tw", "把需要代理的應用拖放進來", "en", "Drag the app here to use the proxy" });
		    dt.Add("S_Label_NoRecentApp", new List<string>() { "zh-cn", "还没有启动过应用", "zh-tw", "還沒有啟動過應用", "en", "No app started" });
		    dt.Add("S_Menu_DeleteApp", new List<string>() { "zh-cn", "从列表中删除", "zh-tw", "從清單中删除", "en", "Remove" });
		    dt.Add("S_Label_QuitStartedApp", new List<string>() { "zh-cn", "(某些应用会自动关闭之前窗口)", "zh-tw", "(某些應用會自動關閉之前視窗)", "en", "(Some app will close former windows)" });
		    // The text is the same in all three languages. Each language still needs its own code
		    // and text elements, because the list pairs a code with its text by position.
		    dt.Add("S_Label_Copyright", new List<string>() { "zh-cn", "Copyright (C) Brirazo, All Rights Reserved.", "zh-tw", "Copyright (C) Brirazo, All Rights Reserved.", "en", "Copyright (C) Brirazo, All Rights Reserved." });



		    dt.Add("S_Label_MyVIP", new List<string>() { "zh-cn", "我的VIP", "zh-tw", "我的VIP", "en", "My VIP" });
		    // The percent signs are literal text. Composite formatting gives "%" no special
		    // meaning outside a hole, so this entry needs no escaping even if it passes through
		    // String.Format.
		    dt.Add("S_Label_VIPBonus", new List<string>() { "zh-cn", "专享100+不限速专线 网速最高提升100%", "zh-tw", "專享100+不限速專線網速最高提升100%", "en", "100+ VIP lines, up to 100% speed promotion" });
		    dt.Add("S_Label_ChooseProxyMode", new List<string>() { "zh-cn", "选择加速模式", "zh-tw", "選擇加速模式", "en", "Choose Vpn Mode" });
		    dt.Add("S_Label_RunAppMode", new List<string>() { "zh-cn", "指定应用加速模式（推荐）", "zh-tw", "指定應用加速模式（推薦）", "en", "Per App Mode" });
		    dt.Add("S_Label_BrowserSmartMode", new List<string>() { "zh-cn", "浏览器-智能模式", "zh-tw", "瀏覽器-智慧模式", "en", "Browser-Smart Mode" });
		    dt.Add("S_Label_BrowserGlobalMode", new List<string>() { "zh-cn", "浏览器-全局模式", "zh-tw", "瀏覽器-全域模式", "en", "Browser-Global Mode" });
		    dt.Add("S_Label_OverseasLineNotAllowed", new List<string>() { "zh-cn", "海外线路无法使用此模式", "zh-tw", "海外線路無法使用此模式", "en", "Not allowed for overseas lines" });
		    dt.Add("S_Label_RunAppModeTip", new List<string>() { "zh-cn", "对加速列表中的应用跳转到目标线路使用", "zh-tw", "對加速清單中的應用跳轉到目標線路使用", "en", "Apps started from the list will be proxied" });
		    dt.Add("S_Label_BrowserSmartModeTip", new List<string>() { "zh-cn", "仅在浏览器中对中国区网页跳转回中国访问", "zh-tw", "僅在瀏覽器中對中國區網頁跳轉回中國訪問", "en", "Only proxy the websites in China" });
		    dt.Add("S_Label_BrowserGlobalModeTip", new List<string>() { "zh-cn", "仅在浏览器中对全部网页跳转回中国访问", "zh-tw", "仅在浏览器中对全部网页跳转回中国访问", "en", "Proxy all the websites" });
		    dt.Add("S_Label_GlobalModeTip", new List<string>() { "zh-cn", "若选择中国线路，将无法使用 Google、Facebook 等", "zh-tw", "若選擇中國線路，將無法使用Google、Facebook等", "en", "In global-mode, the google, facebook etc can not be reached." });
		    dt.Add("S_Label_HowToAddApp", new List<string>() { "zh-cn", "如何添加应用？", "zh-tw", "如何添加應用？", "en", "How to add an app?" });
		    // The English texts of RunAppTip1 and RunAppTip2 form one sentence split across the
		    // two keys. Tip1 ends in "you " with a trailing space and Tip2 starts in lowercase, so
		    // the pair reads correctly only when the two are joined in that order.
		    dt.Add("S_Label_RunAppTip1", new List<string>() { "zh-cn", "使用快帆加速需要在以上列表中启动待加速应用", "zh-tw", "使用快帆加速需要在以上清單中啟動待加速應用", "en", "Please run the apps from the list above, you "});
		    dt.Add("S_Label_RunAppTip2", new List<string>() { "zh-cn", "已启动的待加速应用请先完全退出后再在此处启动", "zh-tw", "已啟動的待加速應用請先完全退出後再在此處啟動", "en", "may need to quit an app if it is already running." });
		    dt.Add("S_Label_WfpRunAppTip1", new List<string>() { "zh-cn", "快帆外启动的应用也可以控制是否使用代理", "zh-tw", "快帆外啟動的應用也可以控制是否使用代理", "en", "Application not started from here can also be controlled." });
		    dt.Add("S_Label_WfpRunAppTip2", new List<string>() { "zh-cn", "完全支持中文应用和UWP应用", "zh-tw", "完全支援中文應用和UWP應用", "en", "Support multi-language in the application's path and name." });
		    dt.Add("S_Label_WfpBrowserSmartMode", new List<string>() { "zh-cn", "应用智能模式(推荐)", "zh-tw", "應用智慧模式(推薦)", "en", "Smart Mode" });
		    dt.Add("S_Label_WfpRunAppMode", new List<string>() { "zh-cn", "应用自动加速模式", "zh-tw", "應用自動加速模式", "en", "Per App Mode" });
		    dt.Add("S_Label_WfpBrowserGlobalMode", new List<string>() { "zh-cn", "全局模式", "zh-tw", "全域模式", "en", "Global Mode" });
		    dt.Add("S_Label_WfpSockscapMode", new List<string>() { "zh-cn", "应用手动加速模式（兼容YY）", "zh-tw", "應用手動加速模式（相容YY）", "en", "Manually Mode(YY compitable)" });
		    dt.Add("S_Label_WfpRunAppModeTip", new List<string>() { "zh-cn", "应用启动后将自动加速到中国线路使用", "zh-tw", "“應用啟動後將自動加速到中國線路使用", "en", "Apps in the list will be proxied" });
		    dt.Add("S_Label_WfpBrowserSmartModeTip", new List<string>() { "zh-cn", "自动对国内APP及网页加速到中国线路使用", "zh-tw", "自動對國內APP及網頁加速到中國線路使用", "en", "Only proxy the websites & Apps in China" });
		    dt.Add("S_Label_WfpBrowserGlobalModeTip", new List<string>() { "zh-cn", "所有网络数据都将加速到中国线路使用(Facebook及Google除外)", "zh-tw", "所有網路資料都將加速到中國線路使用(Facebook及Google除外)", "en", "Proxy all the websites" });
		    dt.Add("S_Label_WfpSockscapModeTip", new List<string>() { "zh-cn", "应用启动后将自动加速到中国线路使用，但需手动启动应用", "zh-tw", "應用啟動後將自動加速到中國線路使用，但需手動啟動應用", "en", "Manually start the app" });
		    dt.Add("S_Label_WfpGlobalModeTip", new List<string>() { "zh-cn", "全局模式将会导致Facebook、Google等海外服务无法使用~", "zh-tw", "全域模式將會導致Facebook、Google等海外服務無法使用~", "en", "In global-mode, the google, facebook etc can not be reached."});
		    dt.Add("S_Label_DragAppIn", new List<string>() { "zh-cn", "将需要加速的应用拖进来即可", "zh-tw", "將需要加速的應用拖進來即可", "en", "Drag the apps in and start"});
		    dt.Add("S_Label_RunFromTheList", new List<string>() { "zh-cn", "使用快帆加速需要在以上列表中启动待加速应用", "zh-tw", "使用快帆加速需要在以上清單中啟動待加速應用", "en", "Start the apps from the list for proxy" });
		    dt.Add("S_Label_QuitRunningApps", new List<string>() { "zh-cn", "已启动的待加速应用请先完全退出后再在此处启动", "zh-tw", "已啟動的待加速應用請先完全退出後再在此處啟動", "en", "Quit the app if it is running." });
		    dt.Add("S_Label_WfpRunFromTheList", new List<string>() { "zh-cn", "快帆外启动的应用也可以控制是否使用代理", "zh-tw", "快帆外啟動的應用也可以控制是否使用代理", "en", "Application not started from here can also be controlled.y" });
		    dt.Add("S_Label_WfpQuitRunningApps", new List<string>() { "zh-cn", "完全支持中文应用和UWP应用", "zh-tw", "完全支援中文應用和UWP應用", "en", "Support multi-language in the application's path and name." });
		    dt.Add("S_Label_BrirazoClient", new List<string>() { "zh-cn", "快帆客户端", "zh-tw", "快帆用戶端", "en", "Brirazo Client" });
		    dt.Add("S_Label_LaunchingApp", new List<string>() { "zh-cn", "正在开启应用", "zh-tw", "正在開啟應用", "en", "Launching the application" });
		    dt.Add("S_Label_NoChinesePath", new List<string>() { "zh-cn", "您正在添加的程序的安装路径包含中文，请卸载重装，并确保安装路径中不包含中文。", "zh-tw", "您正在添加的程式的安裝路徑包含中文，請卸載重裝，並確保安裝路徑中不包含中文。", "en", "The installation path of the program includes Chinese, please check the installation path or shortcut path of the program." });
		    // The Chinese texts hold two holes, {0} and {1}, while the English text has none.
		    // String.Format ignores arguments that its format never references, so a call with two
		    // arguments succeeds in all three languages, and the English result simply leaves both
		    // values out.
		    dt.Add("S_Label_NoChinesePath_2", new List<string>() { "zh-cn", "您添加的 {0} 的安装路径 {1} 中包含中文，请卸载程序后重新安装，确保安装路径中不包含中文。", "zh-tw", "您添加的 {0} 的安裝路徑 {1} 中包含中文，請卸載程式後重新安裝，確保安裝路徑中不包含中文。", "en", "The installation path of the program includes Chinese, please check the installation path or shortcut path of the program."});



		    // This label ends in a colon in each language. The entry on the next line holds the
		    // same text under all three codes.
		    dt.Add("S_Label_OfficialSite", new List<string>() { "zh-cn", "快帆官网：", "zh-tw", "快帆官網：", "en", "OfficialSite:" });
		    dt.Add("S_Label_WebSite", new List<string>() { "zh-cn", "https://www.vpn-client.example", "zh-tw", "https://www.vpn-client.example", "en", "https://www.vpn-client.example" });
		    dt.Add("S_Label_FreeZone", new List<string>() { "zh-cn", "免费专区", "zh-tw", "免費專區", "en", "Free Lines" });
		    dt.Add("S_Label_VipZone", new List<string>() { "zh-cn", "VIP专区", "zh-tw", "VIP專區", "en", "VIP Lines" });
		    dt.Add("S_Label_FreeTrialLine", new List<string>() { "zh-cn", "免费线路", "zh-tw", "免費線路", "en", "Free Lines" });
		    dt.Add("S_Label_AutoSelectFastestLine", new List<string>() { "zh-cn", "自动选路", "zh-tw", "自動選路", "en", "AutoLine" });
		    dt.Add("S_Label_MyCoupon", new List<string>() { "zh-cn", "我的卡券", "zh-tw", "我的卡券", "en", "My Coupons" });
		    dt.Add("S_Label_RedeemCoupon", new List<string>() { "zh-cn", "兑换券", "zh-tw", "兌換券", "en", "Redeem" });
		    dt.Add("S_Label_DiscountCoupon", new List<string>() { "zh-cn", "优惠券", "zh-tw", "優惠券", "en", "Discount" });
		    dt.Add("S_Label_WaitCouponList", new List<string>() { "zh-cn", "获取卡券中...", "zh-tw", "獲取卡券中…", "en", "Getting Coupons..." });
		    dt.Add("S_Label_NoCouponTip", new List<string>() { "zh-cn", "客官，这里没有卡券哦。", "zh-tw", "客官，這裡沒有卡券哦。", "en", "No Coupon now" });
		    dt.Add("S_Label_ExpireAfter", new List<string>() { "zh-cn", "有效期至：{0}", "zh-tw", "有效期至：{0}", "en", "Expire On:{0}" });
		    dt.Add("S_Label_CouponDetail", new List<string>() { "zh-cn", "查看详情", "zh-tw", "查看詳情", "en", "Details" });
		    dt.Add("S_Label_CouponGiveGift", new List<string>() { "zh-cn", "赠送好友", "zh-tw", "贈送好友", "en", "As Gift" });
		    dt.Add("S_Label_CouponUseNow", new List<string>() { "zh-cn", "立刻使用", "zh-tw", "立刻使用", "en", "Use Now" });
		    // These unit words are single forms. The English ones are singular ("Year", "Hour",
		    // "Min"), and the table holds no plural variants, so any counting or pluralising
		    // happens outside these entries.
		    dt.Add("S_Label_UnitYear", new List<string>() { "zh-cn", "年", "zh-tw", "年", "en", "Year" });
		    dt.Add("S_Label_UnitMonth", new List<string>() { "zh-cn", "月", "zh-tw", "月", "en", "Month" });
		    dt.Add("S_Label_UnitDay", new List<string>() { "zh-cn", "天", "zh-tw", "天", "en", "Day" });
		    dt.Add("S_Label_UnitHour", new List<string>() { "zh-cn", "小时", "zh-tw", "小時", "en", "Hour" });
		    dt.Add("S_Label_UnitMinute", new List<string>() { "zh-cn", "分", "zh-tw", "分", "en", "Min" });
		    dt.Add("S_Label_UnitSecond", new List<string>() { "zh-cn", "秒", "zh-tw", "秒", "en", "Sec" });
		    dt.Add("S_Label_NoCondition", new List<string>() { "zh-cn", "无门槛", "zh-tw", "無門檻", "en", "" });
		    // The {0} hole takes an amount. The Chinese texts put "RMB" before it, while the
		    // English text uses the full-width ￥ sign. With 30 as the argument, zh-cn gives
		    // "满RMB30可用" and en gives "For ￥30".
		    dt.Add("S_Label_FeeEnough", new List<string>() { "zh-cn", "满RMB{0}可用", "zh-tw", "滿RMB{0}可用", "en", "For ￥{0}" });
		    dt.Add("S_Label_ReducePrice", new List<string>() { "zh-cn", "立减RMB{0}", "zh-tw", "立减RMB{0}", "en", "￥{0}Discount" });
		    dt.Add("S_Label_GiveGift", new List<string>() { "zh-cn", "赠送", "zh-tw", "贈送", "en", "Give Gift" });
		    dt.Add("S_Label_GiveCouponTargetTip", new List<string>() { "zh-cn", "请输入对方快帆号或已注册的邮箱号完成赠送，赠送不可撤回", "zh-tw", "請輸入對方快帆號或已注册的郵箱號完成贈送，贈送不可撤回", "en", "Enter the Email of your friend." });
		    dt.Add("S_Label_CouponEmail", new List<string>() { "zh-cn", "请输入对方快帆号或已注册的邮箱号", "zh-tw", "請輸入對方快帆號或已註冊的郵箱號", "en", "Friend's Email or ID" });
		    dt.Add("S_Label_ConfirmGiveCoupon", new List<string>() { "zh-cn", "确认赠送", "zh-tw", "確認贈送", "en", "Give it!" });
		    dt.Add("S_Label_GivingCoupon", new List<string>() { "zh-cn", "赠送中", "zh-tw", "贈送中", "en", "Giving..." });
		    dt.Add("S_Label_GiftTargetNotNull", new List<string>() { "zh-cn", "请输入对方账号邮箱", "zh-tw", "請輸入對方帳號郵箱", "en", "Please enter the Email" });
		    dt.Add("S_Label_TargetNotAUser", new List<string>() { "zh-cn", "您输入的帐号还不是快帆用户哟", "zh-tw", "您輸入的帳號還不是快帆用戶喲", "en", "The Email doesn't belong to a user." });
		    dt.Add("S_Label_GiftTargetIsYourself", new List<string>() { "zh-cn", "客官您输入的是自己的账号哟", "zh-tw", "客官您輸入的是自己的帳號喲", "en", "Please don't input your own Email." });
		    dt.Add("S_Label_GiveSucceed", new List<string>() { "zh-cn", "赠送成功", "zh-tw", "贈送成功", "en", "The gift was given!" });
		    // The {0} hole sits inside the 【】 corner brackets in the Chinese texts and stands bare
		    // in the English one. Those brackets are ordinary characters, not braces, so they need
		    // no escaping for String.Format.
		    dt.Add("S_Label_ConfirmToUseCoupon", new List<string>() { "zh-cn", "客官，确认要使用【{0}】吗？", "zh-tw", "客官，確認要使用【{0}】嗎？", "en", "Use the {0} right now?" });
		    dt.Add("S_Label_UseCouponNow", new List<string>() { "zh-cn", "立即使用", "zh-tw", "立即使用", "en", "Now" });
		    dt.Add("S_Label_UseCouponLater", new List<string>() { "zh-cn", "以后再用", "zh-tw", "以後再用", "en", "Later" });
		    dt.Add("S_Label_UseCouponFailed", new List<string>() { "zh-cn", "卡券使用失败", "zh-tw", "卡券使用失敗", "en", "Failed to use the coupon" });
		    dt.Add("S_Label_UseCouponSucceed", new List<string>() { "zh-cn", "卡券使用成功", "zh-tw", "卡券使用成功", "en", "The coupon used." });
		    dt.Add("S_Label_ProxyForChina", new List<string>() { "zh-cn", "访问中国", "zh-tw", "訪問中國", "en", "Lines for China" });
		    dt.Add("S_Label_VipNoUserBanner", new List<string>() { "zh-cn", "免费线路不够用？注册即送VIP", "zh-tw", "免費線路不够用？注册即送VIP", "en", "Register to use VIP lines" });
		    dt.Add("S_Label_VipRegisterButton", new List<string>() { "zh-cn", "立即注册", "zh-tw", "立即注册", "en", "Register" });
		    dt.Add("S_Label_VipBecomeVip", new List<string>() { "zh-cn", "开通会员立享100+专属路线", "zh-tw", "開通會員立享100+專屬路線", "en", "100+ VIP lines waiting for you." });
		    dt.Add("S_Label_VipDetailLines", new List<string>() { "zh-cn", "100+专属线路", "zh-tw", "100+專屬線路", "en", "100+Vip Lines" });
		    dt.Add("S_Label_VipDetailUnlimited", new List<string>() { "zh-cn", "不限速防拥挤", "zh-tw", "不限速防擁擠", "en", "Unlimitation" });
		    dt.Add("S_Label_VipDetailSpeed", new List<string>() { "zh-cn", "网速最高提升100%", "zh-tw", "網速最高提升100%", "en", "Bandwidth doubled" });
		    dt.Add("S_Label_VipDetailDevice", new List<string>() { "zh-cn", "3设备同时在线", "zh-tw", "3設備同時線上", "en", "3 Devices" });
		    dt.Add("S_Label_VipDiscountTip", new List<string>() { "zh-cn", "优惠", "zh-tw", "優惠", "en", "Discount" });
		    dt.Add("S_Label_VipDontUseCoupon", new List<string>() { "zh-cn", "暂不使用优惠券", "zh-tw", "暫不使用優惠券", "en", "Don't use coupon" });
		    dt.Add("S_Label_VipDurationTip", new List<string>() { "zh-cn", "VIP剩余时长:", "zh-tw", "VIP剩餘時長:", "en", "VIP Duration:" });
		    dt.Add("S_Label_VipExpireTip", new List<string>() { "zh-cn", "到期时间", "zh-tw", "到期時間", "en", "Expire on" });
		    dt.Add("S_Label_VipBarcodePay", new List<string>() { "zh-cn", "扫码支付", "zh-tw", "掃碼支付", "en", "Barcode" });
		    dt.Add("S_Label_VipCreditCardPay", new List<string>() { "zh-cn", "信用卡支付", "zh-tw", "信用卡支付", "en", "CreditCard" });
		    dt.Add("S_Label_VipMorePay", new List<string>() { "zh-cn", "更多", "zh-tw", "更多", "en", "More" });
		    dt.Add("S_Label_Wechat", new List<string>() { "zh-cn", "微信", "zh-tw", "微信", "en", "Wechat" });
		    dt.Add("S_Label_Alipay", new List<string>() { "zh-cn", "支付宝", "zh-tw", "支付寶", "en", "Alipay" });
		    dt.Add("S_Label_PleaseSelectPay", new List<string>() { "zh-cn", "请选择支付方式", "zh-tw", "請選擇支付方式", "en", "Select pay" });
		    dt.Add("S_Label_PleaseSelectRefresh", new List<string>() { "zh-cn", "请点击刷新", "zh-tw", "請點擊重繪", "en", "To login" });
		    dt.Add("S_Label_PayWithWechatApp", new List<string>() { "zh-cn", "请使用微信APP扫码完成支付", "zh-tw", "請使用微信APP掃碼完成支付", "en", "Scan with Wechat APP" });
		    dt.Add("S_Label_PayWithAlipayApp", new List<string>() { "zh-cn", "请使用支付宝APP扫码完成支付", "zh-tw", "請使用支付寶APP掃碼完成支付", "en", "Scan with Alipay APP" });
		    dt.Add("S_Label_CreditCardNumberTip", new List<string>() { "zh-cn", "信用卡号", "zh-tw", "信用卡號", "en", "Card NO." });
		    dt.Add("S_Label_CreditCardExpiration", new List<string>() { "zh-cn", "信用卡有效期", "zh-tw", "信用卡有效期", "en", "Expiration" });
		    dt.Add("S_Label_CreditCardCVV", new List<string>() { "zh-cn", "CVV安全码", "zh-tw", "CVV安全碼", "en", "CVV" });
		    dt.Add("S_Label_CommitBuyText", new List<string>() { "zh-cn", "提交订单", "zh-tw", "提交訂單", "en", "Commit" });
		    dt.Add("S_Label_ConfirmBuyText", new List<string>() { "zh-cn", "确认支付", "zh-tw", "確認支付", "en", "Confirm" });
		    // The three currency entries from here on hold the same text in every language. The ￥
		    // here is the full-width yen sign, which in an ordinal string comparison is a
		    // different character from the half-width ¥.
		    dt.Add("S_Label_FinalPriceUnit", new List<string>() { "zh-cn", "￥", "zh-tw", "￥", "en", "￥" });
		    dt.Add("S_Label_DollarPriceUnit", new List<string>() { "zh-cn", "USD", "zh-tw", "USD", "en", "USD" });
		    dt.Add("S_Label_RmbPriceUnit", new List<string>() { "zh-cn", "RMB", "zh-tw", "RMB", "en", "RMB" });
		    dt.Add("S_Label_FinalPriceTip", new List<string>() { "zh-cn", "总计：", "zh-tw", "總計：", "en", "Final Price:" });
		    dt.Add("S_Label_DiscountPriceTip", new List<string>() { "zh-cn", "已优惠：", "zh-tw", "已優惠：", "en", "Discount:" });
		    dt.Add("S_Label_OriginalPriceTip", new List<string>() { "zh-cn", "原价：", "zh-tw", "原價：", "en", "Original:" });
		    // The digit counts in this message and in S_Label_CardCVVIsNotCorrect are only
		    // wording. This table checks no card number or code length, so any change to those
		    // lengths also means editing both texts.
		    dt.Add("S_Label_CardNumberIsNotCorrect", new List<string>() { "zh-cn", "请输入16位信用卡号码", "zh-tw", "請輸入16比特信用卡號碼", "en", "Card number is not correct" });
		    dt.Add("S_Label_SelectExpirationMonth", new List<string>() { "zh-cn", "请选择有效期月份", "zh-tw", "請選擇有效期月份", "en", "Select expiration month" });
		    dt.Add("S_Label_SelectExpirationYear", new List<string>() { "zh-cn", "请选择有效期年份", "zh-tw", "請選擇有效期年份", "en", "Select expiration year" });
		    dt.Add("S_Label_CardCVVIsNotCorrect", new List<string>() { "zh-cn", "请输入3位CVV安全码", "zh-tw", "請輸入3位CVV安全碼", "en", "CVV code is not correct" });
		    dt.Add("S_Label_PayInProcess", new List<string>() { "zh-cn", "支付处理中……", "zh-tw", "支付處理中……", "en", "Pay in process..." });
		    dt.Add("S_Label_MorePay", new List<string>() { "zh-cn", "等更多支付方式→", "zh-tw", "等更多支付方式→", "en", "More ways to pay" });
		    dt.Add("S_Label_PaySuccess", new List<string>() { "zh-cn", "支付成功", "zh-tw", "", "en", "" });
		    dt.Add("S_Label_PayAndEnjoy", new List<string>() { "zh-cn", "快去体验VIP线路吧", "zh-tw", "", "en", "" });
		    dt.Add("S_Label_NoValidVipType", new List<string>() { "zh-cn", "未选择可用VIP套餐", "zh-tw", "未選擇可用VIP套餐", "en", "Please choose a VIP package" });
		    dt.Add("S_Label_CreditCardSystemBusy", new List<string>() { "zh-cn", "系统繁忙，请稍后再试。", "zh-tw", "系統繁忙，請稍後再試。", "en", "System busy, try again later." });
		    dt.Add("S_Label_InvalidCardNumber", new List<string>() { "zh-cn", "无效的卡号", "zh-tw", "無效的卡號", "en", "Invalid Card Number" });
		    dt.Add("S_Label_CreditCardValidationFailed", new List<string>() { "zh-cn", "信用卡校验失败", "zh-tw", "信用卡校驗失敗", "en", "Purchase failed." });
		    dt.Add("S_Label_TitleBarcodeLogin", new List<string>() { "zh-cn", "扫码登录", "zh-tw", "掃碼登入", "en", "Login with Barcode" });
		    dt.Add("S_Label_PhoneScanTip", new List<string>() { "zh-cn", "打开快帆手机APP扫描二维码登录", "zh-tw", "打開快帆手機APP掃描二維碼登入", "en", "Scan with the APP on phone" });
		    dt.Add("S_Label_ChangeToAccountLogin", new List<string>() { "zh-cn", "账号密码登录", "zh-tw", "帳號密碼登入", "en", "Login With Password" });
		    dt.Add("S_Label_LoginOKText", new List<string>() { "zh-cn", "登录成功", "zh-tw", "登入成功", "en", "Login OK" });
		    dt.Add("S_Label_LoginFailedText", new List<string>() { "zh-cn", "登录失败", "zh-tw", "登入失敗", "en", "Login Failed" });
		    dt.Add("S_Label_CheckNetworkForBarcode", new List<string>() { "zh-cn", "当前网络质量不好请检测网络设置", "zh-tw", "當前網絡質量不好請檢測網絡設定", "en", "Please check network" });
		    dt.Add("S_Label_BarcodeExpired", new List<string>() { "zh-cn", "二维码已失效", "zh-tw", "二維碼已失效", "en", "Barcode expired" });
		    dt.Add("S_Label_ClickToRefresh", new List<string>() { "zh-cn", "点击刷新", "zh-tw", "點擊重繪", "en", "Refresh" });
		    dt.Add("S_Label_NotInstalled", new List<string>() { "zh-cn", "未安装", "zh-tw", "未安裝", "en", "N/A" });
		    dt.Add("S_Label_OwnDevMode1", new List<string>() { "zh-cn", "加速模式一", "zh-tw", "加速模式一", "en", "Mode 1" });
		    dt.Add("S_Label_OwnDevMode2", new List<string>() { "zh-cn", "加速模式二", "zh-tw", "加速模式二", "en", "Mode 2" });
		    dt.Add("S_Label_OwnDevMode3", new List<string>() { "zh-cn", "加速模式三", "zh-tw", "加速模式三", "en", "Mode 3" });
		    dt.Add("S_Label_Refresh", new List<string>() { "zh-cn", "刷新", "zh-tw", "重新加載", "en", "Refresh" });
		    dt.Add("S_Label_EnabledApps", new List<string>() { "zh-cn", "已加速应用", "zh-tw", "已加速應用", "en", "Accelerated Apps" });
		    dt.Add("S_Label_DisabledApps", new List<string>() { "zh-cn", "未加速应用", "zh-tw", "未加速應用", "en", "Bypassed Apps" });
		    dt.Add("S_Label_DriverNotStarted", new List<string>() { "zh-cn", "未能自动加速，已切换到【应用手动加速模式】，您可在右侧手动增加并启动需要加速的应用。", "zh-tw", "未能自動加速，已切換到【應用手動加速模式】，您可在右側手動新增並啟動需要加速的應用", "en", "Failed to accelerate automatically. It has been switched to apply manual acceleration mode. You can manually add and start the application to be accelerated on the right side." });
		    // This text and the next one end in " / ", a slash with a space on each side, which
		    // belongs to the stored string. Appending "X" to the English text gives "Started / X".
		    dt.Add("S_Label_DriverStatusStarted", new List<string>() { "zh-cn", "启动 / ", "zh-tw", "啟動 / ", "en", "Started / " });
		    dt.Add("S_Label_DriverStatusNotStarted", new List<string>() { "zh-cn", "未启动 / ", "zh-tw", "未啟動 / ", "en", "Stopped / " });
		    dt.Add("S_Label_RestartByAdmin", new List<string>() { "zh-cn", "请退出快帆，然后用管理员身份启动快帆，再启动连接", "zh-tw", "請退出快帆，然後用管理員身份啟動快帆，再啟動連接", "en", "Please quit and restart as administrator." });
		    dt.Add("S_Label_SockscapNoQuit", new List<string>() { "zh-cn", "反复启动APP情况下请不要退出快帆", "zh-tw", "反復啟動APP情况下請不要退出快帆", "en", "Don't quit brirazo while launching different apps.'" });
		    dt.Add("S_Label_StartAppInTheList", new List<string>() { "zh-cn", "请从右侧加速栏中启动要使用的应用，快帆将自动为你开启加速", "zh-tw", "請從右側加速欄中啟動要使用的應用，快帆將自動為你開啟加速", "en", "Please start an app from the right-side list, the connection will be established automatically."});
		    dt.Add("S_Label_SwitchToManualModeForThisApp", new List<string>() { "zh-cn", "仅支持应用手动加速模式，是否切换到该模式？", "zh-tw", "僅支持應用手動加速模式，是否切換到該模式？", "en", "only apply to the manually mode, change to that mode?" });
		    dt.Add("S_Button_Switch", new List<string>() { "zh-cn", "切换", "zh-tw", "切換", "en", "change" });



		    // Keys from here on carry the S2_ prefix. Several of them reuse the rest of an earlier
		    // S_ key, for example S2_Label_FreeZone next to S_Label_FreeZone. The full strings
		    // differ, so Add accepts both, and each is an independent entry with its own texts.
		    dt.Add("S2_Label_VipMemberName", new List<string>() { "zh-cn", "高级会员", "zh-tw", "高級會員", "en", "VIP" });
		    dt.Add("S2_Label_SVipMemberName", new List<string>() { "zh-cn", "超级会员", "zh-tw", "超級會員", "en", "SVIP" });
		    dt.Add("S2_Label_CustomerMemberName", new List<string>() { "zh-cn", "定制会员", "zh-tw", "定制會員", "en", "CustomizedVIP" });
		    dt.Add("S2_Label_Start", new List<string>() { "zh-cn", "加速", "zh-tw", "加速", "en", "Lines" });
		    dt.Add("S2_Label_Vip", new List<string>() { "zh-cn", "会员", "zh-tw", "會員", "en", "VIP" });
		    dt.Add("S2_Label_My", new List<string>() { "zh-cn", "我的", "zh-tw", "我的", "en", "ME" });
		    dt.Add("S2_Label_PickLine", new List<string>() { "zh-cn", "线路选择", "zh-tw", "線路選擇", "en", "Pick a line" });
		    dt.Add("S2_Label_VipLineType", new List<string>() { "zh-cn", "高级会员线路", "zh-tw", "高級會員線路", "en", "VIP Lines" });
		    dt.Add("S2_Label_SVipLineType", new List<string>() { "zh-cn", "超级会员线路", "zh-tw", "超級會員線路", "en", "SVIP Lines" });
		    dt.Add("S2_Label_FreeZone", new List<string>() { "zh-cn", "免费专区", "zh-tw", "免費專區", "en", "Free Lines" });
		    dt.Add("S2_Label_VpnModeTip", new List<string>() { "zh-cn", "加速模式", "zh-tw", "加速模式", "en", "Vpn Mode" });
		    dt.Add("S2_Label_CONNECT_BEFORE_MUSIC_APP", new List<string>() { "zh-cn", "使用快帆需先连接成功，再启动音乐视频应用才能加速哦", "zh-tw", "使用快帆需先連接成功，再啟動音樂視頻應用才能加速哦", "en", "Please start A/V apps after connected." });
		    dt.Add("S2_Label_UpgradeNow", new List<string>() { "zh-cn", "立即升级", "zh-tw", "立即陞級", "en", "Upgrade NOW" });
		    dt.Add("S2_Label_ForLater", new List<string>() { "zh-cn", "以后再说", "zh-tw", "以後再說", "en", "Later" });
		    dt.Add("S2_Label_ServerIsComing", new List<string>() { "zh-cn", "服务器正在加速赶来，请稍后再试", "zh-tw", "服務器正在加速趕來，請稍後再試", "en", "Please try again later" });
		    dt.Add("S2_Label_Return", new List<string>() { "zh-cn", "加速模式", "zh-tw", "加速模式", "en", "Back" });
		    dt.Add("S2_Label_CurrentMode", new List<string>() { "zh-cn", "当前选择：", "zh-tw", "當前選擇：", "en", "Current Mode:" });
		    dt.Add("S2_Label_LoginNow", new List<string>() { "zh-cn", "立即登录", "zh-tw", "立即登入", "en", "Login" });
		    dt.Add("S2_Label_LoginForBonus", new List<string>() { "zh-cn", "登录可获得更多福利", "zh-tw", "登入可獲得更多福利", "en", "Login for more bonus!" });
		    // The watermark text of this key is identical in Chinese to
		    // S2_Label_PleaseInputOldPassword a few lines below, but the English texts differ. One
		    // key serves as an input hint and the other as a message, each under its own entry.
		    dt.Add("S2_Label_OldPasswordWatermark", new List<string>() { "zh-cn", "请输入原始密码", "zh-tw", "請輸入原始密碼", "en", "Input old password" });
		    dt.Add("S2_Label_NewPasswordWatermark", new List<string>() { "zh-cn", "请设置新密码（6-50个字符）", "zh-tw", "請設定新密碼（6-50個字元）", "en", "Input new password(6-50 chars)" });
		    dt.Add("S2_Label_NewPasswordConfirmWatermark", new List<string>() { "zh-cn", "再次输入新密码", "zh-tw", "再次輸入新密碼", "en", "Input new password again" });
		    dt.Add("S2_Label_ConfirmChange", new List<string>() { "zh-cn", "确认修改", "zh-tw", "確認修改", "en", "Confirm" });
		    dt.Add("S2_Label_PleaseInputOldPassword", new List<string>() { "zh-cn", "请输入原始密码", "zh-tw", "請輸入原始密碼", "en", "Old password can not be empty." });
		    dt.Add("S2_Label_PleaseInputNewPassword", new List<string>() { "zh-cn", "请输入你要修改的密码", "zh-tw", "請輸入你要修改的密碼", "en", "New password can not be empty." });
		    dt.Add("S2_Label_PleaseInputNewPasswordConfirm", new List<string>() { "zh-cn", "请再次输入你要修改的密码", "zh-tw", "請再次輸入你要修改的密碼", "en", "Please confirm the new password." });
		    dt.Add("S2_Label_NewPasswordsAreDifferent", new List<string>() { "zh-cn", "两个新密码不一致", "zh-tw", "兩個新密碼不一致", "en", "The new passwords are different." });
		    dt.Add("S2_Label_NewPasswordWrongLength", new List<string>() { "zh-cn", "新密码需要长度在6-50个字符", "zh-tw", "新密码需要长度在6-50个字符", "en", "Passwords's length should be between 6 and 50" });
		    dt.Add("S2_Label_ChangePasswordSuccess", new List<string>() { "zh-cn", "修改密码成功！", "zh-tw", "修改密碼成功！", "en", "Password changed!" });
		    dt.Add("S2_Label_ChangePasswordFailure", new List<string>() { "zh-cn", "修改密码失败。", "zh-tw", "修改密碼失敗。", "en", "Password not changed!" });
		    dt.Add("S2_Label_ContinueWhileConnected", new List<string>() { "zh-cn", "当前处于已加速状态，该操作将中断当前连接，是否继续？", "zh-tw", "當前處於已加速狀態，該操作將中斷當前連接，是否繼續？", "en", "The connection will break if continued, are you sure?" });
		    dt.Add("S2_Title_ForgetPassword", new List<string>() { "zh-cn", "忘记密码", "zh-tw", "忘記密碼", "en", "Forget password" });
		    dt.Add("S2_Label_PleaseInputEmail", new List<string>() { "zh-cn", "请输入邮箱账号", "zh-tw", "請輸入郵箱賬號", "en", "Your Email" });
		    dt.Add("S2_Label_SendEmail", new List<string>() { "zh-cn", "发送验证邮件", "zh-tw", "發送驗證郵件", "en", "Send Verification" });
		    dt.Add("S2_Label_EmailNotNull", new List<string>() { "zh-cn", "邮箱地址不能为空", "zh-tw", "郵箱地址不能為空", "en", "Email can not be empty." });
		    dt.Add("S2_Label_EmailNotValid", new List<string>() { "zh-cn", "注册账户不是邮箱格式", "zh-tw", "註冊賬戶不是郵箱格式", "en", "Please input an valid email" });
		    dt.Add("S2_Label_SendEmailFailure", new List<string>() { "zh-cn", "未能发送验证码，请检查邮箱地址", "zh-tw", "未能發送驗證碼，請檢查郵箱地址", "en", "Failed to send verification, please check your Email" });
		    dt.Add("S2_Title_InputVerifyCode", new List<string>() { "zh-cn", "输入验证码", "zh-tw", "輸入驗證碼", "en", "Verification Code" });
		    dt.Add("S2_Label_VerifyCodeWatermark", new List<string>() { "zh-cn", "请输入验证码", "zh-tw", "請輸入驗證碼", "en", "Input Verify Code" });
		    dt.Add("S2_Label_Confirm", new List<string>() { "zh-cn", "确认", "zh-tw", "確認", "en", "OK" });
		    dt.Add("S2_Button_ResendCounter", new List<string>() { "zh-cn", "重发", "zh-tw", "重發", "en", "Resend" });
		    dt.Add("S2_Label_EmailVerifyTip", new List<string>() { "zh-cn", "请到您的邮箱查收验证邮件，如果长时间没有收到邮件，可以在垃圾箱查找", "zh-tw", "請到您的郵箱查收驗證郵件，如果長時間沒有收到郵件，可以在垃圾箱查找", "en", "Check your emailboxes for the verification email"});
		    // The {0} hole receives whatever String.Format passes as its first argument. With "X"
		    // the English text gives "The email has been sent to X". The Chinese texts put a space
		    // before the hole just as the English one does.
		    dt.Add("S2_Label_EmailVerifySuccess", new List<string>() { "zh-cn", "客官，我们已将邮件发送至 {0}", "zh-tw", "客官，我們已將郵件發送至 {0}", "en", "The email has been sent to {0}" });
		    // The 60-second interval appears here only as wording. Nothing in this table enforces
		    // it, so a different interval elsewhere needs this text edited in all three languages.
		    dt.Add("S2_Label_EmailVerifyTooFrequently", new List<string>() { "zh-cn", "请不要过于频繁提交验证，每60秒可以提交一次", "zh-tw", "請不要過於頻繁提交驗證，每60秒可以提交一次", "en", "Submit too frequently, once per 60 seconds" });
		    dt.Add("S2_Label_Register", new List<string>() { "zh-cn", "注册", "zh-tw", "註冊", "en", "Register" });
		    dt.Add("S2_Label_EmailWrongLength", new List<string>() { "zh-cn", "注册用户名需要长度在6-50个字符", "zh-tw", "註冊用戶名需要長度在6-50個字符", "en", "Email's length should be between 6 and 50" });
		    dt.Add("S2_Label_PasswordWrongLength", new List<string>() { "zh-cn", "注册使用的密码需要长度在6-50个字符", "zh-tw", "注册使用的密码需要长度在6-50个字符", "en", "Passwords's length should be between 6 and 50" });
		    dt.Add("S2_Label_RegisterSuccess", new List<string>() { "zh-cn", "注册成功", "zh-tw", "註冊成功", "en", "Register Succeed" });
		    dt.Add("S2_Label_RegisterFailure", new List<string>() { "zh-cn", "注册失败", "zh-tw", "註冊失敗", "en", "Register Failed" });
		    dt.Add("S2_Label_MyCoupon", new List<string>() { "zh-cn", "我的卡券", "zh-tw", "我的卡券", "en", "My Coupons" });
		    dt.Add("S2_Label_MyFriend", new List<string>() { "zh-cn", "邀请好友", "zh-tw", "邀請好友", "en", "Invite Friends" });
		    dt.Add("S2_Label_MyDevice", new List<string>() { "zh-cn", "多终端下载", "zh-tw", "多終端下載", "en", "My Devices" });
		    dt.Add("S2_Label_MyAbout", new List<string>() { "zh-cn", "关于快帆", "zh-tw", "關於快帆", "en", "About Us" });
		    dt.Add("S2_Label_DeviceDownload", new List<string>() { "zh-cn", "移动端、TV盒子下载", "zh-tw", "移動端、TV盒子下載", "en", "Mobile, TV devices" });
		    dt.Add("S2_Label_OfficialSite", new List<string>() { "zh-cn", "快帆官网：https://www.vpn-client.example", "zh-tw", "快帆官網：https://www.vpn-client.example", "en", "Web site: https://www.vpn-client.example" });
		    dt.Add("S2_Label_PrivacyPolicy", new List<string>() { "zh-cn", "《隐私政策》", "zh-tw", "《隱私政策》", "en", "PrivacyPolicy" });
		    dt.Add("S2_Label_ServicePolicy", new List<string>() { "zh-cn", "《服务协议》", "zh-tw", "《服務協議》", "en", "ServicePolicy" });
		    dt.Add("S2_Label_PromoteCode", new List<string>() { "zh-cn", "活动码", "zh-tw", "活動碼", "en", "Promotion" });
		    dt.Add("S2_Label_RmbPriceUnit", new List<string>() { "zh-cn", "￥", "zh-tw", "￥", "en", "￥" });
		    // The single {0} hole follows a full-width colon in the Chinese texts and a plain
		    // colon in the English one. The argument is inserted unchanged after either colon.
		    dt.Add("S2_Label_ValidPeriod", new List<string>() { "zh-cn", "有效时间：{0}", "zh-tw", "有效時間：{0}", "en", "Valid:{0}" });
		    dt.Add("S2_Label_ValidThatDay", new List<string>() { "zh-cn", "当日可用", "zh-tw", "當日可用", "en", "" });
		    dt.Add("S2_Label_CouponDetailTip", new List<string>() { "zh-cn", "卡券详情：", "zh-tw", "卡券详情：", "en", "Details:" });
		    dt.Add("S2_Label_GiveToFriend", new List<string>() { "zh-cn", "赠送好友", "zh-tw", "贈送好友", "en", "As Gift" });
		    dt.Add("S2_Label_UseNow", new List<string>() { "zh-cn", "立即使用", "zh-tw", "立即使用", "en", "Use Now" });
		    // This entry mirrors S_Label_ConfirmToUseCoupon: one {0} hole, in corner brackets in
		    // Chinese and bare in English. One argument formats all three.
		    dt.Add("S2_Label_ConfirmToGiveCoupon", new List<string>() { "zh-cn", "客官，确认要赠送【{0}】吗？", "zh-tw", "客官，確認要贈送【{0}】嗎？", "en", "Give the {0} right now?" });
		    dt.Add("S2_Label_GiveCouponNow", new List<string>() { "zh-cn", "立即赠送", "zh-tw", "立即贈送", "en", "Now" });
		    dt.Add("S2_Label_GiveCouponLater", new List<string>() { "zh-cn", "以后赠送", "zh-tw", "以後贈送", "en", "Later" });
		    // The 【】 brackets in the Chinese texts are ordinary characters. The phrase inside them
		    // matches the zh-cn text of S2_Label_RedeemButtonText two entries below only because
		    // both strings were written that way, not through any link in the table.
		    dt.Add("S2_Label_PromoteCodeTip", new List<string>() { "zh-cn", "输入得到的活动码，点击【开启活动礼包】，即可领取活动奖励哟", "zh-tw", "輸入得到的活動碼，點擊【開啟活動禮包】，即可領取活動獎勵喲", "en", "Input a promotion code to get the reward" });
		    dt.Add("S2_Label_InputPromoteCode", new List<string>() { "zh-cn", "请输入您得到的活动码", "zh-tw", "請輸入您得到的活動碼", "en", "Input the code" });
		    dt.Add("S2_Label_RedeemButtonText", new List<string>() { "zh-cn", "开启活动礼包", "zh-tw", "開啟活動禮包",  "en", "Redeem" });
		    dt.Add("S2_Label_ActivityConvertFailure", new List<string>() { "zh-cn", "兑换失败，请确认活动码有效，有问题请联系客服", "zh-tw", "兌換失敗，請確認活動碼有效，有問題請聯繫客服", "en", "Failed to redeem, please check your code"});
		    dt.Add("S2_Label_ActivityConvertSuccess", new List<string>() { "zh-cn", "兑换成功！", "zh-tw", "兌換成功！", "en", "Redeem done!"});
		    // The spaces between the characters of the Chinese texts are stored characters. Any
		    // measurement or comparison of this string counts them.
		    dt.Add("S2_Label_PurchaseVip", new List<string>() { "zh-cn", "开 通 会 员 立 享 150+ 专 属 线 路", "zh-tw", "開 通 會 員 立 享 150+ 專 屬 線 路", "en", "Purchase Vip now to enjoy 150+ vip lines!" });
		    // The {0} hole comes before the suffix in Chinese and after "To:" in English. With "X"
		    // the English text formats as "To:X".
		    dt.Add("S2_Label_Expiration", new List<string>() { "zh-cn", "{0} 到期", "zh-tw", "{0} 到期", "en", "To:{0}" });
		    // The leading space of each text is stored. Appended after a number such as 25, the
		    // English text gives "25 / Month".
		    dt.Add("S2_Label_PerMonth", new List<string>() { "zh-cn", " / 月", "zh-tw", " / 月", "en", " / Month" });
		    dt.Add("S2_Label_TotalPrice", new List<string>() { "zh-cn", "总价 ￥ ", "zh-tw", "總價 ￥", "en", "Total ￥ " });
		    dt.Add("S2_Label_ExtraFee", new List<string>() { "zh-cn", "手续费：", "zh-tw", "手續費：", "en", "Fee: " });
		    dt.Add("S2_Label_NoValidCoupon", new List<string>() { "zh-cn", "暂无可用优惠券","zh-tw", "暫無可用優惠券", "en", "No valid coupon" });
		    dt.Add("S2_Label_SystemMessage", new List<string>() { "zh-cn", "系统消息", "zh-tw", "系統消息", "en", "System" });
		    dt.Add("S2_Label_PrivateMessage", new List<string>() { "zh-cn", "个人消息", "zh-tw", "個人消息", "en", "Private" });
		    dt.Add("S2_Label_Message", new List<string>() { "zh-cn", "消息", "zh-tw", "消息", "en", "Back" });
		    dt.Add("S2_Label_NoMessageTip", new List<string>() { "zh-cn", "客官，有重要的事我会在这里告诉你哟", "zh-tw", "客官，有重要的事我會在這裡告訴你喲", "en", "No message here" });
		    dt.Add("S2_Label_PrivilegeLimited", new List<string>() { "zh-cn", "您当前无法使用该线路，请升级快帆最新版本", "zh-tw", "您當前無法使用該線路，請升級快帆最新版本", "en", "The line is not valid, please upgrade to latest version." });
		    dt.Add("S2_Label_CheckInMyCoupons", new List<string>() { "zh-cn", "奖励可在[我的卡券]中查看", "zh-tw", "獎勵可在[我的卡券]中查看", "en", "Check in my coupons" });
		    // The spaced capitals of the English text and the spaced Chinese characters both keep
		    // their spaces as part of the stored value.
		    dt.Add("S2_Label_UseNowLong", new List<string>() { "zh-cn", "立 即 使 用", "zh-tw", "立 即 使 用", "en", "U S E" });
		    dt.Add("S2_Label_VisitorID", new List<string>() { "zh-cn", "游客ID：{0}", "zh-tw", "遊客ID：{0}", "en", "VisitorID:{0}" });
		    dt.Add("S2_Label_PleaseInputVerify", new List<string>() { "zh-cn", "请输入验证码", "zh-tw", "請輸入驗證碼", "en", "Please input verify code" });
		    dt.Add("S2_Label_InputNewPassword", new List<string>() { "zh-cn", "请输入要修改的密码", "zh-tw", "請輸入要修改的密碼", "en", "Please input the password" });
		    dt.Add("S2_Label_InputNewPasswordTwice", new List<string>() { "zh-cn", "请再次输入要修改的密码", "zh-tw", "請再次輸入要修改的密碼", "en", "Please input the password twice" });
		    // The four-digit length appears only in the English text and only as wording. The
		    // Chinese texts mention no length, and no length is enforced by the table.
		    dt.Add("S2_Label_NeedFourDigitVerify", new List<string>() { "zh-cn", "请输入正确的验证码", "zh-tw", "請輸入正確的驗證碼","en", "Please input a 4-digit verify code" });
		    dt.Add("S2_Label_LineTipBecomeMember", new List<string>() { "zh-cn", "成为高级会员即可体验专享线路哦~","zh-tw", "成為高級會員即可體驗專享線路哦~", "en", "Vip members can enjoy special lines." });
		    dt.Add("S2_Label_NotLoginYet", new List<string>() { "zh-cn", "未登录","zh-tw", "未登錄", "en", "Not login" });
		    dt.Add("S2_Label_CustomizedVip", new List<string>() { "zh-cn", "CUSTOMIZED VIP","zh-tw", "CUSTOMIZED VIP", "en", "CUSTOMIZED VIP" });
		    dt.Add("S2_Label_PleaseInputPromoteCode", new List<string>() { "zh-cn", "请先输入您的活动码", "zh-tw", "請先輸入您的活動碼", "en", "Please input code" });
		    dt.Add("S2_Label_ForceLogout", new List<string>() { "zh-cn", "账号在其他地方登录，强制下线","zh-tw", "賬號在其他地方登錄，強制下線", "en", "Your account login on another device.Logout now." });
		    dt.Add("S2_Label_LineExpiredAndRelogin", new List<string>() { "zh-cn", "线路信息已失效，尝试重新登录", "zh-tw", "線路信息已失效，嘗試重新登錄", "en", "Info expired, please relogin." });
		    dt.Add("S2_Label_FlashLoading", new List<string>() { "zh-cn", "启动中...", "zh-tw", "啟動中...", "en", "Loading..." });
		    dt.Add("S2_Label_WaitConnecting", new List<string>() { "zh-cn", "正在连接线路...", "zh-tw", "正在連接線路...", "en", "CONNECTING..." });
		    dt.Add("S2_Label_LineGroupCannotBeSelected", new List<string>() { "zh-cn", "该线路组无法直接连接，请手动选择组内线路。","zh-tw", "該線路組無法直接連接，請手動選擇組內線路。", "en", "Can't use the group directly, please select a line manually." });
		    dt.Add("S2_Label_AutoInLineGroup", new List<string>() { "zh-cn", "线路组内自动选路", "zh-tw", "線路組內自動選路", "en", "Auto in this group" });
		    // The {0} hole appears inside parentheses in the Chinese texts only. The English text
		    // has none, so an argument passed to String.Format for it is ignored when the English
		    // text is used.
		    dt.Add("S2_Label_VIPInfoExpiredAndRetry", new List<string>() { "zh-cn", "VIP信息失效({0})，VPN已断开，请稍后重试","zh-tw", "VIP信息失效({0})，VPN已斷開，請稍後重試", "en", "VIP info expired, please retry later." });
		    // The Chinese texts contain two "\r\n" breaks, which give three lines, the second and
		    // third each starting with "- ". The English text is a single line without breaks.
		    dt.Add("S2_Label_ConnError3034", new List<string>() { "zh-cn", "VIP信息已失效，请确认你的VIP是否过期：\r\n- 如果VIP已过期，可到VIP页面购买续费\r\n- 如果VIP未过期，请重新登录账号后再试", "zh-tw", "VIP信息已失效，請確認你的VIP是否過期：\r\n- 如果VIP已過期，可到VIP頁面購買續費\r\n- 如果VIP未過期，請重新登錄賬號後再試", "en", "VIP info lost, please re-login" });



		    // The key of this entry is the empty string. Dictionary accepts it as an ordinary key
		    // and rejects only null, with ArgumentNullException. Its list keeps the three codes,
		    // each paired with an empty text. Because Add rejects repeats, this key can be added
		    // only once.
		    dt.Add("", new List<string>() { "zh-cn", "", "zh-tw", "", "en", "" });
            
            // This line publishes the table: _table receives dt only after every Add above has
            // returned. If any Add throws, control never reaches this line, and _table keeps
            // whatever value it had before the constructor body ran. The assignment copies the
            // reference, so _table and dt are the same dictionary object.
            _table = dt;
        }
    }
}

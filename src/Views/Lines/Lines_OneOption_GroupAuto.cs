/*
 * Turns a group's auto row into a selection of that group. The label is set from the translation
 * table when the row is built and again in UpdateBindings. Action first asks the group for its
 * fastest server and stops with a message if there is none. Otherwise it marks this row in use,
 * points the shared line target at the group, and asks MainViewController to connect the fastest
 * server. If that works, the target is saved; if not, the earlier auto row and target are put
 * back.
 */
using System.Windows;
using cc.brirazo.evvetia.Localization;
using cc.brirazo.evvetia.Models;

namespace cc.brirazo.evvetia.Views.Lines
{
    /// <summary>
    /// The "auto" row under a group bar: it connects the fastest line of the group and makes the
    /// group the selected target. It reuses the row layout of Lines_OneOption.
    /// </summary>
    public class Lines_OneOption_GroupAuto : Lines_OneOption, EvvetiaUpdatable
    {
        public Lines_OneOption_GroupAuto(IneServerGroupAuto server) : base(server)
        {
            server.DisplayName = evvetiaTranslate.GetString("S2_Label_AutoInLineGroup");
        }

        /// <summary>
        /// Declared with new, so a call made through a Lines_OneOption reference runs only the base
        /// method and skips the label refresh.
        /// </summary>
        public new void UpdateBindings()
        {
            // The name is set before base.UpdateBindings so that the refreshed row already shows
            // the new language's text.
            _ineServer.DisplayName = evvetiaTranslate.GetString("S2_Label_AutoInLineGroup");
            base.UpdateBindings();
        }

        /// <summary>
        /// The previous selection is restored when the switch is refused or fails.
        /// </summary>
        protected override void Action()
        {
            IneServerGroupAuto autoServer = _ineServer as IneServerGroupAuto;
            IneServer fastest = autoServer.ParentGroup.GetFastestServer();
            // No fastest server means nothing has been changed yet, so returning here leaves the
            // selection as it was.
            if (fastest == null)
            {
                evvetiaMessageBox.Show(evvetiaTranslate.GetString("S2_Label_LineGroupCannotBeSelected"), "", MessageBoxButton.OK);
                return;
            }

            // The target's kind, server and group, and the auto row in use, are kept so that a
            // refused switch can restore them.
            IneLineTarget target = MyMainViewModel.Instance.SelectedLineTarget;
            IneLineTarget.TargetTypeEnum originType = target.TargetType;
            IneServer originServer = target.OneServer;
            IneServerGroup originGroup = target.OneGroup;
            IneServerGroupAuto origin = MyMainViewModel.Instance.SelectedParentAutoServer;
            if (origin != null)
            {
                origin.IsInUse = false;
            }

            MyMainViewModel.Instance.SelectedParentAutoServer = autoServer;
            autoServer.IsInUse = true;
            target.OneGroup = autoServer.ParentGroup;
            if (MainViewController.Instance.OnSelectLinkCommand(fastest, true, null))
            {
                MyMainViewModel.Instance.SelectedV2rayServer = true;
                MainViewController.Instance.SaveLineTarget();
                return;
            }

            // The undo runs in reverse order: this row is released, then the earlier auto row, if
            // any, is marked in use again.
            autoServer.IsInUse = false;
            MyMainViewModel.Instance.SelectedParentAutoServer = origin;
            if (origin != null)
            {
                origin.IsInUse = true;
            }
            // A target that held a group or server is restored by assigning it again. Example: a
            // Server target with server S gets OneServer = S. Any other case only sets the target
            // kind back.
            if (originType == IneLineTarget.TargetTypeEnum.Group && originGroup != null)
            {
                target.OneGroup = originGroup;
            }
            else if (originType == IneLineTarget.TargetTypeEnum.Server && originServer != null)
            {
                target.OneServer = originServer;
            }
            else
            {
                target.TargetType = originType;
            }
        }
    }
}

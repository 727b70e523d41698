/*
 * Declares two empty classes with no members or behavior.
 */
namespace cc.brirazo.evvetia.Views.viewControl
{
    class MenuCommands
    {
    }
    class TitleMenu
    {
    }
}

/*
 * Shared shapes: paging details used by several list responses, and a bare status-and-msg
 * response.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    public class EvvetiaCommonPage
    {
        public int current;
        public int total;
        public int count;
        public int pageSize;
    }

    internal class EvvetiaCommonResponseTable
    {
        public int status;
        public string msg;
    }
}

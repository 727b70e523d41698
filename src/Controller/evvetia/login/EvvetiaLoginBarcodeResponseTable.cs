/*
 * Response shape with a status and fields holding a tag, a qrcode string and an expire value as a
 * long.
 */
namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    internal class EvvetiaLoginBarcodeResponseTable
    {
        public class LoginBarcodeFields
        {
            public string tag;
            public string qrcode;
            public long expire;
        }
        public int status;
        public LoginBarcodeFields fields;
    }
}

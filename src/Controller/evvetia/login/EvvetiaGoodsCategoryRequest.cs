/*
 * Request and response shapes for a paged category list under parentCategoryId. The response
 * returns categories with image, name and description, plus paging details.
 */
using System.Collections.Generic;

namespace cc.brirazo.evvetia.Controller.evvetia.login
{
    internal class EvvetiaGoodsCategoryConfigTable
    {
        public int page;
        public int pageSize;
        public int parentCategoryId;
        public string time;
        public string lang;
        public string nonce;
    }

    internal class EvvetiaGoodsCategoryResponseTable
    {
        public class Category
        {
            /// <summary>
            /// categoryId is a long here, while the request's parentCategoryId is an int.
            /// </summary>
            public long categoryId;
            public string imageUrl;
            public string name;
            public string desc;
        }
        public class Fields
        {
            public EvvetiaCommonPage page;
            public List<Category> categorys;
        }

        public int status;
        public string msg;
        public Fields fields;
    }
}

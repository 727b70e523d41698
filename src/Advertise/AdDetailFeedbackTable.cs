/*
 * Data shape for an ad-detail reply parsed from JSON. It holds a status code and, under fields, a
 * list of ad slots, each with position, type, size and a list of creative entries.
 */
using System.Collections.Generic;

namespace cc.brirazo.evvetia.Advertise
{
	class AdDetailFeedbackTable
	{
		public int status;
		public Fields fields;
		public class Fields
		{
			public List<AdDef> ad;
			public class AdDef
			{
				public string position;
				public int type;
				public string name;
				public int width;
				public int height;
				public List<InfoDef> info;
				public class InfoDef
				{
					public string code;
					public string name;
					public string url;
					public string iconUrl;
					public List<string> imgUrls;
					public string desc;
					public int chance;
					public int allowClose;
					public int rank;
				}
			}
		}

		
	}
}

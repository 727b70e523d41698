/*
 * Data shape for a paged ad reply. It holds a status and, under fields, the page counters, a
 * position, an ad type and a list of app entries with icon, images, size text, rank, points, link
 * and chance.
 */
using System.Collections.Generic;

namespace cc.brirazo.evvetia.Advertise
{
	class AdvertiseFeedbackTable
	{
		public int status;

		public Fields fields;

		public class Fields
		{
			public Page page;
			public int position;
			public int adType;

			public List<AppInfo> appInfo;
			public class Page
			{
				public int current;
				public int total;
				public int count;
				public int pageSize;
			}

			public class AppInfo
			{
				public string appId;

				public string name;

				public string desc;

				public string iconUrl;

				public List<string> imgUrls;

				public string mbytes;

				public int rank;

				public int points;

				public string version;

				public string url;

				public int chance;
			}
			
		}
	}
}

/*
 * Request body for an ad query, filled by AdvertiseQuery and serialized to JSON; it carries
 * session, paging, time and device fields.
 */
using System;
using System.Collections.Generic;

namespace cc.brirazo.evvetia.Advertise
{
	class AdvertiseQuertyTabel
	{
		public string token;
		public List<String> position;
		public string userId;
		public int page;
		public int pageSize;

		public string time;

		public string lang;

		public string nonce;

		//广告设备标识
		public string os;
		public string edition;
		public string idfa;
		public string mac;
	}
}

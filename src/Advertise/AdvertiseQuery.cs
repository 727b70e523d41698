/*
 * Fetches ads from the advertise server and passes the raw JSON reply to an AdvertiseManager.
 * QueryServerPopAdvertis and QueryAllAds only choose which position ids to ask for. QueryAds
 * builds the body from GetQueryObject, encodes it and posts it asynchronously, writing the request
 * stream in one callback and reading the response in a nested one. Each path ends by calling
 * OnGetAdvertiseResult, with the body text on HTTP 200 and null on any failure.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Security;
using Newtonsoft.Json;
using cc.brirazo.evvetia.Util;

namespace cc.brirazo.evvetia.Advertise
{
	class AdvertiseQuery
	{
		/// <summary>
		/// With no login table, it sends user id "0" and a fixed token, so ads can be queried
		/// before login. Paging is fixed at page 1 of 10, and time is local time as 17 digits down
		/// to milliseconds.
		/// </summary>
		AdvertiseQuertyTabel GetQueryObject(List<string> targets)
		{
			return new AdvertiseQuertyTabel()
			{
				userId = (MyMainViewModel.Instance.VpnLoginTable == null ? 0 : MyMainViewModel.Instance.VpnLoginTable.userId).ToString(),
				token = MyMainViewModel.Instance.VpnLoginTable == null ? "winadtoken" : MyMainViewModel.Instance.VpnLoginTable.token,
				page = 1,
				pageSize = 10,
				position = targets,
				time = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
				lang = "zh-cn",
				nonce = "07531556",
				/**
				广告设备标识*/

				os = "WINDOWS",
				edition = "INTERNATIONAL",
				idfa = Myga.GaManager.Instance.UsingUUID,

				mac = Myga.GaManager.Instance.UsingMac,
	
			};
		}


		public void QueryServerPopAdvertis(AdvertiseManager am)
		{
			List<string> targets = new List<string>() { ConstConfig.ServerPopPositionId };
			QueryAds( am, targets);
		}

		public void QueryAllAds(AdvertiseManager am)
		{
			List<string> targets = new List<string>() { ConstConfig.HomeAdPositionId, ConstConfig.NoLoginAdPositionId, ConstConfig.NoVipAdPositionId,
				ConstConfig.UserPagePositionId, ConstConfig.NewUserCouponPositionId, ConstConfig.NewObtainCouponPositionId };
			QueryAds(am, targets);
		}

		public void QueryAds(AdvertiseManager am, List<string> targets)
		{
			// An empty WebProxy has no address, so the request goes direct instead of through the
			// system proxy. The certificate callback accepts a server only when there are no SSL
			// policy errors.
			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(TotalEvvetiaLineServerConfig.getAdvertiseAddress());
			request.Proxy = new WebProxy();
			request.ServerCertificateValidationCallback =
				(sender, certificate, chain, errors) => errors == SslPolicyErrors.None;

			request.Method = "POST";
			request.ContentType = "application/json;charset=UTF-8";
			request.UserAgent = "BRIRAZO";
			// ContentLength must be the UTF-8 byte count of the encoded JSON, not its character
			// count, and it is set before the stream is opened.
			string postData = TotalEvvetiaLineServerConfig.encode(JsonConvert.SerializeObject(GetQueryObject(targets), Formatting.None));
			byte[] utf8Data = UTF8Encoding.UTF8.GetBytes(postData);
			request.ContentLength = utf8Data.Length;
			try
			{
				request.BeginGetRequestStream(ac =>
				{
					try
					{
						using var stream = request.EndGetRequestStream(ac);
						stream.Write(utf8Data, 0, utf8Data.Length);
						stream.Flush();
						stream.Close();
					}
					catch (Exception)
					{
						am.OnGetAdvertiseResult(null);
						return;
					}
					try
					{
						// Passing request as the state argument lets the callback get it back
						// through ar.AsyncState.
						request.BeginGetResponse(ar =>
						{
							try
							{
								using var response = (ar.AsyncState as HttpWebRequest).EndGetResponse(ar) as System.Net.HttpWebResponse;
								// Error statuses make EndGetResponse throw a WebException, which
								// the catch handles by closing its response. This else branch
								// therefore sees other non-200 replies, such as 204.
								if (response.StatusCode == HttpStatusCode.OK)
								{
									using var reader = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8, false);
									string json = reader.ReadToEnd();
									reader.Close();
									response.Close();
									am.OnGetAdvertiseResult(json);

								}
								else
								{
									response.Close();
									am.OnGetAdvertiseResult(null);
								}
							}
							catch (Exception e)
							{
								(e as WebException)?.Response?.Close();
								am.OnGetAdvertiseResult(null);
							}

						}, request);

					}
					catch (Exception)
					{
						am.OnGetAdvertiseResult(null);
						return;
					}
				}, request);

			}
			catch (Exception)
			{
				am.OnGetAdvertiseResult(null);
				return;
			}
		}
	}
}

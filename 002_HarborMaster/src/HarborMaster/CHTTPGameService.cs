/*
 * Supplies the endpoint URL and a sequence counter to the HTTP requests it creates. ReInit must
 * run before requests are posted, since only it sets the URL.
 */
using UnityEngine;

namespace HarborMaster
{
	public class CHTTPGameService : IGameService
	{
		private string mServiceUri;

		/// <summary>
		/// Static, so numbers keep rising across all service instances; the pre-increment makes the
		/// first one 0.
		/// </summary>
		private static long mSequenceNumber = -1L;

		public string GetServiceUri()
		{
			return this.mServiceUri;
		}

		public void ReInit()
		{
			this.mServiceUri = CAlvarioInteractionManager.Instance.servicesBaseUrl + "/gameService.php";
			if (!CRGlobals.SOLLAFEN_CONNECTION_ENABLED) {
				this.mServiceUri = this.mServiceUri + "?debugid=" + 1;
			}
		}

		public void Update(float _timeElapsed)
		{
		}

		public IGameServiceRequest CreateRequest()
		{
			return new CHTTPGameServiceRequest(this);
		}

		public long GenerateSequenceNumber()
		{
			return ++CHTTPGameService.mSequenceNumber;
		}
	}
}

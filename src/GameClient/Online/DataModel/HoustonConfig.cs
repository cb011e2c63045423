/*
 * Holds the product ID, app version and portal, set once at construction; RestApiController
 * appends them to the dynamic store request URL.
 */
namespace GameClient.Online.DataModel 
{
	public class HoustonConfig
	{
		public HoustonConfig(int product, string version, string portal)
		{
			this.product = product;
			this.version = version;
			this.portal = portal;
		}
		
		public int product { get; private set; }
		public string version { get; private set; }
		public string portal { get; private set; }
	}
}

/*
 * Builds clan service requests by returning a UnityClanRequest behind the IClanRequest interface,
 * which ClanManager then fills and sends.
 */
namespace Clans
{
    public class ClanRequestManager
    {
        public ClanRequestManager()
        {
        }

        public static IClanRequest CreateRequest(string url, string method, string contentType = "text/string")
        {
            return new UnityClanRequest(url, method, contentType);
        }
    }
}

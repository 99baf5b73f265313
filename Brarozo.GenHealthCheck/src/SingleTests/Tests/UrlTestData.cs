/*
 * The web address a URL check is given, with the product it belongs to and the wording shown
 * for it.
 */
namespace Brarozo.GenHealthCheck.SingleTests.Tests
{
    public class UrlTestData
    {
        public UrlTestData(string url, string product, string friendlyDescription)
        {
            Url = url;
            Product = product;
            FriendlyDescription = friendlyDescription;
        }

        public string Url { get; private set; }
        public string Product { get; private set; }
        public string FriendlyDescription { get; private set; }
    }
}

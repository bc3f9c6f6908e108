// Stand-in for the Facebook SDK's MiniJSON (Facebook.MiniJSON). The app only names the namespace
// (FacebookAuth has a using for it) and calls nothing in it.
namespace Facebook.MiniJSON
{
    public static class Json
    {
    }
}

// Stand-in for Analytics of Microsoft.AppCenter.Analytics: only the service type that
// AppCenter.Start is given; it collects nothing.
namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}

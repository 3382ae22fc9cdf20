// Stand-in for Crashes of Microsoft.AppCenter.Crashes: only the service type that AppCenter.Start
// is given; it reports nothing.
namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}

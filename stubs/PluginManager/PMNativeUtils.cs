// Stand-in for the plugin's native helpers (PM.Utils.PMNativeUtils): no advertising id exists off-device, so it is
// empty.
namespace PM.Utils
{
    public static class PMNativeUtils
    {
        public static string GetAdvertisingId() => string.Empty;
    }
}

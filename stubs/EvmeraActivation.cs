// Stand-in for the maker's activation library (rikvrcommon), which is not available here. It is a
// licence component: it always refuses. No activation key is found or run, and registration is never
// granted.
namespace rikvrcommon
{
    public static class EvmeraActivation
    {
        // Path of the activation program, as read from the registry: none here.
        public static string ActkyPathReg = "";

        public static bool CheckRegistry()
        {
            return false;
        }

        public static void CallActKey(string arguments)
        {
        }

        public static void LaunchActKey(bool silent)
        {
        }
    }
}

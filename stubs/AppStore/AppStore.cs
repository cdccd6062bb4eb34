// Stand-in for the app store's SDK (YYB, the Android store): no update is needed and popups are
// only counted, unless a test sets otherwise. No network.
public static class AppStore
{
    public static bool NeedUpdate;
    public static int Popups;
}

// Stand-in for the Android OS launcher: it creates the launcher activity and starts it, as the
// OS does when the app's icon is tapped.
static class Program
{
    static void Main()
    {
        new AuroraAndroid.Activity1().PerformCreate(null);
    }
}

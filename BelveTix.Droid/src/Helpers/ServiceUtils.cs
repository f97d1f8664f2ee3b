/*
 * Reports whether a service of the given Java class appears among the services that
 * ActivityManager lists as running, by comparing class names.
 */
using Android.App;
using Android.Content;
using Java.Lang;

namespace BelveTix.Droid.Helpers
{
    public static class ServiceUtils
    {
        public static bool IsServiceRunning(Context context, Class serviceClass)
        {
            var manager = (ActivityManager)context.GetSystemService(Context.ActivityService);

            foreach (var service in manager.GetRunningServices(int.MaxValue))
            {
                // The match uses the component's full Java class name, so the class passed in must
                // be that Java class.
                if (serviceClass.Name.Equals(service.Service.ClassName))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

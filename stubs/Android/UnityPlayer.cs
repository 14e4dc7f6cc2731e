// Stands in for Unity's Android player class, which holds the app's current activity.
namespace com.unity3d.player
{
    public class UnityPlayer
    {
        /// <summary>The phone's activity; here a plain object the Java stand-ins take and ignore.</summary>
        public class Activity { }

        public static object currentActivity = new Activity();
    }
}

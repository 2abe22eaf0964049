// Stand-in for Xamarin.Android's Android.Runtime attributes, JavaCast and resource id manager (Android platform, not available here).
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }

    public static class Extensions
    {
        // A bound type or interface passes as it is; an unbound Java object gets the invoker of the interface
        // that its Java class implements; anything else cannot be converted.
        public static TResult JavaCast<TResult>(this Java.Lang.Object instance) where TResult : class
        {
            if (instance == null || instance is TResult)
                return instance as TResult;
            if (instance is WindowManagerImpl && typeof(TResult) == typeof(Views.IWindowManager))
                return (TResult)(object)new WindowManagerImpl.Invoker();
            throw new InvalidCastException("Unable to convert instance of type '" + instance.GetType() + "' to type '" + typeof(TResult) + "'.");
        }
    }

    public static class ResourceIdManager
    {
        // Xamarin copies library resource ids into the app's Resource class here; this app's ids are already final.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
        }
    }

    // The platform's own resource ids (android.R).
    public static class Resource
    {
        public static class Color
        {
            public const int Transparent = 17170445;
        }

        public static class Id
        {
            public const int Content = 16908290;
        }
    }
}

// Stand-in for Java's java.lang, java.util.Locale and java.io.File as Xamarin.Android binds them (Android platform, not available here).
using System;
using System.Linq;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        internal object Value;

        public static implicit operator Object(int value) => new Object { Value = value };
        public static implicit operator Object(string value) => value == null ? null : new Object { Value = value };

        public override string ToString() => Value?.ToString() ?? base.ToString();

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Does nothing here; in Xamarin.Android, disposing releases the reference to the Java
        /// peer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Throwable : System.Exception
    {
        readonly string trace;

        public Throwable(string message) : base(message)
        {
            var frames = new System.Diagnostics.StackTrace(1).GetFrames() ?? new System.Diagnostics.StackFrame[0];
            trace = string.Concat(frames.Select(f => f.GetMethod())
                .Where(m => m != null && !typeof(Throwable).IsAssignableFrom(m.DeclaringType))
                .Select(m => "\tat " + m.DeclaringType?.FullName + "." + m.Name + "(Unknown Source)\n"));
        }

        public override string StackTrace => ToString() + "\n" + trace;

        public override string ToString()
        {
            var name = GetType().Namespace == "Java.Lang" ? "java.lang." + GetType().Name : GetType().FullName;
            return Message == null ? name : name + ": " + Message;
        }

        public void PrintStackTrace() => Console.Error.WriteLine(StackTrace);
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message) { }
    }

    public class IllegalArgumentException : Exception
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    public class IllegalStateException : Exception
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public class Thread : Object
    {
        internal static readonly Thread Main = new Thread();

        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }

        public interface IUncaughtExceptionHandler
        {
            void UncaughtException(Thread t, Throwable e);
        }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        readonly string name;

        Locale(string name) { this.name = name; }

        public static Locale Default => new Locale(Android.StandInDevice.Locale);

        public override string ToString() => name;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }

        public string Path { get; }

        /// <summary>
        /// GetFullPath also folds "." and ".." segments, which Java's getAbsolutePath keeps as they
        /// are.
        /// </summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }
}

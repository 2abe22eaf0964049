// Stand-in for Android's android.text InputType flags and input filters (Android platform, not available here).
using System;

namespace Android.Text
{
    [Flags]
    public enum InputTypes { ClassText = 1, TextFlagCapCharacters = 4096, TextFlagMultiLine = 131072, TextFlagNoSuggestions = 524288 }

    // Returns the replacement for source[start, end) going into dest at [dstart, dend), or null to keep it.
    public interface IInputFilter
    {
        string Filter(string source, int start, int end, string dest, int dstart, int dend);
    }

    public class InputFilterAllCaps : Java.Lang.Object, IInputFilter
    {
        public string Filter(string source, int start, int end, string dest, int dstart, int dend)
        {
            var part = source.Substring(start, end - start);
            var upper = part.ToUpper();
            return upper == part ? null : upper;
        }
    }
}

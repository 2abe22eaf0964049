/*
 * A Xamarin.Forms platform effect that forces an Android EditText into uppercase input. On attach
 * it saves the current input type and filters, switches the keyboard to capitalised text without
 * suggestions and appends an all-caps filter. On detach it puts the saved values back. Controls
 * that are not an EditText are left alone in both steps.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ElteNex.Droid.Effects;
using Android.Text;
using Android.Widget;


[assembly: ResolutionGroupName("BraneVo")]
[assembly: ExportEffect(typeof(CapitaliseKeyboardEffect), "CapitaliseKeyboardEffect")]
namespace ElteNex.Droid.Effects
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class CapitaliseKeyboardEffect : PlatformEffect
    {
        private InputTypes oldInputType;
        private IInputFilter[] oldFilters;
        protected override void OnAttached()
        {
            var editText = Control as EditText;

            if (editText != null)
            {
                this.oldInputType = editText.InputType;
                // Saved before the changes below so OnDetached can restore the exact earlier set.
                this.oldFilters = editText.GetFilters().ToArray();

                editText.SetRawInputType(InputTypes.ClassText | InputTypes.TextFlagCapCharacters | InputTypes.TextFlagNoSuggestions);
                var fi = editText.GetFilters().ToList();
                // The all-caps filter converts typed or pasted text itself, while the
                // cap-characters flag only asks the keyboard for capitals.
                fi.Add(new InputFilterAllCaps());
                editText.SetFilters(fi.ToArray());
            }
        }

        protected override void OnDetached()
        {
            var editText = Control as EditText;
            if (editText != null)
            {
                // Restores what OnAttached captured; if OnAttached found no EditText, this branch
                // is skipped as well.
                editText.SetRawInputType(this.oldInputType);
                editText.SetFilters(this.oldFilters);
            }

        }
    }
}

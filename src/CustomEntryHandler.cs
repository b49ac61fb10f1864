/*
 * Builds the Android view for MAUI Entry controls from the default edit text, then gives it a
 * white rounded background and gray hint text.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.AppCompat.Widget;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Handlers;

namespace CALDATO.Mobile.AppMaui
{
    public class CustomEntryHandler : EntryHandler
    {
        protected override AppCompatEditText CreatePlatformView()
        {
            var editText = base.CreatePlatformView();

            // Setting this as the background replaces the platform's default one; the corner
            // radius of 15 is in pixels.
            var border = new GradientDrawable();
            border.SetCornerRadius(15);
            border.SetColor(Android.Graphics.Color.White);

            editText.SetBackground(border);

            editText.SetHintTextColor(ColorStateList.ValueOf(Android.Graphics.Color.Gray));

            return editText;
        }
    }
}

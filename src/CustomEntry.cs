/*
 * Declares an Entry subtype that MauiProgram maps to CustomEntryHandler.
 */
using Microsoft.Maui.Controls;

namespace CALDATO.Mobile.AppMaui
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
        }
    }
}

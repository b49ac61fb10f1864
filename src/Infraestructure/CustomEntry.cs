/*
 * Subclasses the MAUI Entry control without adding any behavior or state.
 */
namespace CALDATO.Mobile.AppMaui.Infraestructure
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
        }
    }
}

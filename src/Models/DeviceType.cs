/*
 * Names the two device platforms, Android and iOS.
 */
namespace CALDATO.Mobile.AppMaui.Models
{
    public enum DeviceType
    {
        Android,
        iOS
    }
}

using _Microsoft.Android.Resource.Designer;

namespace CALDATO.Mobile.AppMaui {
	
	public class Resource : ResourceConstant {
	}
}

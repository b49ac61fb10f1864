// Stand-in for Firebase Cloud Messaging (Xamarin.Firebase.Messaging): the base of the app's push service receiver, and the
// push service itself, which gives the app a token the first time it starts on the device.
using System.Reflection;
using Firebase.Messaging;

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token) { }
    }
}

namespace CALDATO.Mobile.AppMaui.Simulador
{
    public static class ServicoPush
    {
        public static void Iniciar(Assembly app)
        {
            var arquivo = Path.Combine(Dispositivo.Atual.Pasta, "token_push");
            if (File.Exists(arquivo))
                return;
            var token = Guid.NewGuid().ToString("N");
            File.WriteAllText(arquivo, token);
            foreach (var servico in app.GetTypes().Where(tipo => tipo.IsSubclassOf(typeof(FirebaseMessagingService))))
                ((FirebaseMessagingService)Activator.CreateInstance(servico)!).OnNewToken(token);
        }
    }
}

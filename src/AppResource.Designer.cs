#pragma warning disable 1591

namespace CALDATO.Mobile.AppMaui {
    using System.Reflection;
    
    
    /// <summary>
    ///    A class for holding string constants
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResource() {
        }
        
        /// <summary>
        ///    Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CALDATO.Mobile.AppMaui.AppResource", typeof(AppResource).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///    Overrides the current thread's CurrentUICulture property for all
        ///    resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancelar.
        /// </summary>
        internal static string BotaoCancelar {
            get {
                return ResourceManager.GetString("BotaoCancelar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ok.
        /// </summary>
        internal static string BotaoOk {
            get {
                return ResourceManager.GetString("BotaoOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insira número de série.
        /// </summary>
        internal static string PlaceholderInstituicao {
            get {
                return ResourceManager.GetString("PlaceholderInstituicao", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insira o número de série corretamente.
        /// </summary>
        internal static string TextoMensagemAlerta {
            get {
                return ResourceManager.GetString("TextoMensagemAlerta", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Número de série inválido.
        /// </summary>
        internal static string TituloMensagemAlerta {
            get {
                return ResourceManager.GetString("TituloMensagemAlerta", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591

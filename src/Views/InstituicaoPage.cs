/*
 * Lets the user pick a library. A search entry queries the portal once the text reaches three
 * characters and lists the results, each with its logo and name. Tapping an item asks for
 * confirmation, stores the library's serial number, subscribes to the connection service's
 * open-terminal event and calls Conectar. On success the event handler opens the web view page
 * through the factory. Any other status replaces the main page with FalhaConexaoPage.
 */
using System.Collections.ObjectModel;
using System.Net.Http;
using CALDATO.Mobile.AppMaui.Helpers;
using CALDATO.Mobile.AppMaui.Infraestructure;
using CALDATO.Mobile.AppMaui.Models;
using CALDATO.Mobile.AppMaui.Services;

namespace CALDATO.Mobile.AppMaui.Views
{
    public class InstituicaoPage : ContentPage
    {
        private ListView _listView;
        private readonly ConexaoService _conexaoService;
        private Color _azulPadrao;

        public InstituicaoPage(ConexaoService conexaoService)
        {
            _conexaoService = conexaoService;
            
            var searchBar = CriarFiltroInstituicao();
            var listBibliotecas = CriarListaBiblioteca();

            var stackLayout = new StackLayout
            {
                BackgroundColor = Color.FromArgb("#D3D3D3"),
                Children = { searchBar, listBibliotecas }
            };
            Content = stackLayout;
        }

        /// <summary>
        /// Starts empty so the list has a source before any search; each search replaces this
        /// instance, so ItemsSource is reset too.
        /// </summary>
        public ObservableCollection<Biblioteca> BibliotecaList { get; set; } = new();

        private Entry CriarFiltroInstituicao()
        {
            // The top margin is 30 on iOS and 10 elsewhere.
            var entryFiltroInstituicao = new CustomEntry
            {
                Placeholder = AppResource.PlaceholderInstituicao,
                PlaceholderColor = Colors.Gray,
                TextColor = Colors.Black,
                BackgroundColor = Colors.White,
                FontSize = 16,
                Margin = new Thickness(20, DeviceInfo.Platform == DevicePlatform.iOS ? 30 : 10, 20, 0),
                HeightRequest = 50,
            };

            entryFiltroInstituicao.TextChanged += EditTextChanged;
            return entryFiltroInstituicao;
        }

        private ListView CriarListaBiblioteca()
        {
            var listView = new ListView
            {
                BackgroundColor = Colors.Transparent,
                Margin = new Thickness(10, 10),
                ItemsSource = BibliotecaList,
                HasUnevenRows = true,
                SeparatorColor = Colors.Transparent,
                ItemTemplate = new DataTemplate(() =>
                {
                    var titulo = new Label
                    {
                        HorizontalOptions = new LayoutOptions(LayoutAlignment.Start, true),
                        VerticalOptions = LayoutOptions.Center,
                        TextColor = Colors.Black,
                        FontSize = 16,
                    };
                    // Bindings resolve against each Biblioteca: Nome gives the title and Image the
                    // decoded logo.
                    titulo.SetBinding(Label.TextProperty, "Nome");

                    var image = new Image
                    {
                        HorizontalOptions = LayoutOptions.Start,
                        WidthRequest = 60,
                        HeightRequest = 60,
                        Margin = new Thickness(5, 0, 0, 0)
                    };
                    image.SetBinding(Image.SourceProperty, "Image");

                    // The fixed 70-unit first column fits the 60-unit logo plus its 5-unit left
                    // margin; the name takes the rest.
                    var grid = new Grid
                    {
                        BackgroundColor = Colors.White,
                        Margin = new Thickness(0, 5, 0, 5),
                        RowDefinitions =
                        {
                            new RowDefinition{Height = GridLength.Star},
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = 70 },
                            new ColumnDefinition { Width = GridLength.Star}
                        }
                    };

                    grid.Add(image, 0, 0);
                    grid.Add(titulo, 1, 0);

                    return new ViewCell
                    {
                        View = grid,
                    };
                })
            };
            
            // Kept so EditTextChanged can swap in new search results.
            _listView = listView;
            listView.ItemTapped += (sender, args) =>
            {
                Biblioteca biblioteca = args.Item as Biblioteca;
                OnSelectionAsync(biblioteca);
            };

            return listView;
        }

        private void EditTextChanged(object sender, TextChangedEventArgs e)
        {
            // E.g. "ab" clears the list and "abc" triggers a portal search; a failed search
            // returns null, which becomes the list source.
            if (e.NewTextValue.Length >= 3)
            {
                BibliotecaList = _conexaoService.ObterBibliotecas(e.NewTextValue);
                _listView.ItemsSource = BibliotecaList;
            }
            else
            {
                // Null-conditional because a failed search may have left the collection null.
                BibliotecaList?.Clear();
            }
        }

        /// <summary>
        /// Returns void so the tap handler can call it without awaiting; a null or non-Biblioteca
        /// item is ignored.
        /// </summary>
        private async void OnSelectionAsync(Biblioteca? biblioteca)
        {
            if (biblioteca == null)
            {
                return;
            }

            // The library name fills a resource format string; choosing cancel returns false and
            // leaves the settings untouched.
            var confirmado = await DisplayAlert(AppResource.TituloMensagemAlerta, string.Format(AppResource.TextoMensagemAlerta, biblioteca.Nome),
                AppResource.BotaoOk, AppResource.BotaoCancelar);
            if (!confirmado)
            {
                return;
            }
            
            // Must be stored first, because WebServiceMobile reads it from CustomSettings to look
            // up the terminal.
            CustomSettings.NumeroSerie = biblioteca.NumeroSerie;
            // Subscribing before Conectar is required, since Conectar raises the event
            // synchronously on success.
            _conexaoService.AbrirTerminalMobileEvent += AbrirTerminalMobile;
            var statusConexao = _conexaoService.Conectar();
            if (statusConexao != StatusConexao.ConectadoComSucesso)
            {
                Application.Current.MainPage = new FalhaConexaoPage(_conexaoService);
            }
        }

        private void AbrirTerminalMobile(string url, string dominio, string versaoMobile, HttpClientHandler httpClientHandler)
        {
            PrimaWebViewPageFactory.InstanciarMainPage(url, dominio, versaoMobile, httpClientHandler);
        }
    }
}

/*
 * Runs the login screen: a view model holds the entered credentials, connection state and
 * validation, and the injected service checks them. On success, the typed password is saved in
 * secure storage under "token". The user name, password and returned operation id go into App's
 * static properties, and the product page is pushed with the same service. When the view model's
 * remember-me flag is set, appearing fills the password box from that stored value.
 */
using WMSMobile.Models;
using WMSMobile.Services;
using WMSMobile.ViewModels;
using WMSMobile.Views;

namespace WMSMobile;

public partial class MainPage : ContentPage
{
    private ISPrinemexComunication _service;
    private MainPageViewModel _viewModel;
    public MainPage()
    {

    }
    public MainPage(ISPrinemexComunication service)
    {
        InitializeComponent();
        _service = service;
        _viewModel = new MainPageViewModel();
        BindingContext = _viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        try
        {
            if (_viewModel.RememberMe)
            {
                var token = await SecureStorage.GetAsync("token");

                PasswordEntry.Text = token;
            }
        }
        catch (Exception ex)
        {
            await DisplayAlert("Advertencia", ex.Message, "OK");
        }
    }

    private async void LoginButton_Clicked(object sender, EventArgs e)
    {
        // Connection state is checked before validation, so an offline device never reaches the
        // service call.
        if (_viewModel.IsNotConnected)
        {
            await DisplayAlert("Error", _viewModel.ConnectionMessage, "OK");
            return;
        }

        if (_viewModel.DatosValidos)
        {
            var userInfo = await _service.GetUserInfoAsync(_viewModel.UserName, _viewModel.Password);

            // A non-empty Message means the login was refused; only an empty one counts as
            // success.
            if (!string.IsNullOrEmpty(userInfo.Message))
            {
                await DisplayAlert("Error", userInfo.Message, "OK");
            }
            else
            {
                await SecureStorage.SetAsync("token", PasswordEntry.Text);
                App.UserName = _viewModel.UserName;
                App.Password = _viewModel.Password;
                App.OperationId = userInfo.OperationId;

                await Navigation.PushAsync(new ProductoLeido(_service));
            }
        }
        else
        {
            await DisplayAlert("Error", _viewModel.ValidationErrors, "OK");
        }
    }
}

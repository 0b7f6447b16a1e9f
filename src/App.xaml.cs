/*
 * Keeps session values in static properties any page can read, and shows the app shell first.
 */
namespace WMSMobile;

public partial class App : Application
{
	public static string UserName { get; set; }
	public static string Password { get; set; }
	public static string OperationId { get; set; }
	public static string RolUsuario { get; set; }
	public App()
	{
		InitializeComponent();

		MainPage = new AppShell();
	}
}

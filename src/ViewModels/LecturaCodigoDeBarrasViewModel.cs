/*
 * Adds nothing to BaseViewModel and only inherits its connectivity tracking and change
 * notification.
 */
namespace WMSMobile.ViewModels;

public class LecturaCodigoDeBarrasViewModel : BaseViewModel
{
}

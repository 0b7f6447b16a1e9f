/*
 * Android application entry that hands app construction to MauiProgram.CreateMauiApp, where
 * services, fonts and the barcode reader get configured.
 */
using Android.App;
using Android.Runtime;

namespace WMSMobile
{
    [Application]
    public class MainApplication : MauiApplication
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownership)
            : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}

/*
 * Interprets a server result. Status "102" hides the main window, and only status "100" counts as
 * success; a null result gives false.
 */
using SydaTia.Models.Response;
using System;
using System.Windows;

namespace SydaTia.ServiceLogic
{
    public static class SimpleResultExtension
    {
        public static bool HandleResult(this SimpleResult result)
        {
            //被VIP账号挤下线时
            if (result != null && result.Status.Equals("102"))
            {
                // BeginInvoke lets this run from any thread. The window is hidden later on the UI
                // thread, after the method has already returned.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var mainWindow = Application.Current.MainWindow;
                    if (mainWindow is MainWindow)
                    {
                        (mainWindow as MainWindow).Hide();
                    }
                }));
            }
            return result != null && result.Status.Equals("100");
        }
    }
}

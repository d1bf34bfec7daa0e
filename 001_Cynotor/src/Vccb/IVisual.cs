/*
 * UI hooks: plain and connect-error message boxes, the main screen, and an active call screen
 * overloaded for Voip and Callback calls.
 */
using Voip = Cynotor.Vccb.Session.Call.Voip;
using Callback = Cynotor.Vccb.Session.Call.Callback;

namespace Cynotor.Vccb
{
    public interface IVisual
    {
        void MessageBox(string Title, string Content);
        void ConnectErrorMessageBox(string Title, string Content);

        void ShowMainScreen();

        void ShowActiveCallScreen(Voip call);
        void ShowActiveCallScreen(Callback call);
    }
}

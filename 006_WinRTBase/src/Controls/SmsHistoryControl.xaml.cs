/*
 * Keeps an observable collection of GuiSms records and binds it to the list box while the control
 * is loaded. AddSms turns a database record into a GuiSms at the front or the end. Reload binds
 * the collection again.
 */
#region Using Directives

using System.Collections.ObjectModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using WinRTBase.Code;
using Windows.UI.Xaml.Data;

#endregion // Using Directives


namespace WinRTBase.Controls
{
  public sealed partial class SmsHistoryControl : UserControl
  {
    #region Private Data

    /// <summary>
    /// Filled directly by SmsControl as well as through AddSms.
    /// </summary>
    public ObservableCollection<GuiSms> SmsHistory = new ObservableCollection<GuiSms>();

    #endregion // Private Data


    public SmsHistoryControl()
    {
      this.InitializeComponent();
    }


    void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      lock (cynotor.ng.synchronization)
      {
        using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
        {
          // add sms history to ui display
          lbSmsHistory.DataContext = SmsHistory;
        }
      }
    }


    void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
      lock (cynotor.ng.synchronization)
      {
        using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
        {
          // remove sms history from ui display
          lbSmsHistory.DataContext = null;
        }
      }
    }


    public void AddSms(Dbs.History.Sms.Record smsRecord, bool AddPositionZero)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
        GuiSms m = new GuiSms();
        m.SmsId = smsRecord.SmsId;
        m.Sent = smsRecord.Sent;
        m.Status = smsRecord.Status;
        m.Text = smsRecord.Text;
        // Any nonzero status marks the record failed; only a positive one gets a message. For
        // example, status 2 to 555 gives "Cannot send message to 555. Errorcode: [2]".
        m.Failed = (smsRecord.Status == 0) ? false : true;
        m.OtherParty = smsRecord.OtherParty;
        if (smsRecord.Status > 0)
        {
          m.StatusMessage = string.Format("Cannot send message to {0}. Errorcode: [{1}]", m.OtherParty, m.Status);
        }

        // add to front if specified
        if (AddPositionZero == true)
        {
          // Front insertion puts the record first; otherwise it goes at the end.
          SmsHistory.Insert(0, m);
        }
        else
        {
          SmsHistory.Add(m);
        }
      }
    }


    public void Reload()
    {
      // Binds the same collection again.
      lbSmsHistory.DataContext = SmsHistory;
    }
  }
}

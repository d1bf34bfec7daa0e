/*
 * Connects a compose control and a history control for one contact, and runs the database and send
 * calls behind them. InitSmsControl sets the contact and phone numbers. If no number is given, it
 * looks up the stored last-used number, and inserts the current Destination when that lookup
 * fails. On Loaded, the contact's history is requested, and the Success callback appends it. Each
 * send creates a GuiSms at the top of the list and tracks its session until a callback or
 * CancelAllSms removes it. HistoryChanged fires after every change to the list.
 */
#region Using Directives

using Dbs.History.Sms;
using Dbs.Settings.SmsOtherParty;
using System;
using System.Collections.Generic;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using WinRTBase.Code;
using WinRTBase.Code.Tasks;

#endregion // Using Directives


namespace WinRTBase.Controls
{
  public sealed partial class SmsControl : UserControl, ISendSms, Dbs.History.Sms.IGet, Dbs.Settings.SmsOtherParty.IInsert, Dbs.Settings.SmsOtherParty.IGet, Dbs.Settings.SmsOtherParty.IUpdate
  {
    #region Event Handling

    /// <summary>
    /// Raised after a send, after a history batch is loaded and after Clear.
    /// </summary>
    internal event EventHandler HistoryChanged;

    #endregion // Event Handling


    #region Public properties

    /// <summary>
    /// Reads the child control's collection, so it reflects both sent and loaded records.
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        return (null == TheSmsHistoryControl.SmsHistory) || (TheSmsHistoryControl.SmsHistory.Count == 0);
      }
    }

    #endregion // Public properties
    

    #region Private Data

    /// <summary>
    /// Holds a default Contact until InitSmsControl replaces it; Loaded and the database calls use
    /// its Name.
    /// </summary>
    private Contact SmsContact = new Contact();
    /// <summary>
    /// Holds the references returned by SendSms.Start for pending sends; the Success or Failed
    /// callbacks or CancelAllSms remove them.
    /// </summary>
    private List<object> _SmsSendSessions = new List<object>();
    /// <summary>
    /// Set by the compose control's selection handler; used as the send target and as the other
    /// party stored for the contact.
    /// </summary>
    public string Destination;

    #endregion // Private Data


    public SmsControl()
    {
      this.InitializeComponent();
    }


    void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      lock (cynotor.ng.synchronization)
      {
        using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
        {
          // History is requested only if a contact name is set when Loaded fires; results arrive
          // in IGet.Success or IGet.Failed.
          if (SmsContact.Name != null)
          {
            // get the sms history for this contact
            Dbs.History.Sms.Get.Start(null, this, out object systemReference, SmsContact.Name, Convert.ToInt16(SmsContact.eContactType));
          }
        }
      }
    }


    public void SmsComposeControl_SendClick(string Text)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
        // The GuiSms is passed as the client reference, so ISendSms.Failed later updates this same
        // list item.
        GuiSms smsRecord = new GuiSms();
        smsRecord.Text = Text;
        smsRecord.Sent = DateTime.Now;

        // send the sms
        SendSms.Start(this, smsRecord, out object systemReference, SmsContact, Destination, Text);
        // Tracked so CancelAllSms can cancel the send while it is still running.
        _SmsSendSessions.Add(systemReference);

        // add the sent sms to the history
        TheSmsHistoryControl.SmsHistory.Insert(0, smsRecord);          

        // raise event
        HistoryChanged?.Invoke(this, new EventArgs());

        // store the other party in the database
        Dbs.Settings.SmsOtherParty.Update.Start(this, null, out object systemReference1, Destination, SmsContact.Name);
      }
    }


    /// <param name="clientReference">the guismessage</param>
    void ISendSms.Failed(Object systemReference, Object clientReference, string description, Dbs.History.Sms.Record smsRecord)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
        // The session is removed on the calling thread, but the GuiSms change is queued to the UI
        // dispatcher because the item is bound to the list.
        _SmsSendSessions.Remove(systemReference);

        Action action = ()  =>
        {
          lock (cynotor.ng.synchronization)
          {
            if (smsRecord != null)
            {
              // assocate the dbrecord with the guirecord
              GuiSms guiRecord = clientReference as GuiSms;
              guiRecord.SmsId = smsRecord.SmsId;
              guiRecord.Status = smsRecord.Status;
              guiRecord.OtherParty = smsRecord.OtherParty;
              // Failed is true for any nonzero status, but a message is built only for a positive
              // one. For example, status 3 to 555 gives the header "Cannot send message to 555."
              // and the body "Errorcode: [3] - Connection lost", each passed through
              // ErrorServerInfo and joined with a space.
              guiRecord.Failed = (smsRecord.Status == 0) ? false : true;

              if (smsRecord.Status > 0)
              {
                // There has been an error.
                string strHeader = string.Format("Cannot send message to {0}.", smsRecord.OtherParty);
                string strBody = string.Format("Errorcode: [{0}]", smsRecord.Status);

                // Some custom error handling.
                if (smsRecord.Status == 3)
                {
                  // Connection Lost!
                  strBody += " - Connection lost";
                }

                guiRecord.StatusMessage = string.Format(
                  "{0} {1}",
                  Cynotor.Vccb.ErrorServerInfo.Instance.GetHeader(strHeader),
                  Cynotor.Vccb.ErrorServerInfo.Instance.GetMediumText(strBody));
              }
            }
          }
        };

        UIDispatcher.ExecuteAsync(action);
      }
    }


    /// <param name="clientReference">the guismessage</param>
    void ISendSms.Success(Object systemReference, Object clientReference)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
        _SmsSendSessions.Remove(systemReference);
      }
    }


    void Dbs.History.Sms.IGet.Failed(Object systemReference, Object clientReference, string error)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
        // The dialog is started without being awaited, so this callback returns at once.
        MessageBoxRT("Error", "Could not retrieve the sms history. Please try again later.");
      }
    }


    private async void MessageBoxRT(string Title, string Content)
    {
      // show the user a message dialog with an OK button
      MessageDialog o = new MessageDialog(Content, Title);
      bool? result = null;
      o.Commands.Add(new UICommand("OK", cmd => result = true));
      // The OK command closes the dialog; the value it sets is not read.
      await o.ShowAsync();
    }


    void Dbs.History.Sms.IGet.Success(Object systemReference, Object clientReference, List<Dbs.History.Sms.Record> historyRecords)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
        // Populate the sms history gui control with guirecords from the db
        foreach (Dbs.History.Sms.Record smsRecord in historyRecords)
        {
          // Passing false appends, so records keep the order the query returned.
          TheSmsHistoryControl.AddSms(smsRecord, false);
        }

        // raise event
        HistoryChanged?.Invoke(this, new EventArgs());
      }
    }


    public void CancelAllSms()
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
        // Cancels pending sends in the order they started, until the list is empty. After that,
        // later callbacks find nothing to remove.
        while (_SmsSendSessions.Count > 0)
        {
          SendSms.Cancel(_SmsSendSessions[0]);
          _SmsSendSessions.RemoveAt(0);
        }
      }
    }


    /// <summary>
    /// Initialize the sms control, i.e., associate the contact with this sms control.
    /// </summary>
    /// <param name="contact"></param>
    /// <param name="phoneNumber"></param>
    public void InitSmsControl(Contact contact, string phoneNumber)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
        SmsContact = contact;

        // The compose control gets all of the contact's numbers plus the preferred one.
        TheSmsComposeControl.InitOtherPartyNumbers(contact.ltPhoneNumber, phoneNumber);
        // An empty phoneNumber means there is no preferred number, so the stored one is looked up;
        // a null phoneNumber skips the lookup. IGet.Success selects the result in the combo box.
        if ((SmsContact.Name != null) && (phoneNumber == ""))
        {
          // try to get the last used phone number to select in the UI
          Dbs.Settings.SmsOtherParty.Get.Start(null, this, out object systemReference, SmsContact.Name);
        }
      }
    }


    private void TheSmsComposeControl_OtherPartySelectionChanged(string PhoneNumber)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
        Destination = PhoneNumber;
      }
    }


    void Dbs.Settings.SmsOtherParty.IInsert.Failed(Object systemReference, Object clientReference, string error)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
      }
    }


    void Dbs.Settings.SmsOtherParty.IInsert.Success(Object systemReference, Object clientReference, int smsId)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
      }
    }


#region Originally in code behind

    void Dbs.Settings.SmsOtherParty.IGet.Failed(string error)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
        // add the other party, which has been entered in this control, to the database
        Dbs.Settings.SmsOtherParty.Insert.Start(this, null, out object systemReference, Destination, SmsContact.Name);
      }
    }


    void Dbs.Settings.SmsOtherParty.IGet.Success(string OtherParty)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
        // update the ui combobox
        TheSmsComposeControl.SetOtherPartyComboBox(OtherParty);
      }
    }


    void Dbs.Settings.SmsOtherParty.IUpdate.Failed(Object systemReference, Object clientReference, string error)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
      }
    }


    void Dbs.Settings.SmsOtherParty.IUpdate.Success(Object systemReference, Object clientReference)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
      }
    }


    public void Clear()
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
      {
        // Empties the collection, then Reload binds it to the list again before listeners are
        // told.
        TheSmsHistoryControl.SmsHistory.Clear();
        TheSmsHistoryControl.Reload();

        // raise event
        HistoryChanged?.Invoke(this, new EventArgs());
      }
    }


#endregion // Originally in code behind

  }
}

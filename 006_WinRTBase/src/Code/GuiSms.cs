/*
 * A bindable model of one text message. Each setter with a backing field stores the value and then
 * raises PropertyChanged with that property's name, so a bound view refreshes after the change.
 * TemporaryId and SmsId are plain auto-properties that raise nothing, so changing them after
 * binding leaves the view showing the old value.
 */
using System;
using System.ComponentModel;
using Windows.Storage;

namespace WinRTBase.Code
{
   public class GuiSms : INotifyPropertyChanged
   {
      public Int32 TemporaryId
      {
         get;
         set;
      }
      public Int32 SmsId
      {
         get;
         set;
      }
      DateTime sent;
      public DateTime Sent
      {
         get
         {
            return sent;
         }
         set
         {
            sent = value;
            // The string passed must match the property name exactly; a view bound to Sent listens
            // for that name and would not refresh on a mismatch.
            OnPropertyChanged("Sent");
         }
      }
      int status;
      public int Status
      {
         get
         {
            return status;
         }
         set
         {
            status = value;
            OnPropertyChanged("Status");
         }
      }
      string statusMessage;
      public string StatusMessage
      {
         get
         {
            return statusMessage;
         }
         set
         {
            statusMessage = value;
            OnPropertyChanged("StatusMessage");
         }
      }
      string text;
      public string Text
      {
         get
         {
            return text;
         }
         set
         {
            text = value;
            OnPropertyChanged("Text");
         }
      }
      string otherParty;
      public string OtherParty
      {
         get
         {
            return otherParty;
         }
         set
         {
            otherParty = value;
            OnPropertyChanged("OtherParty");
         }
      }
      bool failed;
      public bool Failed
      {
         get
         {
            return failed;
         }
         set
         {
            failed = value;
            OnPropertyChanged("Failed");
         }
      }
      public event PropertyChangedEventHandler PropertyChanged;
      /// <summary>
      /// Raises the event only when at least one handler is attached; with no subscribers the null
      /// check skips the call.
      /// </summary>
      protected void OnPropertyChanged(string name)
      {
         if (PropertyChanged != null)
         {
            PropertyChanged(this, new PropertyChangedEventArgs(name));
         }
      }
   }
}

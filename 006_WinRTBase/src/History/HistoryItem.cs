/*
 * Abstract base for history entries, holding fields common to every kind, with Type telling which
 * kind an item is. Details returns null unless a subclass overrides it, as Call does.
 */
using System;

namespace WinRTBase.History
{
   public abstract class HistoryItem
   {
      /// <summary>
      /// Members start at 1, so an unset _Type, which defaults to 0, matches no named value.
      /// </summary>
      public enum EType
      {
         VoipCall = 1,
         CallbackCall = 2,
         GeoCall = 3,
         Sms = 4
      }
      EType _Type;
      public String Image
      {
         get;
         set;
      }
      public String Currency
      {
         get;
         set;
      }
      public String OtherParty
      {
         get;
         set;
      }
      public UInt32 Id
      {
         get;
         set;
      }
      public EType Type
      {
         get
         {
            return _Type;
         }
         set
         {
            _Type = value;
         }
      }
      public virtual String Details
      {
         get
         {
            return null;
         }
      }
   }
}

/*
 * Unpacks a received VoipClientAndConnectionServerMessage into one event-argument object. Each
 * optional element flagged Present has its message value assigned to a matching read-only
 * property, while absent elements leave their property at its default value. The call control
 * element is opened one level deeper and split into three properties. Several properties can be
 * set together when the source carries several elements, so handlers check each property rather
 * than assuming just one.
 */
using System;

using Messages;
using Cynotor.Ng.Messaging;

namespace Cynotor.Vccb {
  internal class MessageEventArgs : EventArgs {
    /// <summary>
    /// Only this constructor sets the properties, so the object is fixed once built; Source is read
    /// without any check.
    /// </summary>
    public MessageEventArgs(VoipClientAndConnectionServerMessage Source) {
      if (Source.ieUserAccountMessage.Present) {
        this.UserAccountMessage = Source.ieUserAccountMessage.Message.Value;
      }

      // The three inner flags are read only when the outer call control element is present, so
      // inner elements are ignored otherwise.
      if (Source.ieCallControlMessage.Present) {
        if (Source.ieCallControlMessage.Message.Value.ieSimpleCallControlMessage.Present) {
          this.SimpleCallControlMessage = Source.ieCallControlMessage.Message.Value.ieSimpleCallControlMessage.Message.Value;
        }

        if (Source.ieCallControlMessage.Message.Value.ieAdditionalCallControlVoipBearerMessage.Present) {
          this.AdditionalCallControlVoipBearerMessage = Source.ieCallControlMessage.Message.Value.ieAdditionalCallControlVoipBearerMessage.Message.Value;
        }

        if (Source.ieCallControlMessage.Message.Value.ieAdditionalCynotorVoipSignalingMessage.Present) {
          this.AdditionalCynotorVoipSignalingMessage = Source.ieCallControlMessage.Message.Value.ieAdditionalCynotorVoipSignalingMessage.Message.Value;
        }
      }

      if (Source.iePhone2PhoneMessage.Present) {
        this.Phone2PhoneMessage = Source.iePhone2PhoneMessage.Message.Value;
      }

      if (Source.ieLocalAccessMessage.Present) {
        this.LocalAccessMessage = Source.ieLocalAccessMessage.Message.Value;
      }

      if (Source.ieSmsMessage.Present) {
        this.SmsMessage = Source.ieSmsMessage.Message.Value;
      }

      if (Source.iePortalMessage.Present) {
        this.PortalMessage = Source.iePortalMessage.Message.Value;
      }
    }

    public Messages.UserAccountMessage UserAccountMessage {
      get;
      private set;
    }

    public Messages.SimpleCallControlMessage SimpleCallControlMessage {
      get;
      private set;
    }

    public Messages.AdditionalCallControlVoipBearerMessage AdditionalCallControlVoipBearerMessage {
      get;
      private set;
    }

    public Messages.AdditionalCynotorVoipSignalingMessage AdditionalCynotorVoipSignalingMessage {
      get;
      private set;
    }

    public Messages.Phone2PhoneMessage Phone2PhoneMessage {
      get;
      private set;
    }

    /// <summary>
    /// Holds the value read from ieLocalAccessMessage, whose type is GsmProxyMessage.
    /// </summary>
    public Messages.GsmProxyMessage LocalAccessMessage {
      get;
      private set;
    }
    public Messages.SmsMessage SmsMessage {
      get;
      private set;
    }

    public Messages.PortalMessage PortalMessage {
      get;
      private set;
    }
  }
}

/*
 * Turns presses on the pad's key controls into tone playback and two public events.
 * KeyControl_Click calls Play on the sound element matching the pressed key's Digit, then raises
 * KeyClick with that digit. KeyControl_Hold raises KeyHold with the first of the key's Chars and
 * plays no tone. Both events keep their subscribers in private delegate fields. The add and remove
 * accessors update those fields without a lock, so subscribing from several threads at once does
 * not lose a handler.
 */
using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.ApplicationModel.Core;
using System.Threading;
using Windows.UI.Core;
using Windows.Foundation.Metadata;
using Windows.Foundation.Collections;
using Windows.Storage;
using System.Runtime.Serialization.Json;




namespace WinRTBase.Controls
{
    public partial class KeyPadControl : UserControl
    {
        /// <summary>
        /// Both delegates receive the pad itself as sender, not the individual key, along with the
        /// key text as a string.
        /// </summary>
        public delegate void KeyClickHandler(object sender, string key);
        public delegate void KeyHoldHandler(object sender, string key);

        /// <summary>
        /// Backing fields for the two events; they are null until the first handler is added and
        /// again once the last one is removed.
        /// </summary>
        KeyClickHandler onKeyClick;
        KeyHoldHandler onKeyHold;

        public event KeyClickHandler KeyClick
        {
            add
            {
                // Lock-free subscribe: take a snapshot of the current list, build a combined
                // delegate, and publish it only if the field still holds the snapshot.
                // CompareExchange returns what the field held; if another thread changed it in
                // between, that value differs from the snapshot and the loop retries with it.
                KeyClickHandler keyClickHandler = onKeyClick;
                KeyClickHandler keyClickHandler2;
                do
                {
                    keyClickHandler2 = keyClickHandler;
                    KeyClickHandler value2 = (KeyClickHandler)Delegate.Combine(keyClickHandler2, value);
                    keyClickHandler = Interlocked.CompareExchange<KeyClickHandler>(ref onKeyClick, value2, keyClickHandler2);
                }
                while (keyClickHandler != keyClickHandler2);
            }
            remove
            {
                // Same retry loop as add, but with Delegate.Remove; removing a handler that was
                // never added leaves the list unchanged.
                KeyClickHandler keyClickHandler = onKeyClick;
                KeyClickHandler keyClickHandler2;
                do
                {
                    keyClickHandler2 = keyClickHandler;
                    KeyClickHandler value2 = (KeyClickHandler)Delegate.Remove(keyClickHandler2, value);
                    keyClickHandler = Interlocked.CompareExchange<KeyClickHandler>(ref onKeyClick, value2, keyClickHandler2);
                }
                while (keyClickHandler != keyClickHandler2);
            }
        }

        public event KeyHoldHandler KeyHold
        {
            add
            {
                // Mirrors the KeyClick accessors for the hold event.
                KeyHoldHandler keyHoldHandler = onKeyHold;
                KeyHoldHandler keyHoldHandler2;
                do
                {
                    keyHoldHandler2 = keyHoldHandler;
                    KeyHoldHandler value2 = (KeyHoldHandler)Delegate.Combine(keyHoldHandler2, value);
                    keyHoldHandler = Interlocked.CompareExchange<KeyHoldHandler>(ref onKeyHold, value2, keyHoldHandler2);
                }
                while (keyHoldHandler != keyHoldHandler2);
            }
            remove
            {
                KeyHoldHandler keyHoldHandler = onKeyHold;
                KeyHoldHandler keyHoldHandler2;
                do
                {
                    keyHoldHandler2 = keyHoldHandler;
                    KeyHoldHandler value2 = (KeyHoldHandler)Delegate.Remove(keyHoldHandler2, value);
                    keyHoldHandler = Interlocked.CompareExchange<KeyHoldHandler>(ref onKeyHold, value2, keyHoldHandler2);
                }
                while (keyHoldHandler != keyHoldHandler2);
            }
        }

        public KeyPadControl()
        {
            this.InitializeComponent();
        }

        protected void KeyControl_Click(object sender, RoutedEventArgs e)
        {
            // The tone choice and the raised event both use Digit, while the hold path uses Chars.
            var s = ((KeyControl)sender).Digit;
            // A Digit other than 0-9, * or # matches no case, so no tone plays, but KeyClick is
            // still raised with that digit.
            switch (s)
            {
                case "1":
                    dtmfsound1.Play();
                    break;
                case "2":
                    dtmfsound2.Play();
                    break;
                case "3":
                    dtmfsound3.Play();
                    break;
                case "4":
                    dtmfsound4.Play();
                    break;
                case "5":
                    dtmfsound5.Play();
                    break;
                case "6":
                    dtmfsound6.Play();
                    break;
                case "7":
                    dtmfsound7.Play();
                    break;
                case "8":
                    dtmfsound8.Play();
                    break;
                case "9":
                    dtmfsound9.Play();
                    break;
                case "0":
                    dtmfsound0.Play();
                    break;
                case "*":
                    dtmfsoundAsterisk.Play();
                    break;
                case "#":
                    dtmfsoundHash.Play();
                    break;
            }

            // Subscribers run only after Play has been called for the tone.
            if (this.onKeyClick != null)
            {
                this.onKeyClick.Invoke(this, s);
            }

        }

        protected void KeyControl_Hold(object sender, RoutedEventArgs e)
        {
            // Expects Chars to hold at least one entry, and passes only the first character: Chars
            // of "ABC" gives the key "A".
            var key = ((KeyControl)sender).Chars[0].ToString();
            if (this.onKeyHold != null)
            {
                this.onKeyHold.Invoke(this, key);
            }
        }
    }
}

/*
 * Shows the contacts from ContactList grouped by letter through the collection view source cvs1,
 * and rebuilds them whenever the list reports a change. A change notification only starts a 25 ms
 * DispatcherTimer on the UI dispatcher. The tick rebinds and stops the timer, so the rebind runs
 * on the UI thread after the interval rather than inside the change handler. Loaded subscribes
 * again and binds; Unloaded unsubscribes, stops the timer and clears the source. Clicking an item
 * opens ContactDetailsPage, and selection changes are passed on through ContactSelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using WinRTBase.Code;

namespace WinRTBase.Controls
{
	public sealed partial class ContactsControl : UserControl
	{
		List<GroupInfoList<Contact>> _Contacts;
		DispatcherTimer _Timer;

		public event ContactSelectionChangedHandler ContactSelectionChanged;

		public ContactsControl()
		{
			_Timer = new DispatcherTimer();
			InitializeComponent();
			_Timer.Tick += _Timer_Tick;
			// The five-argument TimeSpan is days, hours, minutes, seconds and milliseconds, so
			// this is 25 ms.
			_Timer.Interval = new TimeSpan(0, 0, 0, 0, 25);
			ContactList.Instance.Changed += ContactList_Changed;
			// Passing true for handledEventsToo makes the handler run even after AllContacts has
			// already marked the wheel event handled.
			AllContacts.AddHandler(UserControl.PointerWheelChangedEvent, new PointerEventHandler(PointerWheelChangedHandler), true);

		}

		/// <summary>
		/// Resetting Handled lets the wheel event keep bubbling to parent elements, so an outer
		/// container can still scroll.
		/// </summary>
		private void PointerWheelChangedHandler(object sender, PointerRoutedEventArgs e)
		{
			e.Handled = false;
		}

		private void ContactList_Changed(object sender, EventArgs e)
		{
			UIDispatcher.ExecuteAsync(() =>
			{
				_Timer.Start();
			});
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Removing before adding keeps exactly one subscription, even though the constructor
			// already added one and Loaded can fire more than once.
			ContactList.Instance.Changed -= ContactList_Changed;
			ContactList.Instance.Changed += ContactList_Changed;
			BindContacts();
		}

		void _Timer_Tick(object sender, object e)
		{
			BindContacts();
			_Timer.Stop();
		}

		private void AllContacts_ItemClick(object sender, ItemClickEventArgs e)
		{
			// The page parameter is a two-item list: the clicked contact, then an empty string.
			List<Object> parameter = new List<Object>();
			parameter.Add(e.ClickedItem);
			parameter.Add("");
			Misc.Navigate(typeof(Pages.ContactDetailsPage), parameter);
		}


		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			ContactList.Instance.Changed -= ContactList_Changed;
			_Timer.Stop();
			cvs1.Source = null;
		}

		private void BindContacts()
		{
			// Only reading the groups is guarded by the lock; assigning the binding source stays
			// on the UI thread outside it.
			lock(cynotor.ng.synchronization)
			{
				_Contacts = ContactList.Instance.GetGroupsByLetter();
			}
			cvs1.Source = _Contacts;
		}

		public delegate void ContactSelectionChangedHandler(object sender, SelectionChangedEventArgs e);
		private void AllContacts_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Copying the event to a local keeps the null check and the call on the same delegate,
			// even if a subscriber detaches in between.
			var handler = ContactSelectionChanged;
			if(handler != null)
			{
				handler(sender, e);
			}
		}

		public void ClearSelection()
		{
			lock(cynotor.ng.synchronization)
			{
				using(Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(Cynotor.Ng.LogTrace.CLogTypes.UI))
				{
					AllContacts.SelectedItem = null;
				}
			}
		}
	}
}

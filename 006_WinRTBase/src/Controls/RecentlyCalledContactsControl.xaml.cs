/*
 * Shows up to nine recently contacted parties, merged from call history and SMS history.
 * BindHistory starts both history queries and passes the same list to each. Every Success or
 * Failed callback clears its pending-reference field, appends any records to that list and calls
 * ProcessQueryResults. ProcessQueryResults binds cvs1 only once both references are null.
 * Unloading cancels any query still pending. Clicking an entry opens ContactDetailsPage when the
 * party is a known contact, otherwise NonContactDetailsPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace WinRTBase.Controls
{
	public sealed partial class RecentlyCalledContactsControl : UserControl, Dbs.History.Call.IGet, Dbs.History.Sms.IGet
	{
		/// <summary>
		/// Non-null while the call-history query is pending; it is the handle given to Cancel.
		/// </summary>
		object _systemReferenceCall;
		object _systemReferenceSms;

		public RecentlyCalledContactsControl()
		{
			InitializeComponent();
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			lock(cynotor.ng.synchronization)
			{
				using(Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(Cynotor.Ng.LogTrace.CLogTypes.UI))
				{
					// Only pending queries are cancelled; a completed query has already reset its
					// field to null.
					if(_systemReferenceCall != null)
					{
						Dbs.History.Call.Get.Cancel(_systemReferenceCall);
						_systemReferenceCall = null;
					}
					if(_systemReferenceSms != null)
					{
						Dbs.History.Sms.Get.Cancel(_systemReferenceSms);
						_systemReferenceSms = null;
					}
					cvs1.Source = null;
				}
			}
		}

		private void History_ItemClick(object sender, ItemClickEventArgs e)
		{
			lock(cynotor.ng.synchronization)
			{
				var model = (e.ClickedItem as WinRTBase.Code.RecentlyContacted);
				Code.Contact contact = null;

				// A null result means the party is not in the contact list.
				contact = Code.ContactList.Instance.Get(model.OtherPartyId, model.OtherPartyType);

				if(contact != null)
				{
					List<Object> m = new List<Object>();
					m.Add(contact);
					m.Add("");
					Code.Misc.Navigate(typeof(WinRTBase.Pages.ContactDetailsPage), m);
				}
				else
				{
					// Unlike the contact branch, only the party id is passed.
					Code.Misc.Navigate(typeof(WinRTBase.Pages.NonContactDetailsPage), model.OtherPartyId);
				}

			}
		}

		public void BindHistory()
		{
			lock(cynotor.ng.synchronization)
			{
				using(Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(Cynotor.Ng.LogTrace.CLogTypes.UI))
				{
					List<WinRTBase.Code.RecentlyContacted> list = new List<Code.RecentlyContacted>();
					// Both queries get the same list as their client reference and a limit of 9
					// each, so the merged list holds at most 18 records. The two Start calls take
					// the receiver and the list in opposite order.
					Dbs.History.Call.Get.Start(this, list, out _systemReferenceCall, 9);
					Dbs.History.Sms.Get.Start(list, this, out _systemReferenceSms, 9);
				}
			}
		}

		public void UnBindHistory()
		{
			lock(cynotor.ng.synchronization)
			{
				using(Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(Cynotor.Ng.LogTrace.CLogTypes.UI))
				{
					// Only the binding is cleared here. A query still pending will set cvs1.Source
					// again when it completes.
					cvs1.Source = null;

				}
			}
		}

		void Dbs.History.Call.IGet.Failed(object systemReference, object clientReference, string error)
		{
			using(Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(Cynotor.Ng.LogTrace.CLogTypes.UI))
			{
				// The field is cleared before ProcessQueryResults runs so that this query counts
				// as finished. A failure still processes the list, so SMS results can appear on
				// their own.
				_systemReferenceCall = null;
				cynotor.ng.logtrace.Trace(error);
				var recentlyContactedList = clientReference as List<WinRTBase.Code.RecentlyContacted>;
				ProcessQueryResults(recentlyContactedList);
			}
		}

		void Dbs.History.Call.IGet.Success(object systemReference, object clientReference, List<Dbs.History.Call.Record> historyRecords)
		{
			using(Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(Cynotor.Ng.LogTrace.CLogTypes.UI))
			{
				_systemReferenceCall = null;
				var recentlyContactedList = clientReference as List<WinRTBase.Code.RecentlyContacted>;
				// Each history record is wrapped as a RecentlyContacted and added to the list the
				// SMS query also fills.
				foreach(var record in historyRecords)
				{
					recentlyContactedList.Add(new Code.RecentlyContacted(record));
				}
				ProcessQueryResults(recentlyContactedList);
			}
		}

		void Dbs.History.Sms.IGet.Failed(object systemReference, object clientReference, string error)
		{
			using(Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(Cynotor.Ng.LogTrace.CLogTypes.UI))
			{
				_systemReferenceSms = null;
				var recentlyContactedList = clientReference as List<WinRTBase.Code.RecentlyContacted>;
				ProcessQueryResults(recentlyContactedList);
			}
		}

		void Dbs.History.Sms.IGet.Success(object systemReference, object clientReference, List<Dbs.History.Sms.Record> historyRecords)
		{
			using(Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(Cynotor.Ng.LogTrace.CLogTypes.UI))
			{
				_systemReferenceSms = null;
				var recentlyContactedList = clientReference as List<WinRTBase.Code.RecentlyContacted>;
				foreach(var record in historyRecords)
				{
					recentlyContactedList.Add(new Code.RecentlyContacted(record));
				}
				ProcessQueryResults(recentlyContactedList);
			}
		}

		private void ProcessQueryResults(List<WinRTBase.Code.RecentlyContacted> recentlyContactedList)
		{
			// Example: if calls finish first, the SMS reference is still set and nothing binds;
			// when SMS finishes, both are null and the merged list is bound.
			if((_systemReferenceCall == null) && (_systemReferenceSms == null))
			{
				// For each OtherPartyId this keeps the entry added first, not the newest one.
				// Which entry comes first depends on which query finished first and on the order
				// within each result.
				var distinctList = recentlyContactedList.GroupBy(o => o.OtherPartyId)
						 .Select(y => y.First()).ToList();

				var sortedList = distinctList.OrderByDescending(o => o.Timestamp).ToList();
				// Example: 9 call records and 9 SMS records covering 12 distinct parties leave the
				// 9 parties with the latest kept timestamps.
				var subsetList = sortedList.Take(9).ToList();
				cvs1.Source = subsetList;
			}
		}

	}
}
